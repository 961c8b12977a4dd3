/*
 * Spawns one pooled weapon drop for a given weapon prefab; by default it starts flying to the
 * player at once, unlike the other emitters.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class WeaponDropEmitter : LootEmitter<WeaponDropEmitter>
    {
        [SerializeField] private WeaponDrop weaponDropPrefab;

        public void EmitLoot(PlayerWeapon a_weaponPrefab, Vector2 a_emitPosition, float a_amount = 1, bool a_collectImmediately = true)
        {
            WeaponDrop drop = Singleton<ObjectPool>.Instance.GetObject(weaponDropPrefab.GetComponent<PoolableObject>(),
                    a_emitPosition, Quaternion.identity, true).GetComponent<WeaponDrop>();
            // Set before collection starts so both the sprite and the reward use this prefab.
            drop.WeaponPrefab = a_weaponPrefab;

            if (a_collectImmediately)
            {
                drop.StartBeingCollected();
            }
        }

    }
}
