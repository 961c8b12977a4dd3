/*
 * On Start, finds the HouseShopMenu, even if it is inactive, and runs its one-time Init.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class HouseShopInitializer : MonoBehaviour
    {
        private void Start()
        {
            FindObjectOfType<HouseShopMenu>(true).Init();
        }
    }
}
