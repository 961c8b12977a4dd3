/*
 * Calls Initialization on the assigned feedback player during Awake, and does nothing when none is
 * assigned.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class FeelInitializer : MonoBehaviour
    {
        public MMF_Player Player;

        private void Awake()
        {
            if (Player)
            {
                Player.Initialization();
            }
        }
    }
}
