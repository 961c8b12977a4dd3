/*
 * Shows the player's level as "LV n" text and plays a shrink-back pulse on each level-up. Awake
 * subscribes to PlayerExp.onPreLevelUp; each level-up sets the text and, if the object is active,
 * restarts a coroutine that jumps the scale to levelUpScale times the original and eases it back.
 * IsScaleChanging reports whether that pulse is still running.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class LevelDisplay : MonoBehaviour
    {
        public bool IsScaleChanging => m_levelUpRoutine != null;

        [SerializeField]
        private PlayerExp expReference;
        [SerializeField]
        private float levelUpScale = 2f;
        [SerializeField]
        private float levelUpScaleSpeed = 2f;

        private TMP_Text m_display;
        private Vector3 m_initialScale = new Vector3();
        private Coroutine m_levelUpRoutine = null;

        private void Awake()
        {
            m_display = GetComponent<TMP_Text>();
            m_initialScale = transform.localScale;
            expReference.onPreLevelUp += OnLevelUp;
        }

        private void OnLevelUp(int a_newLevel)
        {
            // The text reads CurrentLevel rather than the event argument; PlayerExp passes that
            // same value when it invokes the event.
            m_display.text = "LV " + expReference.CurrentLevel;

            // StartCoroutine cannot run on an inactive object, so level-ups that happen while this
            // is hidden update the text only.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // Stopping the previous routine keeps a single pulse running, and the new one starts
            // again from the enlarged scale.
            if (m_levelUpRoutine != null)
            {
                StopCoroutine(m_levelUpRoutine);
            }
            m_levelUpRoutine = StartCoroutine(LevelUpRoutine());
        }

        private IEnumerator LevelUpRoutine()
        {
            Vector3 startScale = m_initialScale * levelUpScale;
            transform.localScale = startScale;
            float scaleParam = 0;
            while(scaleParam < 1)
            {
                // With levelUpScaleSpeed 2 the parameter passes 1 after about half a second;
                // SmoothStep clamps at 1, so the last frame sets the scale exactly back to the
                // initial value.
                scaleParam += levelUpScaleSpeed * Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, m_initialScale, Mathf.SmoothStep(0, 1, scaleParam));
                yield return null;
            }
            m_levelUpRoutine = null;
        }
    }
}
