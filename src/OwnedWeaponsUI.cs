/*
 * Hands out weapon cooldown UI slots in the order listed in allSlots. All slots start hidden. Each
 * FillSlot call takes the first unused slot, sets its weapon sprite and shows it if the UI is
 * visible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class OwnedWeaponsUI : Singleton<OwnedWeaponsUI>
    {
        [SerializeField]
        private bool isVisible = true;
        [SerializeField]
        private WeaponCooldownUI[] allSlots = new WeaponCooldownUI[0];
        private List<WeaponCooldownUI> m_availableSlots;
        
        protected override void Awake()
        {
            base.Awake();

            m_availableSlots = new List<WeaponCooldownUI>(allSlots);
            for (int i = 0; i < m_availableSlots.Count; i++)
            {
                m_availableSlots[i].root.gameObject.SetActive(false);
            }
        }

        public WeaponCooldownUI FillSlot(Sprite a_weaponSprite)
        {
            if (m_availableSlots.Count <= 0)
            {
                // Returns null once every slot is taken, so later weapons get no slot.
                return null;
            }

            WeaponCooldownUI slot = m_availableSlots[0];
            m_availableSlots.RemoveAt(0);
            slot.weaponSprite.sprite = a_weaponSprite;
            // When isVisible is false, the slot is still given out but stays hidden.
            slot.root.gameObject.SetActive(isVisible);
            return slot;
        }
    }
}
