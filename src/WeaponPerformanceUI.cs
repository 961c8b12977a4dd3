/*
 * When enabled, fills each slot in order from WeaponManager's active weapons and hides slots past
 * the weapon count; weapons past the slot count are not shown.
 */
using UnityEngine;
using TMPro;

namespace Elvinor.FrogeSurvivors
{
    public class WeaponPerformanceUI : MonoBehaviour
    {
        [SerializeField]
        private WeaponPerformanceSlotUI[] slots = new WeaponPerformanceSlotUI[0];

        private void OnEnable()
        {
            FillSlotData();
        }

        private void FillSlotData()
        {
            var weaponManager = WeaponManager.Instance;
            var activeWeaponCount = weaponManager.ActiveWeapons.Count;
            for (int i = 0; i < slots.Length; i++)
            {
                var slot = slots[i];

                if (i >= activeWeaponCount)
                {
                    slot.gameObject.SetActive(false);
                    continue;
                }

                var weapon = weaponManager.ActiveWeapons[i];

                // The level label is hidden for a level-0 weapon.
                slot.weaponLevel.gameObject.SetActive(weapon.CurrentLevel > 0);

                slot.weaponImage.sprite = weapon.WeaponSprite;
                slot.weaponLevel.text = weapon.CurrentLevel.ToString();
                // Damage is rounded to the nearest integer and DPS is rounded up, so a DPS of 12.1
                // shows as 13.
                slot.UpdateTooltip(Mathf.RoundToInt(weapon.TotalDamage), Mathf.CeilToInt(weapon.TotalDps), weapon);
                slot.gameObject.SetActive(true);
            }
        }
    }
}
