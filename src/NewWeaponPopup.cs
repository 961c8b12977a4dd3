/*
 * Announces a newly acquired weapon by pausing the game and showing the weapon's sprite and its
 * enum name split into words. ClosePopup hides the popup and resumes play.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem;

namespace Elvinor.FrogeSurvivors
{
    public class NewWeaponPopup : Singleton<NewWeaponPopup>
    {
        [SerializeField]
        private GameObject rootObject;
        [SerializeField]
        private TMP_Text weaponNameDisplay;
        [SerializeField]
        private Image weaponImageDisplay;

        private bool m_hasBeenShown;

        protected override void Awake()
        {
            base.Awake();
            // Skipped once ShowPopup has run, so a popup opened before this object woke is not
            // hidden again.
            if (!m_hasBeenShown) { rootObject.SetActive(false); }
        }

        public void ShowPopup(PlayerWeapon a_newWeapon)
        {
            // While the popup is already showing, a second request is ignored, so PauseGame is not
            // called twice.
            if (rootObject.activeSelf) { return; }

            m_hasBeenShown = true;
            GameStateManager.Instance.PauseGame();
            // A space goes between each lowercase letter and the uppercase letter after it, so
            // "FireBall" becomes "Fire Ball".
            weaponNameDisplay.text = Regex.Replace(a_newWeapon.WeaponType.ToString(), "([a-z])([A-Z])", "$1 $2");
            weaponImageDisplay.sprite = a_newWeapon.WeaponSprite;
            rootObject.SetActive(true);
        }

        public void ClosePopup()
        {
            rootObject.SetActive(false);
            GameStateManager.Instance.PlayGame();
        }
    }
}
