/*
 * Runs the house decor shop screen. Init runs once: it registers every scene DecorCosmeticObject
 * that has props under its cosmetic id, then spawns a HouseShopButton for each non-default
 * cosmetic. Buttons report purchases, selections and deselections here. OnDecorSelected makes the
 * chosen item the only selected and visible one in its group, and OnDecorDeselected hides the item
 * and falls back to the group default; both save the changed data through HouseCosmeticsTracker.
 * Opening and closing fade the UI, the Back action closes the screen, and disabling the object
 * stores the cosmetics and upgrades save files.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    public class HouseShopMenu : MonoBehaviour
    {
        public UnityEvent onMenuClose = new UnityEvent();
        
        [SerializeField] private TMP_Text currencyDisplay;
        [SerializeField] private HouseShopButton shopButtonPrefab;
        [SerializeField] private Transform interiorButtonsRoot;
        [SerializeField] private Transform exteriorButtonsRoot;

        /// <summary>
        /// Holds every registered scene DecorCosmeticObject, interior or exterior, keyed by its
        /// props' cosmeticId.
        /// </summary>
        private Dictionary<string, DecorCosmeticObject> m_interiorCosmetics = new Dictionary<string, DecorCosmeticObject>();

        
        private FadeChildUI m_fadeUI;
        private PauseMenu m_pauseMenu;

        public bool IsOpened {get; private set;}
        
        private PlayerControls m_controls;
        private InputAction m_back;
        private HouseCosmeticsTracker m_cosmeticsTracker;

        private bool m_didInit = false;

        public void Init()
        {
            // HouseShopInitializer calls this from Start, and later calls return early so no
            // objects or buttons are registered twice.
            if (m_didInit)
            {
                return;
            }

            m_didInit = true;
            
            // The keys below use cosmeticId, which the tracker only fills in during its Awake, so
            // that must have run first.
            m_cosmeticsTracker = HouseCosmeticsTracker.Instance;

            m_pauseMenu = FindObjectOfType<PauseMenu>();
            m_fadeUI = GetComponent<FadeChildUI>();
            // OnEnable reads m_controls, so Init has to run before the menu is first enabled.
            m_controls = new PlayerControls();
            
            foreach (var obj in FindObjectsOfType<DecorCosmeticObject>(true))
            {
                if (obj.CosmeticProps)
                {
                    obj.Init();
                    // Dictionary.Add throws on a duplicate key, so two scene objects linked to the
                    // same props cannot both be registered.
                    m_interiorCosmetics.Add(obj.CosmeticProps.cosmeticId, obj);
                }
            }

            PopulateShopButtons();
        }

        private void OnEnable()
        {
            // The currency is refreshed each time the menu is enabled, because it can change while
            // the menu is hidden.
            UpdateCurrencyDisplay();
            
            m_back = m_controls.Player.Back;
            
            m_back.Enable();

            // The subscription is paired with the removal in OnDisable, so repeated enables do not
            // stack handlers.
            m_back.performed += OnBackInput;
        }

        private void OnDisable()
        {
            m_back.performed -= OnBackInput;
            m_back.Disable();

            // The cosmetics and upgrade save files are stored every time the shop object is
            // disabled.
            ESHelper.StoreCachedFile(HouseCosmeticsTracker.SAVE_FILE_NAME);
            PersistentUpgrades.StoreCachedFile();
        }

        public void OpenMenu()
        {
            // Fetched here too, in case OpenMenu is called before Init.
            if (!m_fadeUI)
            {
                m_fadeUI = GetComponent<FadeChildUI>();
            }

            IsOpened = true;
            m_fadeUI.FadeIn();
        }

        public void CloseMenu()
        {
            IsOpened = false;
            m_fadeUI.FadeOut();
            // The event is raised after the fade starts, so listeners run while the menu is still
            // fading out.
            onMenuClose?.Invoke();
        }

        public void ExecuteBackInput()
        {
            // Ignores back input while closed, while paused and for 0.1 s after the pause menu
            // closes, so one press does not also close this menu.
            if (IsOpened && !m_pauseMenu.IsPaused && m_pauseMenu.LastTimeSincePause > 0.1f)
            {
                CloseMenu();
            }
        }

        public void ExecuteEscapeInput()
        {
            ExecuteBackInput();
        }

        private void OnBackInput(InputAction.CallbackContext a_context)
        {
            ExecuteBackInput();
        }


        public void OnOptionBuy(HouseCosmeticProps a_cosmeticProps)
        {
            // HouseShopButton.TryBuyOption has already set this flag. Setting it again here keeps
            // the method correct when it is called on its own.
            a_cosmeticProps.saveData.unlocked = true;
            
            m_cosmeticsTracker.OnNewUnlock();
            
            OnDecorSelected(a_cosmeticProps);
        }


        public void OnDecorSelected(HouseCosmeticProps a_cosmeticProps)
        {
            var groupCosmetics = m_cosmeticsTracker.GetCosmeticGroup(a_cosmeticProps).groupedCosmetics;
            foreach (var cosmetic in groupCosmetics)
            {
                // Items are matched by cosmeticId, and every item in the group, including the
                // chosen one, is saved again.
                var selected = cosmetic.cosmeticId == a_cosmeticProps.cosmeticId;
                
                if (m_interiorCosmetics.TryGetValue(cosmetic.cosmeticId, out var obj))
                {
                    // Only items with a registered scene object change visibility; the save data
                    // is updated for all of them.
                    obj.SetVisible(selected);
                }
                
                cosmetic.saveData.selected = selected;
                m_cosmeticsTracker.OnInstanceUpdated(cosmetic);
            }
            // Refreshed here so the display reflects a purchase made just before the selection.
            UpdateCurrencyDisplay();
        }

        public void OnDecorDeselected(HouseCosmeticProps a_cosmeticProps)
        {
            if (m_interiorCosmetics.TryGetValue(a_cosmeticProps.cosmeticId, out var obj))
            {
                obj.SetVisible(false);
            }
            
            a_cosmeticProps.saveData.selected = false;
            m_cosmeticsTracker.OnInstanceUpdated(a_cosmeticProps);

            var group = m_cosmeticsTracker.GetCosmeticGroup(a_cosmeticProps);
            
            // The group's default item is then shown and selected in place of the removed one, so
            // the group keeps one selected item.
            if (m_interiorCosmetics.TryGetValue(group.groupDefault.cosmeticId, out var defaultObj))
            {
                defaultObj.SetVisible(true);
            }
            
            group.groupDefault.saveData.selected = true;
            m_cosmeticsTracker.OnInstanceUpdated(group.groupDefault);
            
            UpdateCurrencyDisplay();
        }

        public void UpdateCurrencyDisplay()
        {
            // Clamped to 999,999,999 so the text never exceeds nine digits. For example,
            // 1,234,567,890 is shown as 999999999.
            currencyDisplay.text = Mathf.Min(PersistentUpgrades.Instance.Currency, 999_999_999).ToString();
        }
        
        private void PopulateShopButtons()
        {
            for (var index = 0; index < m_cosmeticsTracker.InteriorCosmeticsGroups.Length; index++)
            {
                var group = m_cosmeticsTracker.InteriorCosmeticsGroups[index];
                for (var i = 0; i < group.groupedCosmetics.Length; i++)
                {
                    var cosmetic = group.groupedCosmetics[i];
                    // Null entries and default items are skipped, so default cosmetics never get a
                    // shop button.
                    if (!cosmetic || cosmetic.unlockedByDefault)
                    {
                        continue;
                    }
                    Instantiate(shopButtonPrefab, interiorButtonsRoot).GetComponent<HouseShopButton>().BindCosmetic(cosmetic);
                }
            }
            
            
            for (var index = 0; index < m_cosmeticsTracker.ExteriorCosmeticsGroups.Length; index++)
            {
                var group = m_cosmeticsTracker.ExteriorCosmeticsGroups[index];
                for (var i = 0; i < group.groupedCosmetics.Length; i++)
                {
                    var cosmetic = group.groupedCosmetics[i];
                    if (!cosmetic || cosmetic.unlockedByDefault)
                    {
                        continue;
                    }
                    Instantiate(shopButtonPrefab, exteriorButtonsRoot).GetComponent<HouseShopButton>().BindCosmetic(cosmetic);
                }
            }
        }
        
        
    }
}
