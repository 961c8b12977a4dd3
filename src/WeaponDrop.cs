/*
 * A pickup carrying a weapon prefab, whose sprite it shows. On collection, an active weapon of the
 * same WeaponType gets a level credit. Failing that, a prefab already marked owned gets the credit
 * itself; otherwise the prefab is handed to WeaponManager as a new weapon.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class WeaponDrop : RangedLootDrop
    {
        [Header("Weapon Data")]
        [SerializeField] private SpriteRenderer m_weaponRenderer;

        private PlayerWeapon m_weaponPrefab;

        public PlayerWeapon WeaponPrefab
        {
            get => m_weaponPrefab;
            set
            {
                // The sprite is set here, so a drop must be given its prefab before it is shown or
                // collected.
                m_weaponPrefab = value;
                m_weaponRenderer.sprite = m_weaponPrefab.WeaponSprite;
            }
        }

        protected override void ProvidePlayerReward()
        {
            PlayerWeapon weapon = m_weaponPrefab;
            bool isOwned = m_weaponPrefab.IsOwned;

            foreach(PlayerWeapon w in Singleton<WeaponManager>.Instance.ActiveWeapons)
            {
                if (w.WeaponType == m_weaponPrefab.WeaponType)
                {
                    isOwned = true;
                    weapon = w;
                    break;
                }
            }

            if(isOwned)
            {
                weapon.AddLevelCredit();
            }
            else
            {
                Singleton<WeaponManager>.Instance.AddWeapon(weapon.gameObject, true);
            }
        }
    }
}
