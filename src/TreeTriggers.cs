/*
 * Makes a tree react to 2D trigger overlaps: wind-layer colliders play a Stutter animation, while
 * any other collider fades the sprite to fadedAlpha until the last one leaves. An overlap counter
 * decides when to fade, and a single coroutine handle lets a new fade replace one in progress.
 */
using UnityEngine;
using System.Collections;

namespace Elvinor.FrogeSurvivors
{
    public class TreeTriggers : MonoBehaviour
    {
        [Header("Wind Trigger")]
        [SerializeField]
        private Animator animator;

        [Header("Fading On Trigger")]
        [SerializeField]
        private float fadedAlpha = 0.5f;

        [SerializeField]
        private float fadeSpeed = 3;
        [SerializeField]
        private SpriteRenderer affectedSprite;

        private Color m_initialColor;
        private int m_numOverlaps;

        private Coroutine m_fadeRoutine;

        private void Awake()
        {
            m_initialColor = affectedSprite.color;
        }

        private void OnTriggerEnter2D(Collider2D a_collision)
        {
            if (a_collision.gameObject.layer == Constants.windLayer)
            {
                animator.SetTrigger("Stutter");
                return;
            }

            // Only the first non-wind overlap starts the fade-out; later ones just raise the
            // count.
            if (m_numOverlaps <= 0)
            {
                if (m_fadeRoutine != null) StopCoroutine(m_fadeRoutine);
                m_fadeRoutine = StartCoroutine(FadeRoutine(true));
            }
            ++m_numOverlaps;
        }

        private void OnTriggerExit2D(Collider2D a_collision)
        {
            if (a_collision.gameObject.layer == Constants.windLayer) return;

            // Checked before the decrement, so the fade back starts only when the last overlap
            // leaves.
            if (m_numOverlaps == 1)
            {
                if (m_fadeRoutine != null) StopCoroutine(m_fadeRoutine);
                m_fadeRoutine = StartCoroutine(FadeRoutine(false));
            }
            --m_numOverlaps;
        }

        private IEnumerator FadeRoutine(bool a_fadeOut)
        {
            // Starting from the current alpha lets an interrupted fade continue from where it was
            // stopped.
            float startAlpha = affectedSprite.color.a;
            float endAlpha = a_fadeOut ? fadedAlpha : m_initialColor.a;
            float fadeParam = 0;
            while (fadeParam < 1)
            {
                fadeParam += fadeSpeed * Time.deltaTime;
                SetAlpha(Mathf.Lerp(startAlpha, endAlpha, FadeParamEase(fadeParam)));
                yield return null;
            }

            SetAlpha(endAlpha);
            m_fadeRoutine = null;
        }

        private void SetAlpha(float a_newAlpha)
        {
            Color color = affectedSprite.color;
            color.a = a_newAlpha;
            affectedSprite.color = color;
        }

        private float FadeParamEase(float a_param)
        {
            // Sine ease-out: 0.5 maps to about 0.71, so the fade moves quickly at first and slows
            // near the end.
            return Mathf.Sin(a_param * Mathf.PI * 0.5f);
        }
    }
}
