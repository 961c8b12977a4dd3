/*
 * Base for singleton loot emitters; its helper returns a random value above zero and up to one.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public abstract class LootEmitter<TEmitter> : Singleton<TEmitter> where TEmitter : MonoBehaviour
    {
        protected static float GetRandomProbability()
        {
            return Random.Range(float.Epsilon, 1.0f);
        }
    }

}
