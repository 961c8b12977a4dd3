/*
 * Opens, stocks and closes the in-run shop. When a night ends, the entry trigger and an off-screen
 * indicator are enabled. Entering the trigger opens the UI, pauses the game and fills the
 * experience and weapon seed slots by weighted random draws without repeats. The first weapon
 * slot's leftover stock is kept on close and added back on the next open. Rerolls redraw the slots
 * from seeds not currently shown, without refreshing weapon quantities.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class RunShop : MonoBehaviour
    {
        public bool IsOpen => rootShopUI.activeSelf;
        public int TimesOpened { get; private set; } = 0;

        public ShopPlayerInfoDisplay PlayerInfoDisplay => playerInfoDisplay;

        [SerializeField] private PlayerEntryTrigger entryTrigger = default;
        [SerializeField] private GameObject rootShopUI = default;
        [SerializeField] private BuyableSeedsProps buyableSeedsSO = default;
        [SerializeField] private SeedBuyOption[] expSeedBuyOptions = new SeedBuyOption[] { };
        [SerializeField] private SeedBuyOption[] weaponSeedBuyOptions = new SeedBuyOption[] { };

        [SerializeField] private Animator shopAnimator = default;
        [SerializeField] private SpriteRenderer shopSpriteForIndicator = default;

        [SerializeField] private ShopAvailableIndicator availableIndicator = default;
        [SerializeField] private ShopInfoBoxManager infoBoxManager = default;
        [SerializeField] private ShopPlayerInfoDisplay playerInfoDisplay = default;

        [Header("Feedback Players")]
        [SerializeField] private MMF_Player shopOpenedFeedbacks = default;

        [Header("Inventory Slots")]
        [SerializeField] private PetBuyOption petOption = default;


        private Coroutine m_entryEnabledRoutine = default;

        /// <summary>
        /// EnableEntry compares this with the current day to detect days on which the shop was not
        /// opened.
        /// </summary>
        private int m_lastDayOpened = 1;
        private int m_carryOverWeaponSeeds = 0;

        private void Awake()
        {
            entryTrigger.gameObject.SetActive(false);
            rootShopUI.SetActive(false);

            TimeKeeper.Instance.onNightEnded.AddListener(EnableEntry);
            entryTrigger.onTriggered.AddListener(OpenShop);

            availableIndicator.Init();
        }


        private IEnumerator EntryEnabledRoutine()
        {
            // Runs each frame until the shop opens. The indicator is shown, at the shop sprite's
            // position, only when that sprite is not rendered by any camera.
            while (!IsOpen)
            {
                if (shopSpriteForIndicator.isVisible)
                {
                    availableIndicator.gameObject.SetActive(false);
                }
                else
                {
                    availableIndicator.UpdatePosition(shopSpriteForIndicator.transform.position);
                    availableIndicator.gameObject.SetActive(true);
                }

                yield return null;
            }
        }


        private void EnableEntry()
        {
            // True when at least one whole day went by without an open; for example, last opened
            // on day 2 with the current day 4 gives 2 < 3. In that case the first weapon slot is
            // rebound to the first listed weapon seed, and its previous day's quantity is added to
            // the carry-over.
            if (m_lastDayOpened < TimeKeeper.Instance.CurrentDay - 1)
            {
                weaponSeedBuyOptions[0].BindSeed(buyableSeedsSO.weaponSeeds[0], true);
                m_carryOverWeaponSeeds += weaponSeedBuyOptions[0].PreviousDayQuantity;
            }

            entryTrigger.gameObject.SetActive(true);
            shopAnimator.SetBool("isOpen", true);

            // The stored handle stops a second indicator coroutine from starting when entry is
            // enabled again before the shop is opened.
            if (m_entryEnabledRoutine == null)
            {
                m_entryEnabledRoutine = StartCoroutine(EntryEnabledRoutine());
            }
        }


        public void OpenShop()
        {
            if (IsOpen) { return; }


            if (m_entryEnabledRoutine != null)
            {
                StopCoroutine(m_entryEnabledRoutine);
                m_entryEnabledRoutine = null;
            }


            TimesOpened++;
            m_lastDayOpened = TimeKeeper.Instance.CurrentDay;

            rootShopUI.SetActive(true);


            // The feedback player is initialized before every play.
            shopOpenedFeedbacks.Initialization();
            shopOpenedFeedbacks.PlayFeedbacks();

            // Draws from the full seed lists and refreshes weapon quantities, unlike a reroll.
            PopulateSeedOptions(buyableSeedsSO.expSeeds, buyableSeedsSO.weaponSeeds);


            GameStateManager.Instance.PauseGame();
        }


        public void CloseShop()
        {
            if (!IsOpen) { return; }


            // Replaces the carry-over rather than adding to it, so only the first slot's stock
            // remaining at close is brought forward.
            m_carryOverWeaponSeeds = weaponSeedBuyOptions[0].AvailableQuantity;


            rootShopUI.SetActive(false);
            GameStateManager.Instance.PlayGame();

            // The trigger stays hidden until the next night end calls EnableEntry.
            entryTrigger.gameObject.SetActive(false);
            shopAnimator.SetBool("isOpen", false);
        }


        public void HandleBackInput()
        {
            infoBoxManager.HandleBackInput();
        }


        public void HandleEscapeInput()
        {
            CloseShop();
        }


        public void RerollShop()
        {
            petOption.Reroll();

            // Every seed bound to an experience slot is removed, so the draw needs at least as
            // many remaining experience seeds as there are slots; with fewer, indexing the emptied
            // list throws.
            List<Seed> expSeedList = new(buyableSeedsSO.expSeeds);
            for (int i = 0; i < expSeedBuyOptions.Length; i++)
            {
                expSeedList.Remove(expSeedBuyOptions[i].BoundSeed);
            }

            List<Seed> weaponSeedList = new(buyableSeedsSO.weaponSeeds);
            for (int i = 0; i < weaponSeedBuyOptions.Length; i++)
            {
                // Only weapon slots that are still shown exclude their seed, so hidden slots'
                // seeds can be drawn again.
                if (weaponSeedBuyOptions[i].gameObject.activeSelf)
                {
                    weaponSeedList.Remove(weaponSeedBuyOptions[i].BoundSeed);
                }
            }

            PopulateSeedOptions(expSeedList, weaponSeedList, false);
        }



        private void PopulateSeedOptions(List<Seed> a_expSeedList, List<Seed> a_weaponSeedList, bool a_refreshWeaponQuantity = true)
        {
            List<Seed> tempExpSeedList = new(a_expSeedList);
            for (int i = 0; i < expSeedBuyOptions.Length; i++)
            {
                // Get a weighted random index
                int randomIndex = GetRandomWeightedSeedOptionIndex(tempExpSeedList);

                // Each bound seed is removed from the temporary list, so no two experience slots
                // share a seed within one draw.
                expSeedBuyOptions[i].BindSeed(tempExpSeedList[randomIndex], true);
                tempExpSeedList.RemoveAt(randomIndex);
            }



            List<Seed> weaponSeedList = new(a_weaponSeedList);

            WeaponManager weaponManager = WeaponManager.Instance;
            weaponSeedBuyOptions[0].ShowPurchaseInfo();

            for (int i = 0; i < weaponSeedBuyOptions.Length; i++)
            {
                // The pool is empty. On a reroll, an empty first slot stops the loop with no slot
                // rebound or hidden. Otherwise this slot and every later one is hidden, and the
                // first slot also loses its purchase info.
                if (weaponSeedList.Count <= 0)
                {
                    if (i == 0)
                    {
                        if (!a_refreshWeaponQuantity) { break; }

                        weaponSeedBuyOptions[0].HidePurchaseInfo();
                    }

                    weaponSeedBuyOptions[i].gameObject.SetActive(false);
                    weaponSeedBuyOptions[i].HideBuyButtons();
                    weaponSeedBuyOptions[i].HideBackgroundBags();
                    continue;
                }


                int randomIndex = GetRandomWeightedSeedOptionIndex(weaponSeedList);
                PlayerWeapon weapon = weaponManager.GetWeapon(weaponSeedList[randomIndex].weaponPrefab.WeaponType);

                // Skip maxed out weapons
                if (weapon)
                {
                    if (weapon.IsMaxLevel)
                    {
                        weaponSeedList.RemoveAt(randomIndex);
                        // The rejected seed is removed and the same slot is tried again; every
                        // retry shrinks the list, so the loop ends.
                        i--;
                        continue;
                    }
                }

                // Skip if we can't add any new weapons
                else if (weaponManager.NumOpenWeaponSlots <= 0)
                {
                    weaponSeedList.RemoveAt(randomIndex);
                    i--;
                    continue;
                }


                // Carry-over is the first slot's leftover and goes back to the first slot, only on
                // a normal open, so leftover stock is not counted twice.
                weaponSeedBuyOptions[i].BindSeed(weaponSeedList[randomIndex], a_refreshWeaponQuantity);
                if (a_refreshWeaponQuantity && i == 0) { weaponSeedBuyOptions[i].AvailableQuantity += m_carryOverWeaponSeeds; }
                weaponSeedList.RemoveAt(randomIndex);
            }
        }


        /// <summary>
        /// Picks an index with probability proportional to weight by giving each seed except the
        /// last a chance of its weight over the remaining total. With weights 1 and 3,
        /// Random.Range(0, 4) gives a value below 1 a quarter of the time, which picks index 0.
        /// Otherwise the total drops to 3 and index 1 is returned. An empty list returns 0.
        /// </summary>
        private int GetRandomWeightedSeedOptionIndex(List<Seed> a_seeds)
        {
            int total = 0;
            for (int i = 0; i < a_seeds.Count; i++)
            {
                total += a_seeds[i].dropProbabilityWeight;
            }

            int i2 = 0;
            while (i2 < a_seeds.Count - 1)
            {
                if (Random.Range(0, total) < a_seeds[i2].dropProbabilityWeight)
                {
                    return i2;
                }

                total -= a_seeds[i2++].dropProbabilityWeight;
            }

            return i2;
        }
    }
}
