/*
 * A plot area whose active state follows its unlocked flag at Awake; UnlockSegment activates it
 * and raises onUnlocked.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public class PlotSegment : MonoBehaviour
    {
        public UnityEvent onUnlocked;

        [SerializeField] private bool unlocked = false;


        private void Awake()
        {
            gameObject.SetActive(unlocked);
        }

        public void UnlockSegment()
        {
            unlocked = true;
            gameObject.SetActive(true);
            onUnlocked?.Invoke();
        }
    }
}
