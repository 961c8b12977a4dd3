/*
 * Pet roles, numbered from 0, so an unset PetType is Combat.
 */
using UnityEngine;


namespace Elvinor.FrogeSurvivors
{
    public enum PetType
    {
        Combat,
        Collector,
        Planter,
        Waterer,
        FastGrowApplier,
        FertilizerApplier,
    }
}
