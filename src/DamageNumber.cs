/*
 * Animates a pooled floating damage label. Activate sets the text, picks a scale from the damage
 * thresholds and a color from the crit count, then starts PopUpRoutine. That routine eases the
 * label up, pauses at the peak, drops it back while shrinking it with an exponential ease-in, and
 * returns it to the pool. Awake caches the pool handle and text component that the other methods
 * use.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    [System.Serializable]
    public class DamageNumberThreshold
    {
        /// <summary>
        /// The minimum damage at which this threshold's scale applies.
        /// </summary>
        public int damageThreshold;
        public float scale;
    }
    
    public class DamageNumber : MonoBehaviour
    {
        [SerializeField] private DamageNumberThreshold[] damageThresholds = new DamageNumberThreshold[0];
        
        [SerializeField] private Color[] critColors = new Color[0];

        [SerializeField] private float verticalMoveAmount = 1f;

        [SerializeField] private float verticalMoveSpeed = 2f;

        [SerializeField] private float peakPauseDuration = 0.2f;

        [Tooltip("Adds a small offset to where the damage number will be positioned to provide a bit of variance")]
        [SerializeField] private float posOffsetRange = 0.2f;

        private PoolableObject m_poolable;
        private TMP_Text m_display;
        
        private Vector3 m_startPosition;

        private void Awake()
        {
            m_poolable = GetComponent<PoolableObject>();
            m_display = GetComponent<TMP_Text>();
        }

        private void SetValues(DamageNumberThreshold a_threshold, int a_numCrits)
        {
            transform.localScale = Vector3.one * a_threshold.scale;
            // The crit count is clamped to the last color. For example, with 3 colors and 5 crits,
            // index 2 is used. At least one color is needed.
            m_display.color = critColors[Mathf.Min(critColors.Length - 1, a_numCrits)];
        }

        public void Activate(float a_damage, int a_numCrits)
        {
            //Adds a slight offset for a bit of variance
            Vector3 posOffset = new Vector3 
            {
                    x = Random.Range(0f, posOffsetRange),
                    y =  Random.Range(0f, posOffsetRange),
                    z = 0f
            };
            
            // Both offsets are between 0 and the range, so numbers shift only up and to the right
            // of where they were placed.
            transform.localPosition += posOffset;
            
            // The small epsilon keeps float results just under a whole number from rounding down,
            // so 4.9999 shows 5 instead of 4.
            int damageNum = Mathf.FloorToInt(a_damage + 0.001f);

            m_display.text = damageNum.ToString();

            // Element 0 is the default and must exist. The loop then keeps the highest threshold
            // that is at or below the damage and above the current pick. For example, thresholds
            // 0, 100 and 500 with 250 damage pick 100. If element 0's own threshold is above the
            // damage and nothing higher is reached, element 0 still applies.
            DamageNumberThreshold setThreshold = damageThresholds[0];
            
            foreach (DamageNumberThreshold threshold in damageThresholds)
            {
                if (threshold.damageThreshold <= damageNum && setThreshold.damageThreshold < threshold.damageThreshold)
                {
                    setThreshold = threshold;
                }
            }
            
            SetValues(setThreshold, a_numCrits);

            // Recorded after the offset, so the rise starts from the shifted position.
            m_startPosition = transform.localPosition;

            StartCoroutine(PopUpRoutine());
        }

        private IEnumerator PopUpRoutine()
        {
            Vector3 highestPosition = m_startPosition + (Vector3.up * verticalMoveAmount);
            
            float moveUpParam = 0f;

            while (moveUpParam < 1f)
            {
                // Each phase lasts about 1 / verticalMoveSpeed seconds, so the default of 2 gives
                // 0.5 seconds up and 0.5 seconds down.
                moveUpParam += verticalMoveSpeed * Time.deltaTime;

                transform.localPosition = Vector3.Lerp(m_startPosition, highestPosition, PopUpEaseOut(moveUpParam));
                
                yield return null;
            }

            yield return new WaitForSeconds(peakPauseDuration);

            // Read after the rise, so the shrink starts from the scale chosen by the threshold and
            // ends at one fifth of it.
            Vector3 startScale = transform.localScale;
            Vector3 endScale = startScale * 0.2f;
            
            float moveDownParam = 0f;

            while (moveDownParam < 1f)
            {
                moveDownParam += verticalMoveSpeed * Time.deltaTime;

                transform.localPosition = Vector3.Lerp(highestPosition, m_startPosition, PopUpEaseIn(moveDownParam));
                transform.localScale = Vector3.Lerp(startScale, endScale, PopUpEaseIn(moveDownParam));
                
                yield return null;
            }

            m_poolable.ReturnToPool();
        }

        private float PopUpEaseOut(float a_param)
        {
            // Quadratic ease-out: fast at first, then slowing. An input of 0.5 gives 0.75.
            return 1f - (1f - a_param) * (1f - a_param);
        }

        private float PopUpEaseIn(float a_param)
        {
            // Exponential ease-in: 0 gives about 0.001, 0.5 gives about 0.031 and 1 gives 1, so
            // most of the fall and shrink happens near the end.
            return Mathf.Pow(2f, (10f * a_param) - 10f);
        }
    }
}
