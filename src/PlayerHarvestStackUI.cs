/*
 * Shows, every frame, the current stack count of the TempStatChangeOnHarvest found under the
 * CustomRewardHolder singleton.
 */
using TMPro;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerHarvestStackUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI text;

        private CustomRewardHolder m_rewardHolder;
        private TempStatChangeOnHarvest m_tempStatChangeOnHarvest;

        private void Start()
        {
            m_rewardHolder = Singleton<CustomRewardHolder>.Instance;
            // Looked up once in Start; Update assumes one exists below the holder.
            m_tempStatChangeOnHarvest = m_rewardHolder.GetComponentInChildren<TempStatChangeOnHarvest>();
        }

        private void Update()
        {
            text.text = m_tempStatChangeOnHarvest.GetCurrentStacks.ToString();
        }
    }
}
