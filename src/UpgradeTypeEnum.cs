/*
 * Component that tags its object with a single StatType value.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class UpgradeTypeEnum : MonoBehaviour
    {
        public StatType upgradeType;
    }
}
