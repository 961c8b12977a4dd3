/*
 * Keeps the list of weapons the player has equipped and adds new ones under the player's weapons
 * root. Awake collects weapons already below this object, then equips the start weapon without a
 * popup; AddWeapon refuses when every slot is used or while PlayerWumbo.IsWumbo is true.
 */
using MoreMountains.Feedbacks;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{

    public class WeaponManager : Singleton<WeaponManager>
    {
        public List<PlayerWeapon> ActiveWeapons => m_activeWeapons;
        /// <summary>
        /// Lowering MaxNumWeapons below the count makes this negative; AddWeapon treats zero or
        /// less as full.
        /// </summary>
        public int NumOpenWeaponSlots => MaxNumWeapons - m_activeWeapons.Count;
        public PlayerWeapon StartWeaponPrefab => startWeaponPrefab;
        public int NumWeapons => m_activeWeapons.Count;
        public int MaxNumWeapons { get; set; } = 5;

        [SerializeField]
        private PlayerWeapon startWeaponPrefab;

        protected override void Awake()
        {
            base.Awake();
            // Replaces the initialised list, so weapons already below this object count toward the
            // slot limit.
            m_activeWeapons = new List<PlayerWeapon>(GetComponentsInChildren<PlayerWeapon>());
            if (startWeaponPrefab)
            {
                AddWeapon(startWeaponPrefab.gameObject, false);
            }
            else
            {
                Debug.LogError("No start weapon was set on the " + GetType().Name + " for the selected character");
            }
        }

        public void AddWeapon(GameObject a_weaponPrefab, bool a_showPopup = true)
        {

            if (NumOpenWeaponSlots <= 0)
            {
                Debug.Log("Tried to pick up a weapon, but max number of weapons are already equiped.");
                return;
            }

            if (PlayerComponents.Instance.Wumbo.IsWumbo)
            {
                return;
            }

            Transform spawnRoot = PlayerComponents.Instance.WeaponsRoot.transform;
            // Spawns at this manager's position, not the player's; the prefab must carry a
            // PlayerWeapon component.
            PlayerWeapon newWeapon = Instantiate(a_weaponPrefab, transform.position, Quaternion.identity, spawnRoot).GetComponent<PlayerWeapon>();
            m_activeWeapons.Add(newWeapon);
            newWeapon.OnEquipt(a_showPopup);
        }

        public PlayerWeapon GetWeapon(WeaponType a_type)
        {
            // Returns the first equipped weapon of the type, or null if none matches.
            foreach (PlayerWeapon weapon in m_activeWeapons)
            {
                if (weapon.WeaponType == a_type)
                {
                    return weapon;
                }
            }
            return null;
        }

        public void DeactivateAllWeapons()
        {
            foreach (PlayerWeapon weapon in m_activeWeapons)
            {
                weapon.gameObject.SetActive(false);
            }
        }

        private List<PlayerWeapon> m_activeWeapons = new List<PlayerWeapon>();
    }
}
