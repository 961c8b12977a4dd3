/*
 * Map identifiers in seasonal groups of four starting at 0, 20, 40 and 60; unassigned members
 * count up, so WinterII is 21 and WinterIV is 23.
 */
using NaughtyAttributes;

using UnityEngine;
using UnityEngine.Events;

namespace Elvinor.FrogeSurvivors
{
    public enum MapType
    {
        SummerI,
        SummerII,
        SummerIII,
        SummerIV,
        
        WinterI = 20,
        WinterII,
        WinterIII,
        WinterIV,

        AutumnI = 40,
        AutumnII,
        AutumnIII,
        AutumnIV,

        SpringI = 60,
        SpringII,
        SpringIII,
        SpringIV,
    }
}
