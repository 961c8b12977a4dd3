/*
 * Bundles a material, a shadow flag and a UnityEvent callback; the constructor stores the three
 * given values in its public fields.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
   
    public class SwimTriggerData
    {
        public Material newMat;
        public bool enableShadow;
        public UnityEvent callback;

        public SwimTriggerData(Material a_newMat, bool a_enableShadow, UnityEvent a_callback)
        {
            newMat = a_newMat;
            enableShadow = a_enableShadow;
            callback = a_callback;
        }
    }
}
