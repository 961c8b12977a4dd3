/*
 * Unlocks plot segments one at a time in serialized list order, dropping each from the list once
 * unlocked, and counts unlocks from a starting value of one. With nothing left it only logs a
 * warning.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PlotUnlocker : Singleton<PlotUnlocker>
    {
        public int NumPlotsUnlocked { get; private set; } = 1;

        public bool AnyPlotsAvailable => lockedSegments.Count > 0;

        [SerializeField] private List<PlotSegment> lockedSegments = new List<PlotSegment>();


        public void UnlockNextPlot()
        {
            if (!AnyPlotsAvailable)
            {
                Debug.LogWarning("Tried to unlock plot when there are no more available");
                return;
            }

            NumPlotsUnlocked++;
            lockedSegments[0].UnlockSegment();
            lockedSegments.RemoveAt(0);
        }
    }
}
