/*
 * Runs the pet cosmetic shop screen. On first use it finds every option button under it, including
 * inactive ones, and initialises each from the cosmetics holder's unlock and selection state.
 * Options call back here on hover, select and buy. Selecting keeps one chosen skin per pet type,
 * and buying persists the unlock and counts purchases toward achievements. While the menu is
 * enabled, the Back input closes it, and disabling it saves the cached upgrade file.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    public class PetCosmeticsMenu : MonoBehaviour
    {
        #region Editor Assigned Fields
        [SerializeField]
        private PetCosmeticsInfoDisplay displayInfo;

        [SerializeField]
        private TMPro.TMP_Text currencyDisplay;
        #endregion

        #region Fields
        private FadeChildUI m_fadeUI;
        private PauseMenu m_pauseMenu;

        private PlayerControls m_controls;
        private InputAction m_back;

        /// <summary>
        /// Set by the first Awake, so later calls, such as the one from OpenMenu, return straight
        /// away.
        /// </summary>
        private bool m_didInit;
        /// <summary>
        /// Purchases made so far, seeded with unlocked pets that are not unlocked by default; e.g.
        /// two bought earlier plus one bought now gives 3.
        /// </summary>
        private int m_numBought;

        private PetCosmeticOptionButton[] m_petOptions;
        private PlayerPet m_hoveredPetPrefab;

        public UnityEvent onMenuClose = new UnityEvent();
        #endregion

        #region Properties
        public bool IsOpened { get; private set; }
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            if (m_didInit)
                return;

            m_didInit = true;
            // The true argument includes inactive children, so options hidden at load are still
            // initialised.
            m_petOptions = GetComponentsInChildren<PetCosmeticOptionButton>(true);

            this.m_fadeUI = this.GetComponent<FadeChildUI>();
            m_controls = new PlayerControls();

            foreach(var option in m_petOptions)
            {
                bool initialUnlocked = SelectedPetCosmeticsHolder.Instance.IsUnlocked(option.LinkedPet);
                bool selected = SelectedPetCosmeticsHolder.Instance.IsPetSelected(option.LinkedPet);

                option.Init(initialUnlocked, selected, this);

                if (initialUnlocked && !option.LinkedPet.UnlockedByDefault)
                {
                    ++m_numBought;
                }
            }
        }

        private void OnEnable()
        {
            UpdateCurrencyDisplay();

            m_pauseMenu = FindObjectOfType<PauseMenu>();

            m_back = m_controls.Player.Back;

            m_back.Enable();
            m_back.performed += OnBackInput;
        }

        private void OnDisable()
        {
            PersistentUpgrades.StoreCachedFile();
            m_back.performed -= OnBackInput;
            m_back.Disable();
        }
        #endregion

        #region Methods
        #region Controls
        #region Input
        public void OpenMenu()
        {
            // Runs initialisation in case the object has never been active, since Unity calls
            // Awake only once an object becomes active.
            Awake();

            if (m_fadeUI == null || !m_fadeUI)
                this.m_fadeUI = this.GetComponent<FadeChildUI>();

            IsOpened = true;
            this.m_fadeUI.FadeIn();
        }

        public void CloseMenu()
        {
            IsOpened = false;
            this.m_fadeUI.FadeOut();
            onMenuClose?.Invoke();
        }

        public void ExecuteBackInput()
        {
            // Back is ignored while closed, while paused and for 0.1 seconds after pausing, so the
            // same press does not also close this menu.
            if (!IsOpened || m_pauseMenu.IsPaused || m_pauseMenu.LastTimeSincePause <= 0.1f)
                return;

            CloseMenu();
        }

        public void ExecuteEscapeInput()
        {
            ExecuteBackInput();
        }

        private void OnBackInput(InputAction.CallbackContext a_context)
        {
            ExecuteBackInput();
        }
        #endregion
        #endregion

        #region Option Callbacks
        public void SetHousePetToHovered()
        {
            // Nothing happens until some option has been hovered at least once.
            if (!m_hoveredPetPrefab)
                return;

            SelectedPetCosmeticsHolder.Instance.SetHousePet(m_hoveredPetPrefab);
        }

        public void OnOptionHover(PlayerPet a_petPrefab)
        {
            displayInfo.UpdateDisplayedPet(a_petPrefab);
            m_hoveredPetPrefab = a_petPrefab;
        }

        public void OnOptionSelect(PlayerPet a_petPrefab)
        {
            var holder = SelectedPetCosmeticsHolder.Instance;

            holder.SetSelectedPet(a_petPrefab);

            foreach (var option in m_petOptions)
            {
                var linkedPet = option.LinkedPet;

                // Only other options of the same pet type are cleared, so one skin stays marked
                // per type.
                if (linkedPet.PetType == a_petPrefab.PetType && linkedPet != a_petPrefab)
                {
                    option.Deselect();

                    // If the house pet is of that type, it follows the new skin; e.g. picking a
                    // new Combat skin while the house pet is a Combat pet makes the new skin the
                    // house pet.
                    if(linkedPet.PetType == holder.HousePet.PetType)
                    {
                        holder.SetHousePet(a_petPrefab);
                    }
                }
            }

            displayInfo.UpdateDisplayedPet(a_petPrefab);
        }

        public void OnOptionBuy(PlayerPet a_petPrefab)
        {
            SelectedPetCosmeticsHolder.Instance.UnlockPet(a_petPrefab);
            UpdateCurrencyDisplay();

            ++m_numBought;

            // Both checks run on every purchase, so an achievement already reached is completed
            // again on later buys.
            if (m_numBought >= 1)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.Buy1PetCosmetic);
            }

            if (m_numBought >= 5)
            {
                AchievementTracker.Instance.CompleteAchievement(Achievement.Buy5PetCosmetic);
            }
        }

        public void UpdateCurrencyDisplay()
        {
            // Caps only the shown value, e.g. a balance of 1,500,000,000 shows as 999999999; the
            // stored currency is unchanged.
            currencyDisplay.text = Mathf.Min(PersistentUpgrades.Instance.Currency, 999_999_999).ToString();
        }
        #endregion
        #endregion
    }
}
