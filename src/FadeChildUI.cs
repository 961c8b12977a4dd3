/*
 * Fades every image and TMP text under this object in or out, moving each alpha between zero and
 * the alpha it had when first cached. Init caches the children and their starting alphas once;
 * FadeIn and FadeOut both call it, stop the opposite running fade, activate the object and start
 * one coroutine. The coroutine runs on unscaled time so fades keep going while the game is paused,
 * makes child buttons non-interactable during a fade-out and interactable again at the end, then
 * leaves the object active after fading in and inactive after fading out.
 */
using System.Collections;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class FadeChildUI : MonoBehaviour
    {
        #region Members
        
        [SerializeField]
        private float fadeSpeed = 4f;
        [SerializeField]
        private bool disableMatsOnFade;

        [ShowIf(nameof(disableMatsOnFade))]
        [SerializeField]
        private Material materialToDisable;

        private Button[]   m_childButtons;
        private Image[]    m_childImages;
        private TMP_Text[] m_childTexts;
        /// <summary>
        /// Indexed in parallel with the image and text arrays; children added after Init are
        /// neither faded nor given a stored alpha.
        /// </summary>
        private float[]    m_imageStartAlphas;
        private float[]    m_textStartAlphas;
        private Coroutine  m_fadeInRoutine;
        private Coroutine  m_fadeOutRoutine;
        private bool       m_didInit;

        #endregion
        
        #region Methods

        /// <summary>Caches references and retrieves the starting alphas for every UI element.</summary>
        private void Awake()
        {
            Init();
        }

        /// <summary>Initializes arrays for various images and buttons, and caches their starting alphas.</summary>
        private void Init()
        {
            if (m_didInit)
            {
                return;
            }

            // Passing true also collects children that are inactive now, so they fade correctly
            // once shown.
            m_childButtons     = GetComponentsInChildren<Button>(true);
            m_childImages      = GetComponentsInChildren<Image>(true);
            m_childTexts       = GetComponentsInChildren<TMP_Text>(true);
            m_imageStartAlphas = new float[m_childImages.Length];
            m_textStartAlphas  = new float[m_childTexts.Length];

            for (int imageIndex = 0; imageIndex < m_childImages.Length; imageIndex++)
            {
                // Read only on the first Init, so whatever alpha each element has at that moment
                // becomes its fully faded-in value.
                m_imageStartAlphas[imageIndex] = m_childImages[imageIndex].color.a;
            }

            for (int textIndex = 0; textIndex < m_childTexts.Length; textIndex++)
            {
                m_textStartAlphas[textIndex] = m_childTexts[textIndex].alpha;
            }

            m_didInit = true;
        }

        /// <summary>Deactivation stops a running fade, so its handle is cleared for the next one.</summary>
        private void OnDisable()
        {
            // Deactivation stops this object's coroutines, so leaving the handles set would make
            // the next FadeIn or FadeOut return early and never run.
            m_fadeInRoutine = null;
            m_fadeOutRoutine = null;
        }

        /// <summary>Fades the object and its children in.</summary>
        public void FadeIn()
        {
            Init();

            // A fade-in already running is left to finish, so repeated calls do not restart it
            // from zero.
            if (m_fadeInRoutine != null)
            {
                return;
            }
            
            if (m_fadeOutRoutine != null)
            {
                StopCoroutine(m_fadeOutRoutine);
                m_fadeOutRoutine = null;
            }

            // Activated before starting the coroutine, since Unity cannot run coroutines on an
            // inactive object; this also lets an already hidden object fade out and end inactive.
            gameObject.SetActive(true);
            m_fadeInRoutine = StartCoroutine(FadeRoutine(true));
        }

        /// <summary>Fades the object and its children out.</summary>
        public void FadeOut()
        {
            Init();

            if (m_fadeOutRoutine != null)
            {
                return;
            }

            if (m_fadeInRoutine != null)
            {
                StopCoroutine(m_fadeInRoutine);
                m_fadeInRoutine = null;
            }

            gameObject.SetActive(true);
            m_fadeOutRoutine = StartCoroutine(FadeRoutine(false));
        }

        /// <summary>Fades the alphas of the UI elements in or out. It also turns off the buttons' interaction,
        /// so the player can't click on invisible UI by accident.</summary>
        private IEnumerator FadeRoutine(bool a_isFadingIn)
        {
            // Buttons are only disabled for a fade-out; during a fade-in they keep their current
            // state until the end.
            if (!a_isFadingIn)
            {
                foreach (Button childButton in m_childButtons)
                {
                    if (childButton)
                    {
                        childButton.interactable = false;
                    }
                }
            }

            float fadeParam = 0f;

            while (fadeParam < 1f)
            {
                // The last step can push fadeParam past 1, but Mathf.Lerp clamps it, so alphas end
                // exactly on target; at fadeSpeed 4 and 60 fps each frame adds about 0.067, so a
                // fade takes 15 frames.
                fadeParam += fadeSpeed * Time.unscaledDeltaTime;

                if (a_isFadingIn)
                {
                    for (int imageIndex = 0; imageIndex < m_childImages.Length; imageIndex++)
                    {
                        if (m_childImages[imageIndex])
                        {
                            Color imageColor = m_childImages[imageIndex].color;
                            imageColor.a = Mathf.Lerp(0f, m_imageStartAlphas[imageIndex], fadeParam);

                            m_childImages[imageIndex].color = imageColor;
                        }
                    }

                    for (int textIndex = 0; textIndex < m_childTexts.Length; textIndex++)
                    {
                        if (m_childTexts[textIndex])
                        {
                            m_childTexts[textIndex].alpha =
                                Mathf.Lerp(0f, m_textStartAlphas[textIndex], fadeParam);
                        }
                    }
                }
                else
                {
                    for (int imageIndex = 0; imageIndex < m_childImages.Length; imageIndex++)
                    {
                        if (m_childImages[imageIndex])
                        {
                            Color imageColor = m_childImages[imageIndex].color;
                            imageColor.a = Mathf.Lerp(m_imageStartAlphas[imageIndex], 0f, fadeParam);

                            m_childImages[imageIndex].color = imageColor;

                            // Images using materialToDisable lose it on the first fade-out frame
                            // and fall back to the default UI material; nothing in a fade-in
                            // restores it.
                            if (disableMatsOnFade && m_childImages[imageIndex].material == materialToDisable)
                            {
                                m_childImages[imageIndex].material = null;
                            }
                        }
                    }

                    for (int textIndex = 0; textIndex < m_childTexts.Length; textIndex++)
                    {
                        if (m_childTexts[textIndex])
                        {
                            m_childTexts[textIndex].alpha = Mathf.Lerp(m_textStartAlphas[textIndex],
                                                                    0f,
                                                                    fadeParam);
                        }
                    }
                }

                yield return null;
            }
            
            // Runs after either direction and makes every cached button interactable, including
            // ones that were non-interactable before the fade began.
            foreach (Button childButton in m_childButtons)
            {
                if (childButton)
                {
                    childButton.interactable = true;
                }
            }

            // One extra frame passes before the handle is cleared and the final active state is
            // applied.
            yield return null;
            
            if (a_isFadingIn)
            {
                m_fadeInRoutine = null;
            }
            else
            {
                m_fadeOutRoutine = null;
            }
            
            // The handle was cleared just above, so the OnDisable triggered by deactivating here
            // has nothing left to stop.
            gameObject.SetActive(a_isFadingIn);
        }

        #endregion
    }
}
