/*
 * Declares a MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class CompendiumUnlocker : MonoBehaviour
    {
    }
}
