/*
 * Holds an inspector-assigned feedback player and defines no behavior of its own.
 */
using UnityEngine;

using MoreMountains.Feedbacks;


namespace Elvinor.FrogeSurvivors
{
    public class ShopAvailableUI : MonoBehaviour
    {
        [SerializeField] MMF_Player shopAvailableFeedbacks = null;
    }
}
