/*
 * Keeps the first GameObject that has this component alive across scene loads and immediately
 * destroys any later object that has it.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class DontDestroyInstance : MonoBehaviour
    {
        private static GameObject s_instance;

        private void Awake()
        {
            if(s_instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            s_instance = gameObject;
            DontDestroyOnLoad(gameObject);
        }
    }
}
