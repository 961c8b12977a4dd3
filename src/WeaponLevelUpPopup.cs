/*
 * Pauses the game and shows a weapon's name, level and two reward options; the option buttons
 * apply option1 or option2 to the stored weapon. ShowPopup must run first, because the select
 * methods use the weapon and reward pair it stores. Closing fades the CanvasGroup out without
 * regard to time scale, waits briefly, hides the root and resumes play.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Collections;

namespace Elvinor.FrogeSurvivors
{
    public class WeaponLevelUpPopup : Singleton<WeaponLevelUpPopup>
    {
        [Header("UI Elements")]
        [SerializeField]
        private GameObject rootObject;
        [SerializeField]
        private TMP_Text weaponNameDisplay;
        [SerializeField]
        private TMP_Text weaponLevelDisplay;
        [SerializeField]
        private Image weaponImageDisplay;

        [SerializeField]
        private TMP_Text option1Display;
        [SerializeField]
        private TMP_Text option2Display;

        [SerializeField]
        private Button option1Button;
        [SerializeField]
        private Button option2Button;

        [Header("Fade Out Params")]
        [SerializeField]
        private float canvasGroupFadeSpeed = 2f;

        /// <summary>
        /// Set by ShowPopup and read by SelectOptionOne and SelectOptionTwo.
        /// </summary>
        private PlayerWeapon m_weapon;
        private WeaponLevelRewardsPair m_rewardPair;
        private CanvasGroup m_canvasGroup;

        public void SelectOptionOne()
        {
            m_weapon.ApplyLevelUpReward(m_rewardPair.option1);
        }

        public void SelectOptionTwo()
        {
            m_weapon.ApplyLevelUpReward(m_rewardPair.option2);
        }

        public void ShowPopup(PlayerWeapon a_weapon, WeaponLevelRewardsPair a_rewardsPair)
        {
            // While the popup is showing, a new request is ignored, so the stored weapon and
            // rewards stay those of the visible popup.
            if (rootObject.activeSelf) { return; }

            GameStateManager.Instance.PauseGame();
            m_weapon = a_weapon;
            m_rewardPair = a_rewardsPair;

            weaponNameDisplay.text = Regex.Replace(a_weapon.WeaponType.ToString(), "([a-z])([A-Z])", "$1 $2");
            // A maxed weapon at level 5 shows "LV 5 (MAX)".
            weaponLevelDisplay.text = $"LV {a_weapon.CurrentLevel}" + (a_weapon.IsMaxLevel ? " (MAX)" : "");
            weaponImageDisplay.sprite = a_weapon.WeaponSprite;

            PopulateOption(a_rewardsPair.option1, option1Display);
            PopulateOption(a_rewardsPair.option2, option2Display);

            rootObject.SetActive(true);
        }

        private void ClosePopup()
        {
            rootObject.SetActive(false);
            // The fade is undone once hidden, so the next level-up shows the popup again.
            m_canvasGroup.alpha = 1f;
            GameStateManager.Instance.PlayGame();
        }

        private void PopulateOption(WeaponLevelReward a_option, TMP_Text a_statsDisplay)
        {
            // Every option line is formatted with the Add changer, one line per stat change, each
            // ending in a newline.
            var changer = CustomStatChangeManager.Instance.GetStatChanger(StatChangeType.Add);
            string statsDisplay = string.Empty;

            foreach (var statChange in a_option.statChanges)
            {
                statsDisplay += $"{changer.GetStatChangeLine(statChange.value, statChange.statType)}\n";
            }

            a_statsDisplay.text = statsDisplay;
        }

        public void FadeCanvasGroupAndClose()
        {
            // The CanvasGroup is fetched on first use; ClosePopup relies on it, so closing goes
            // through this method.
            if (!m_canvasGroup) { m_canvasGroup = GetComponent<CanvasGroup>(); }
            StartCoroutine(FadeCanvasGroupAndCloseRoutine());
        }

        public IEnumerator FadeCanvasGroupAndCloseRoutine()
        {
            float fadeParam = 0f;
            while (fadeParam < 1f)
            {
                // Unscaled time and the realtime wait below keep the fade independent of
                // Time.timeScale. At a speed of 2, the fade takes about half a second.
                fadeParam += canvasGroupFadeSpeed * Time.unscaledDeltaTime;
                m_canvasGroup.alpha = Mathf.Lerp(1f, 0f, fadeParam);
                yield return null;
            }

            // fadeParam can overshoot 1, so alpha is pinned to exactly 0 at the end.
            m_canvasGroup.alpha = 0f;

            yield return new WaitForSecondsRealtime(0.15f);

            ClosePopup();
        }

        public void SetButtonsInteractable(bool a_interactable)
        {
            option1Button.interactable = a_interactable;
            option2Button.interactable = a_interactable;
        }
    }
}
