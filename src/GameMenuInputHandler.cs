/*
 * Routes the Escape and Back actions to whichever menu should handle them. In the house menu
 * scene, Escape goes to the first sub-menu reporting itself open, checked in a fixed order and
 * looked up in the scene on each press; in other scenes it goes to the run shop's player info
 * display, then to the run shop. When nothing claims Escape it falls through to the pause menu,
 * and Back checks only the run shop before the pause menu.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Elvinor.FrogeSurvivors
{
    public class GameMenuInputHandler : MonoBehaviour
    {
        #region Members

        private PauseMenu          m_pauseMenu;
        private RunShop            m_runShop;
        private LevelUpMenu        m_levelMenu;
        private PlayerControls     m_controls;
        private InputAction        m_escape;
        
        private InputAction        m_back;

        #endregion

        #region Methods

        /// <summary>Caches references.</summary>
        private void Awake()
        {
            // Passing true finds these menus even if their objects start inactive; any of them can
            // still be null in a scene without it, which the checks below allow for.
            m_pauseMenu  = FindObjectOfType<PauseMenu>(true);
            m_runShop    = FindObjectOfType<RunShop>(true);
            m_levelMenu  = FindObjectOfType<LevelUpMenu>(true);
            // This handler owns its own PlayerControls instance; CharacterSelectRoot and
            // CompendiumMenu each create and enable their own Back action too, so one Back press
            // reaches them through their own handlers as well as through this one.
            m_controls   = new PlayerControls();
        }

        /// <summary>Binds input events.</summary>
        private void OnEnable()
        {
            m_escape     = m_controls.Player.Escape;
            m_escape.Enable();
            m_escape.performed += OnEscapeInput;

            m_back       = m_controls.Player.Back;
            m_back.Enable();
            m_back.performed   += OnBackInput;
        }

        /// <summary>Disables input actions.</summary>
        private void OnDisable()
        {
            // Handlers are removed on disable so that a later OnEnable does not subscribe them a
            // second time.
            m_escape.performed -= OnEscapeInput;
            m_escape.Disable();
            m_back.performed   -= OnBackInput;
            m_back.Disable();
        }

        /// <summary>Calls the correct escape function.</summary>
        private void OnEscapeInput(InputAction.CallbackContext a_context)
        {
            // In the house menu, let any opened sub-menu handle the escape input first.
            if (SceneManager.GetActiveScene().name == Constants.HOUSE_MENU_SCENE_NAME)
            {
                // Looked up per press without includeInactive, so a sub-menu whose object is
                // inactive is not found and is skipped.
                CharacterSelectRoot characterRoot = FindObjectOfType<CharacterSelectRoot>();

                // The order of these checks decides which menu gets the press when more than one
                // reports open: character select first, pet cosmetics last.
                if (characterRoot && characterRoot.IsOpened)
                {
                    characterRoot.ExecuteEscapeInput();
                    return;
                }

                UpgradeTree upgradeTree = FindObjectOfType<UpgradeTree>();

                if (upgradeTree && upgradeTree.IsOpened)
                {
                    upgradeTree.ExecuteEscapeInput();
                    return;
                }

                HouseShopMenu shopMenu = FindObjectOfType<HouseShopMenu>();

                if (shopMenu && shopMenu.IsOpened)
                {
                    shopMenu.ExecuteEscapeInput();
                    return;
                }

                AchievementsMenu achievementsMenu = FindObjectOfType<AchievementsMenu>();

                if (achievementsMenu && achievementsMenu.IsOpened)
                {
                    achievementsMenu.ExecuteEscapeInput();
                    return;
                }
                
                CompendiumMenu compendiumMenu = FindObjectOfType<CompendiumMenu>();

                if (compendiumMenu && compendiumMenu.IsOpened)
                {
                    compendiumMenu.ExecuteEscapeInput();
                    return;
                }
                
                MapSelectMenu mapMenu = FindObjectOfType<MapSelectMenu>();

                if (mapMenu && mapMenu.IsOpened)
                {
                    mapMenu.ExecuteEscapeInput();
                    return;
                }

                PetCosmeticsMenu petMenu = FindObjectOfType<PetCosmeticsMenu>();

                if (petMenu && petMenu.IsOpened)
                {
                    petMenu.ExecuteEscapeInput();
                    return;
                }
            }
            else
            {
                // The player info display closes first and the shop stays open until the next
                // press.
                if (m_runShop && m_runShop.IsOpen)
                {
                    if (m_runShop.PlayerInfoDisplay.IsOpen)
                    {
                        m_runShop.PlayerInfoDisplay.CloseDisplay();
                        return;
                    }

                    m_runShop.HandleEscapeInput();
                    return;
                }
            }

            // Reached when no sub-menu claimed the press, in either scene.
            if (m_pauseMenu)
            {
                m_pauseMenu.HandleEscapeInput();
            }
        }

        /// <summary>Calls the correct back function.</summary>
        private void OnBackInput(InputAction.CallbackContext a_context)
        {
            // Uses the same shop-first order as Escape but has no house menu branch, so house
            // sub-menus only react to Back through their own bindings.
            if (m_runShop && m_runShop.IsOpen)
            {
                if (m_runShop.PlayerInfoDisplay.IsOpen)
                {
                    m_runShop.PlayerInfoDisplay.CloseDisplay();
                    return;
                }

                m_runShop.HandleBackInput();
                return;
            }

            if (m_pauseMenu)
            {
                m_pauseMenu.HandleBackInput();
            }
        }
        
        #endregion
    }
}
