/*
 * Holds the player's seed counts as one entry per seed type and reports each add and remove to the
 * selector UI. Planting goes through ExtractPrioritizedSeed, which picks a seed using the UI's
 * ordering and a global setting, then removes one of it. Starting seeds are added in Start, after
 * the global settings reference is fetched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [System.Serializable]
    public class InventoryEntry
    {
        public Seed seed;
        public int amount;

        public InventoryEntry(Seed a_seed, int a_amount = 1)
        {
            seed = a_seed;
            amount = a_amount;
        }
    }


    public class SeedInventory : Singleton<SeedInventory>
    {
        [SerializeField] private List<InventoryEntry> startSeeds = new List<InventoryEntry>(0);
        [SerializeField] private SeedInventoryUI inventoryUI;
        
        private List<InventoryEntry> m_inventory = new List<InventoryEntry>(20);
        private GlobalSettingsData m_globalSettings;


        public bool HasAnySeeds => m_inventory.Count > 0;


        private void Start()
        {
            m_globalSettings = Singleton<GlobalSettingsData>.Instance;

            foreach (InventoryEntry entry in startSeeds)
                AddSeed(entry.seed, entry.amount);
        }

        public void AddSeed(Seed a_seed, int a_amount = 1)
        {
            int seedIndex = GetSeedIndex(a_seed);
            InventoryEntry entry;
            bool newEntry = false;
            if (seedIndex == -1)
            {
                // Seed is not in inventory yet
                entry = new InventoryEntry(a_seed, a_amount);
                m_inventory.Add(entry);
                newEntry = true;
            }
            else
            {
                // Seed is already in inventory, add to its quantity instead of creating new entry
                m_inventory[seedIndex].amount += a_amount;
                entry = m_inventory[seedIndex];
            }

            inventoryUI.OnSeedAdded(ref entry, newEntry);
        }

        public bool RemoveSeed(Seed a_seed)
        {
            int seedIndex = GetSeedIndex(a_seed);
            if (seedIndex == -1) return false;

            bool removeEntry = false;
            InventoryEntry entry = m_inventory[seedIndex];
            entry.amount--;
            // Each call removes one unit. The entry is dropped when its count reaches zero, and
            // the UI is told whether to remove the slot or just refresh counts.
            if (entry.amount <= 0)
            {
                m_inventory.RemoveAt(seedIndex);
                removeEntry = true;
            }

            inventoryUI.OnSeedRemoved(ref entry, removeEntry);
            
            return true;
        }

        public Seed ExtractPrioritizedSeed()
        {
            // Returns null when the inventory is empty, before the UI's selected entry is read.
            if (m_inventory.Count <= 0) return null;

            Seed seedToPlant = null;
            // With the weapons-first setting on, the first weapon seed in UI order wins.
            // Otherwise, or if no weapon seed exists, the selected UI entry is used.
            if (m_globalSettings.SettingsData.plantWeaponsFirst)
            {
                InventoryEntry firstWeaponEntry = inventoryUI.FirstWeaponEntry();
                if (firstWeaponEntry != null) seedToPlant = firstWeaponEntry.seed;
            }
            if (!seedToPlant) seedToPlant = inventoryUI.SelectedEntry.seed;

            RemoveSeed(seedToPlant);
            return seedToPlant;
        }


        /// <summary>
        /// Entries are matched by the seed asset's name, not by reference or seedName; returns -1
        /// when absent.
        /// </summary>
        private int GetSeedIndex(Seed a_seed)
        {
            string seedName = a_seed.name;
            for (int i = 0; i < m_inventory.Count; ++i)
            {
                if (seedName == m_inventory[i].seed.name) return i;
            }

            return -1;
        }
    }
}
