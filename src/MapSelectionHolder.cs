/*
 * Singleton holding the selected map's wave settings, which MetaCurrencyEmitter reads for its
 * currency multiplier.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class MapSelectionHolder : Singleton<MapSelectionHolder>
    {
        [SerializeField] [Expandable] private EnemyWavesProps mapWaves;

        public EnemyWavesProps MapWaves { get => mapWaves; set => mapWaves = value; }
    }
}
