/*
 * Holds inspector references to a weapon's cooldown images and level text, with no behaviour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvinor.FrogeSurvivors
{
    public class WeaponCooldownUI: MonoBehaviour
    {

        public Image root;
        public Image cooldownFill;
        public Image weaponSprite;
        public TMP_Text weaponLevelDisplay;



    }
}
