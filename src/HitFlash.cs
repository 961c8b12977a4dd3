/*
 * Briefly tints a sprite by swapping its material to the built-in GUI/Text shader and setting the
 * renderer color to flashColor, then restores the earlier shader and color. Timed flashes run as a
 * coroutine, and starting one first ends any flash in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors {
    public class HitFlash : MonoBehaviour {
        [SerializeField]
        private float duration = 0.2f;
        [SerializeField]
        private SpriteRenderer spriteRenderer;
        [SerializeField]
        private Color flashColor = Color.white;

        private Color m_startColor;
        private Shader m_initialShader;
        private Shader m_flashShader;
        Coroutine m_flashRoutine;

        public float Duration => duration;


        void Awake() {
            m_initialShader = spriteRenderer.sharedMaterial.shader;
            m_flashShader = Shader.Find("GUI/Text Shader");
        }

        public void Reset() {
            if (m_flashRoutine != null) {
                StopCoroutine(m_flashRoutine);
                EndFlash();
            }
        }

        /// <summary>
        /// Ignores its argument and uses the serialized duration.
        /// </summary>
        public void StartHitFlashFixed(float a_unused) {
            StartHitFlashFixed();
        }

        public void StartHitFlashFixed() {
            DoHitFlashDuration(duration);
        }

        public void DoHitFlashDuration(float a_duration) {
            if (m_flashRoutine != null) {
                StopCoroutine(m_flashRoutine);
                // Ending first matters: StartFlashManual captures the current shader and color,
                // which would otherwise already be the flash values.
                EndFlash();
            }

            m_flashRoutine = StartCoroutine(HitFlashRoutine(a_duration));
        }

        IEnumerator HitFlashRoutine(float a_duration) {
            StartFlashManual();

            yield return new WaitForSeconds(a_duration);

            EndFlash();
            m_flashRoutine = null;
        }

        public void StartFlashManual() {
            m_initialShader = spriteRenderer.sharedMaterial.shader;
            m_startColor = spriteRenderer.color;

            // Assigning through material gives this renderer its own material instance, so other
            // sprites sharing the original material aren't tinted.
            spriteRenderer.material.shader = m_flashShader;
            spriteRenderer.color = flashColor;
        }

        public void EndFlash() {
            spriteRenderer.material.shader = m_initialShader;
            spriteRenderer.color = m_startColor;
        }
    } 
}
