/*
 * Inspector-created asset that holds two editable seed lists, one for exp seeds and one for weapon
 * seeds, with no logic of its own.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    [CreateAssetMenu(
        fileName = "New BuyableSeedsProps",
        menuName = "Custom Props/BuyableSeedsProps",
        order    = 0)]
    public class BuyableSeedsProps : ScriptableObject
    {
        public List< Seed > expSeeds    =
            new List< Seed >();
        public List< Seed > weaponSeeds =
            new List< Seed >();
    }
}
