/*
 * Sends one "RunEnded" custom event to Unity Analytics that summarizes a finished run. It does
 * this only once Unity Services are initialized. The data comes from scene singletons: result,
 * map, day, character, level, resource counts, currencies, shop openings and plots. It then adds
 * one entry per weapon slot.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class EndGameAnalytics : MonoBehaviour
    {
        public enum GameEndResult
        {
            Won,
            Died,
            Quit,
        }

        public static void SendGameEndAnalytics(GameEndResult a_result)
        {
            // When services are not initialized, such as before UgsAnalytics finishes
            // InitializeAsync, nothing is sent.
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                return;
            }

            // Every listed singleton and a RunShop must exist in the scene. FindObjectOfType
            // returns null when there is no RunShop, and reading TimesOpened then throws.
            Dictionary<string, object> data = new()
            {
                {"RunResult", System.Enum.GetName(typeof(GameEndResult), a_result)},
                {"Map", Singleton<MapSelectionHolder>.Instance.MapWaves.MapName},
                {"Day", Singleton<TimeKeeper>.Instance.CurrentDay},
                {"Character", Singleton<CharacterSelectionHolder>.Instance.SelectedCharacterProps.GetCharacterName()},
                {"PlayerLevel", Singleton<PlayerComponents>.Instance.PlayerExp.CurrentLevel},
                {"NumOresMined", Singleton<MiningOreManager>.Instance.NumOresMined},
                {"NumFishCaught", Singleton<FishingManager>.Instance.NumFishCaught},
                {"NumCropsHarvested", Singleton<FarmingPlotManager>.Instance.NumCropsHarvested},
                {"EndRunCurrency", Singleton<PlayerComponents>.Instance.PlayerRunCurrency.Amount},
                {"EndMetaCurrency", Singleton<RunMetaCurrencyTracker>.Instance.RunTotal},
                {"NumShopOpened", FindObjectOfType<RunShop>().TimesOpened},
                {"NumPlots", Singleton<PlotUnlocker>.Instance.NumPlotsUnlocked},
            };
            
            WeaponManager weaponManager = Singleton<WeaponManager>.Instance;

            // Adds one key per slot, from Weapon0 up. For example, with a maximum of 6 slots and 2
            // active weapons, Weapon2 to Weapon5 read "Not Equipt".
            for (int i = 0; i < weaponManager.MaxNumWeapons; i++)
            {
                string weaponDataString = "Not Equipt";
                if (i < weaponManager.ActiveWeapons.Count)
                {
                    weaponDataString = GetWeaponDataString(weaponManager.ActiveWeapons[i]);
                }
                
                data.Add("Weapon" + i, weaponDataString);
            }

            AnalyticsService.Instance.CustomData("RunEnded", data);
        }

        private static string GetWeaponDataString(PlayerWeapon a_weapon)
        {
            // The Unity bool check also treats a destroyed weapon as missing.
            if (!a_weapon)
            {
                return "NULL";
            }
            // For example, a level 3 weapon with 1199.6 total damage and 45.2 DPS gives its type
            // name followed by " - Lv: 3 Damage: 1200 DPS: 45".
            return System.Enum.GetName(typeof(WeaponType), a_weapon.WeaponType) +
                   " - Lv: " + a_weapon.CurrentLevel +
                   " Damage: " + Mathf.RoundToInt(a_weapon.TotalDamage) +
                   " DPS: " + Mathf.RoundToInt(a_weapon.TotalDps);
        }
    }
}
