/*
 * Plays a scene transition animation through its Start and End triggers, and loads a named scene
 * after a fixed delay. When playOnAwake is set, the End trigger fires on Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elvinor.FrogeSurvivors
{
    public class SceneTransitionPlayer : MonoBehaviour
    {
        [SerializeField]
        private float delay = 1;
        [SerializeField]
        private Animator transitionAnimator;
        [SerializeField]
        private bool playOnAwake;
        private Coroutine m_transitionRoutine;

        private void Awake()
        {
            if(!playOnAwake)
            {
                return;
            }

            EndTransition();
        }

        public void EndTransition()
        {
            this.transitionAnimator.SetTrigger("End");
        }

        public void StartTransition(string a_sceneToLoad)
        {
            // A transition that is already waiting ignores further requests, so repeated calls
            // cannot queue a second load.
            if (m_transitionRoutine != null)
            {
                return;
            }

            this.transitionAnimator.SetTrigger("Start");
            m_transitionRoutine = StartCoroutine(StartRoutine(a_sceneToLoad));
        }

        IEnumerator StartRoutine(string a_sceneToLoad)
        {
            // Real time is used so the delay still elapses when the time scale is zero.
            yield return new WaitForSecondsRealtime(this.delay);
            SceneManager.LoadScene(a_sceneToLoad);

            m_transitionRoutine = null;
        }
    }
}
