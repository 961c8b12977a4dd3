/*
 * Base for level-up reward components: inspector reward text plus an empty hook that subclasses
 * override to stack repeat selections.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public abstract class CustomLevelReward : MonoBehaviour
    {
        [SerializeField] private string rewardText;
        public string RewardText => rewardText;

        public virtual void OnAdditionalSelection()
        {
        }
    }
}
