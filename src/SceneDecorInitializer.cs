/*
 * On Awake, runs Init on every DecorCosmeticObject in the scene, including inactive ones.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class SceneDecorInitializer : MonoBehaviour
    {
        private void Awake()
        {
            foreach (var obj in FindObjectsOfType<DecorCosmeticObject>(true))
            {
                obj.Init();
            }
        }
    }
}
