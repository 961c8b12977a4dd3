/*
 * A pooled chest that, once enabled, scatters run and meta currency scaled by the current day,
 * then waits for the player to come within pickupRange. Touching it pauses the game and shows its
 * canvas. Calls to ShakeLock count presses until the open feedbacks play. FadeCanvasGroupAndClose
 * fades the canvas on unscaled time, then hides the chest, resets its state and resumes play.
 */
using System.Collections;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class ChestDrop : MonoBehaviour
    {
        [SerializeField] private GameObject canvasRoot;
        [SerializeField] private float pickupRange = 1f;
        [SerializeField] private int numberOfClicksToOpen = 3;
        [SerializeField] private MMF_Player chestOpenFeedbacks;
        [SerializeField] private CanvasGroup canvasGroup;

        [Header("Run Currency")]
        [SerializeField] private int baseRunCurrencyAmount = 500;
        [SerializeField] private int runCurrencyIncreasePerDay = 50;

        [Header("Meta Currency")]
        [SerializeField] private int baseMetaCurrencyAmount = 120;
        [SerializeField] private int metaCurrencyIncreasePerDay = 10;

        [Header("Fade Out")]
        [SerializeField] private float fadeOutSpeed = 2;

        private PoolableObject m_poolable;
        private PlayerComponents m_playerData;
        private float sqrPickupRange;
        private int m_currentClicks;
        /// <summary>
        /// Stays true from pickup until CloseChest, so standing in range while the canvas is up
        /// does not trigger OnCollected again.
        /// </summary>
        private bool m_collected;
        private bool m_dropLoot;

        private void Awake()
        {
            canvasRoot.SetActive(false);
            m_poolable = GetComponent<PoolableObject>();
            m_playerData = Singleton<PlayerComponents>.Instance;
            sqrPickupRange = pickupRange * pickupRange;
        }

        private void OnEnable()
        {
            // Loot is not dropped here but on the next Update, so it is emitted from the position
            // the chest holds by then.
            m_dropLoot = true;
        }

        private void Update()
        {
            if (m_dropLoot)
            {
                m_dropLoot = false;
                DropLoot();
            }
            if (!m_collected)
            {
                if ((m_playerData.PlayerPosition2D - (Vector2)transform.position).sqrMagnitude <= sqrPickupRange)
                {
                    OnCollected();
                }
            }
        }

        private void DropLoot()
        {
            TimeKeeper t = Singleton<TimeKeeper>.Instance;
            // On day 3 with the defaults this gives 500 + 50 * 2 = 600 run currency and 120 + 10 *
            // 2 = 140 meta currency; day 1 gives the base amounts.
            int runCurrencyAmount = baseRunCurrencyAmount + (runCurrencyIncreasePerDay * (t.CurrentDay - 1));
            int metaCurrencyAmount = baseMetaCurrencyAmount + (metaCurrencyIncreasePerDay * (t.CurrentDay - 1));

            Singleton<MetaCurrencyEmitter>.Instance.EmitLoot(transform.position, metaCurrencyAmount);
            int numDrops = 12;
            // Each drop takes the share rounded to the nearest whole: 500 / 12 gives 42 per drop,
            // 504 in total.
            int dropValue = Mathf.RoundToInt(runCurrencyAmount / (float)numDrops);
            for (int i = 0; i < numDrops; ++i)
            {
                // Each of the 12 drops lands within 0.8 units of the chest.
                Vector2 randDrop = (Vector2)transform.position + (Random.insideUnitCircle * 0.8f);
                Singleton<RunCurrencyEmitter>.Instance.EmitLoot(randDrop, dropValue);
            }
        }

        private void OnCollected()
        {
            m_collected = true;
            Singleton<GameStateManager>.Instance.PauseGame();
            canvasRoot.SetActive(true);
        }

        private void CloseChest()
        {
            canvasRoot.SetActive(false);
            // The fade is undone once hidden, so the pool's next use of this chest shows its panel.
            canvasGroup.alpha = 1;
            gameObject.SetActive(false);
            m_currentClicks = 0;
            m_collected = false;
            Singleton<GameStateManager>.Instance.PlayGame();
        }

        public void ShakeLock()
        {
            m_currentClicks++;
            // With the default of 3, the third call and any later one start the open feedbacks.
            if (m_currentClicks >= numberOfClicksToOpen)
            {
                chestOpenFeedbacks.Initialization();
                chestOpenFeedbacks.PlayFeedbacks();
            }
        }

        public void FadeCanvasGroupAndClose()
        {
            if (!canvasGroup)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            StartCoroutine(FadeCanvasGroupAndCloseRoutine());
        }

        public IEnumerator FadeCanvasGroupAndCloseRoutine()
        {
            float fadeParam = 0;
            while (fadeParam < 1)
            {
                // Unscaled time lets the fade run regardless of Time.timeScale; at fadeOutSpeed 2
                // the alpha reaches zero after about half a second.
                fadeParam += fadeOutSpeed * Time.unscaledDeltaTime;
                canvasGroup.alpha = Mathf.Lerp(1, 0, fadeParam);
                yield return null;
            }
            canvasGroup.alpha = 0;
            // A short real-time hold on the fully faded canvas before the chest is hidden and play
            // resumes.
            yield return new WaitForSecondsRealtime(0.15f);
            CloseChest();
        }
    }
}
