/*
 * Drives enemy spawning for a run from the selected map's wave list, following TimeKeeper's day
 * and night events. Awake copies the waves, sorts them by day and applies the map's global
 * multipliers. Each new day moves that day's waves into a pending list, and each wave starts
 * either a set time into the day or at nightfall. Active waves queue enemies to keep their alive
 * count between scaled limits, and Update drains that queue a few enemies per frame. When night
 * ends or the game is won, enemies are removed without reward and the lists and queue are cleared.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class EnemySpawner : Singleton<EnemySpawner>
    {
        public DropType EnemyReward { get; set; } = DropType.RunCurrency;

        public UnityEngine.Events.UnityAction onEnemyKilled;

        /// <summary>
        /// Half-extents of the rectangle around the player whose edges GetRandomSpawnPosition
        /// places enemies on.
        /// </summary>
        [SerializeField] private Vector2 spawnDistance;
        [SerializeField] private Vector2 despawnDistance;
        [SerializeField]
        [Tooltip("Randomly elongate spawn distance between 0 and this value")]
        private float spawnDistanceVariance = 1.5f;
        [SerializeField] private GameBoundary gameBoundary;
        [SerializeField] private int maxSpawnsPerFrame = 3;

        [SerializeField] private MoreMountains.Feedbacks.MMF_Player onEnemyDie;

        /// <summary>
        /// Last spawn point returned, in world space, which GetRandomSpawnPosition reads to pick
        /// the next edge.
        /// </summary>
        private Vector3 m_lastSpawnPosition = Vector3.one;

        /// <summary>
        /// Waves not yet started, sorted by spawnDay. StartWave removes a wave once it starts, and
        /// OnNightEnded removes today's waves that never started.
        /// </summary>
        private List<SpawnWave> m_spawnWaves = new List<SpawnWave>();

        private List<SpawnWave> m_activeWaves = new List<SpawnWave>();

        /// <summary>
        /// Waves due on the current day that have not started yet.
        /// </summary>
        private List<SpawnWave> m_todaysInactiveWaves = new List<SpawnWave>();

        /// <summary>
        /// One entry per enemy still to be spawned, so a wave appears once for each of its pending
        /// enemies.
        /// </summary>
        private Queue<SpawnWave> m_randomSpawnsQueue = new Queue<SpawnWave>();

        /// <summary>
        /// The selected map's asset as given; only the instantiated copy's wave list is used for
        /// spawning.
        /// </summary>
        private EnemyWavesProps m_wavesProps;

        private TimeKeeper m_timeKeeper;

        private PlayerStats m_stats;

        /// <summary>
        /// Reset at the start of each Update so OnEnemyDie plays its feedback at most once per
        /// frame.
        /// </summary>
        private bool m_playedDieSoundThisFrame = false;

        private bool m_anyFirstWaveDeaths = false;

        public Vector2 DespawnDistance { get => despawnDistance; }
        public GameBoundary GameBoundary { get => gameBoundary; }
        public bool AnyFirstWaveDeaths { get => m_anyFirstWaveDeaths; }

        /// <summary>
        /// Prepare enemy waves
        /// </summary>
        protected override void Awake ()
        {
            base.Awake();

            // Instantiating a copy keeps later changes to the wave list off the shared map asset.
            m_wavesProps = MapSelectionHolder.Instance.MapWaves;

            EnemyWavesProps _instanceOfWavesProps = Instantiate(m_wavesProps);

            m_spawnWaves = new List<SpawnWave>(_instanceOfWavesProps.SpawnWaves);
            m_stats = PlayerStats.Instance;

            // OnNewDayStarted depends on this ascending order by spawnDay.
            m_spawnWaves.Sort((wave1, wave2) => wave1.spawnDay.CompareTo(wave2.spawnDay));

            foreach (SpawnWave wave in m_spawnWaves)
            {
                wave.ApplyGlobalMultipliers(m_wavesProps.GlobalSpawnAmountMultiplier, m_wavesProps.GlobalHealthMultiplier, m_wavesProps.GlobalDamageMultiplier, m_wavesProps.GlobalMoveSpeedMultiplier, m_wavesProps.GlobalEnemyYieldMultiplier);
            }
        }

        private void Start ()
        {
            m_timeKeeper = TimeKeeper.Instance;

            m_timeKeeper.onNewDayStart.AddListener(OnNewDayStarted);
            m_timeKeeper.onNightStarted.AddListener(OnNightStarted);
            m_timeKeeper.onNightEnded.AddListener(OnNightEnded);
            m_timeKeeper.onGameWon.AddListener(ClearEverything);

            // Registers the current day's waves right away, because no new-day event has fired yet
            // for it.
            OnNewDayStarted();
        }

        private void Update ()
        {
            m_playedDieSoundThisFrame = false;

            for (int _i = 0; _i < m_todaysInactiveWaves.Count; _i++)
            {
                SpawnWave _wave = m_todaysInactiveWaves[_i];

                // Night-start waves are skipped here because OnNightStarted starts them. StartWave
                // removes the wave from this list, so _i is stepped back to avoid skipping the
                // next one.
                if (!_wave.spawnAtNightStart && m_timeKeeper.DayTimeElapsed > _wave.spawnTimeAfterDayStart)
                {
                    StartWave(_wave);
                    _i--;
                }
            }

            for (int _i = 0; _i < m_activeWaves.Count; _i++)
            {
                SpawnWave _wave = m_activeWaves[_i];

                UpdateWave(_wave);

                // Waves tied to night start or night end are ended by the night handlers instead
                // of by elapsed time. EndWave shrinks the list, hence _i--.
                if (!_wave.stopAtNightStart && !_wave.stopAtNightEnd && m_timeKeeper.DayTimeElapsed > _wave.stopTimeAfterDayStart)
                {
                    EndWave(_wave);
                    _i--;
                }
            }

            // Caps spawning per frame: with 10 queued and a cap of 3, the queue empties over four
            // frames as 3, 3, 3 and 1.
            for (int _i = Mathf.Min(maxSpawnsPerFrame, m_randomSpawnsQueue.Count); _i > 0; _i--)
            {
                SpawnEnemyAtRandomPosition(m_randomSpawnsQueue.Dequeue());
            }
        }

        private void StartWave(SpawnWave a_wave)
        {
            // The first countdown uses the raw frequencySeconds; later refills in UpdateWave use
            // the stat-adjusted value.
            a_wave.frequencyCountdown = a_wave.frequencySeconds;

            // The initial burst is scaled by the EnemySpawns stat and floored, so a scaled result
            // of 7.8 queues 7 enemies.
            int _spawnAmount = Mathf.FloorToInt(m_stats.GetPercentageStatResult(a_wave.initialAmount, StatType.EnemySpawns));

            for (int _i = 0; _i < _spawnAmount; _i++)
            {
                PrepareRandomSpawn(a_wave);
            }

            m_activeWaves.Add(a_wave);
            m_todaysInactiveWaves.Remove(a_wave);
            m_spawnWaves.Remove(a_wave);
        }

        private void EndWave(SpawnWave a_wave)
        {
            m_activeWaves.Remove(a_wave);
        }

        /// <summary>
        /// Each frame, first queues a timed burst capped at the maximum, then tops the wave up to
        /// its minimum.
        /// </summary>
        private void UpdateWave(SpawnWave a_wave)
        {
            int _spawnedAmount = a_wave.numEnemiesAlive;
            int _minCheckAmount = Mathf.RoundToInt(m_stats.GetPercentageStatResult(a_wave.minAmount, StatType.EnemySpawns));
            int _maxCheckAmount = Mathf.RoundToInt(m_stats.GetPercentageStatResult(a_wave.maxAmount, StatType.EnemySpawns));

            a_wave.frequencyCountdown -= Time.deltaTime;

            // While the wave is at its maximum the countdown stays below zero, so a burst fires on
            // the first frame a slot frees up.
            if (a_wave.frequencyCountdown < 0f && _spawnedAmount < _maxCheckAmount)
            {
                a_wave.frequencyCountdown = m_stats.GetPercentageStatInverseResult(a_wave.frequencySeconds, StatType.EnemySpawns);

                int numberLimitBasedOnMax = _maxCheckAmount - _spawnedAmount;
                // Example: with a maximum of 10, 8 alive and frequencyAmount 5, only 2 are queued.
                int _spawnAmount = a_wave.frequencyAmount < numberLimitBasedOnMax ? a_wave.frequencyAmount : numberLimitBasedOnMax;

                for (int _i = 0; _i < _spawnAmount; _i++)
                {
                    PrepareRandomSpawn(a_wave);
                }
            }

            // Re-read after the burst so the minimum check counts the enemies just queued.
            _spawnedAmount = a_wave.numEnemiesAlive;

            if (_spawnedAmount < _minCheckAmount)
            {
                int _spawnAmount = _minCheckAmount - _spawnedAmount;

                for (int _i = 0; _i < _spawnAmount; _i++)
                {
                    PrepareRandomSpawn(a_wave);
                }
            }
        }

        private void DestroyAllEnemiesNoLootDrops()
        {
            Enemy.DestroyAllEnemiesWithoutReward();
        }

        /// <summary>
        /// Registered for the game-won event. Unlike OnNightEnded, it leaves m_spawnWaves
        /// untouched.
        /// </summary>
        public void ClearEverything()
        {
            DestroyAllEnemiesNoLootDrops();
            m_todaysInactiveWaves.Clear();
            m_activeWaves.Clear();
            m_randomSpawnsQueue.Clear();
        }

        /// <summary>
        /// Add a spawn to the list of spawns to be processed
        /// </summary>
        /// <param name="a_wave">the wave to which the spawn belongs to</param>
        private void PrepareRandomSpawn(SpawnWave a_wave)
        {
            m_randomSpawnsQueue.Enqueue(a_wave);
            // The count rises when the enemy is queued, not when it appears, so UpdateWave's min
            // and max checks already count pending spawns and do not queue them twice.
            a_wave.numEnemiesAlive++;
        }

        /// <summary>
        /// Spawns an enemy at a random position around the player, using the enemy wave's enemy data
        /// </summary>
        /// <param name="a_wave">the spawn wave which contains the enemy data to use when spawning</param>
        private void SpawnEnemyAtRandomPosition(SpawnWave a_wave)
        {
            SpawnEnemy(a_wave, GetRandomSpawnPosition());
        }

        /// <summary>
        /// Spawns an enemy in a given position, using the enemy wave's enemy data
        /// </summary>
        /// <param name="a_wave">the spawn wave which contains the enemy data to use when spawning</param>
        private void SpawnEnemy(SpawnWave a_wave, Vector3 a_position)
        {
            // The replacement prefab is used only when the arachnophobia setting is on and the
            // wave has one assigned.
            PoolableObject wantedPrefab = GlobalSettingsData.Instance.SettingsData.arachnophobia && a_wave.arachnidReplacementPrefab ? a_wave.arachnidReplacementPrefab : a_wave.enemyPrefab;
            Enemy _enemy = ObjectPool.Instance.GetObject(wantedPrefab, a_position, true).GetComponent<Enemy>();

            _enemy.OnSpawn(a_wave);
        }

        /// <summary>
        /// Find random point around player that is out of player's sight
        /// </summary>
        public Vector3 GetRandomSpawnPosition()
        {
            // Starts at one so the coordinate not yet chosen counts as positive in the HasSameSign
            // check below.
            Vector3 _spawnPoint = Vector3.one;

            float _mirroredCoordinate = Random.value > 0.5f ? 1f : -1f;

            if (Random.value > 0.5f)
            {
                // Picks a random point along a horizontal edge. The other coordinate goes to the
                // negative edge if the point's signs match the last spawn's; otherwise a random
                // side is used.
                _spawnPoint.x = Random.Range(spawnDistance.x, -spawnDistance.x);

                // Example: with spawnDistance (10, 6), x = 3.2 and a last spawn at (5, 2), both
                // signs match, so y becomes -6 and the offset is (3.2, -6).
                _spawnPoint.y = HasSameSign(_spawnPoint, m_lastSpawnPosition) ?
                        -spawnDistance.y
                        : spawnDistance.y * _mirroredCoordinate;
            }
            else
            {
                // Same as above, but along a vertical edge with x picked as the edge.
                _spawnPoint.y = Random.Range(spawnDistance.y, -spawnDistance.y);

                _spawnPoint.x = HasSameSign(_spawnPoint, m_lastSpawnPosition) ?
                        -spawnDistance.x
                        : spawnDistance.x * _mirroredCoordinate;
            }

            Vector3 _playerPosition = PlayerComponents.Instance.PlayerPosition3D;
            _spawnPoint += _playerPosition;

            // Pushes the point farther out from the player by a random distance up to
            // spawnDistanceVariance.
            _spawnPoint += (_spawnPoint - _playerPosition).normalized * Random.Range(0f, spawnDistanceVariance);

            m_lastSpawnPosition = _spawnPoint;

            return _spawnPoint;
        }

        private void OnNewDayStarted ()
        {
            // Relies on m_spawnWaves being sorted by spawnDay and on started or past waves being
            // removed from it, so today's waves are always at the front; the loop stops at the first wave
            // of a later day.
            for (int _i = 0; _i < m_spawnWaves.Count; _i++)
            {
                if (m_spawnWaves[_i].spawnDay != m_timeKeeper.CurrentDay)
                {
                    break;
                }

                m_todaysInactiveWaves.Add(m_spawnWaves[_i]);
            }

            for (int _i = 0; _i < m_todaysInactiveWaves.Count; _i++)
            {
                // Waves with no delay start at once instead of waiting for Update, which needs
                // DayTimeElapsed to exceed the delay. StartWave removes the wave from the list,
                // hence _i--.
                if (!m_todaysInactiveWaves[_i].spawnAtNightStart && m_todaysInactiveWaves[_i].spawnTimeAfterDayStart < 0.001f)
                {
                    StartWave(m_todaysInactiveWaves[_i]);
                    _i--;
                }
            }
        }

        private void OnNightStarted ()
        {
            // Each loop steps _i back after a removal, because EndWave and StartWave shrink the
            // list being walked.
            for (int _i = 0; _i < m_activeWaves.Count; _i++)
            {
                if (m_activeWaves[_i].stopAtNightStart)
                {
                    EndWave(m_activeWaves[_i]);
                    _i--;
                }
            }

            for (int _i = 0; _i < m_todaysInactiveWaves.Count; _i++)
            {
                if (m_todaysInactiveWaves[_i].spawnAtNightStart)
                {
                    StartWave(m_todaysInactiveWaves[_i]);
                    _i--;
                }
            }
        }

        /// <summary>
        /// Clear out all enemy waves, there are no enemies during daytime
        /// </summary>
        private void OnNightEnded ()
        {
            // Enemies are removed without reward, and queued spawns are dropped so none appear
            // after night ends. Today's waves that never started leave m_spawnWaves as well.
            DestroyAllEnemiesNoLootDrops();
            foreach (SpawnWave _wave in m_todaysInactiveWaves)
            {
                m_spawnWaves.Remove(_wave);
            }
            m_todaysInactiveWaves.Clear();
            // Clearing the active list also ends waves set to stop at night end.
            m_activeWaves.Clear();
            m_randomSpawnsQueue.Clear();
        }

        /// <summary>
        /// Update the wave's enemy count
        /// </summary>
        /// <param name="a_enemyWave">the wave of where the enemy belongs to</param>
        public void OnEnemyDie(SpawnWave a_enemyWave)
        {
            onEnemyKilled?.Invoke();

            // Records a death from any wave scheduled on day 1, exposed through
            // AnyFirstWaveDeaths.
            if (a_enemyWave.spawnDay == 1)
            {
                m_anyFirstWaveDeaths = true;
            }

            // Every death counts; only the first death in a frame plays the death feedback.
            if (m_playedDieSoundThisFrame)
            {
                return;
            }

            m_playedDieSoundThisFrame = true;

            onEnemyDie.PlayFeedbacks();
        }

        /// <summary>
        /// Compares only x and y. Mathf.Sign returns 1 for zero, so a zero coordinate counts as
        /// positive.
        /// </summary>
        private bool HasSameSign(Vector2 a_first, Vector2 a_second)
        {
            return Mathf.Approximately(Mathf.Sign(a_first.x), Mathf.Sign(a_second.x)) && 
                Mathf.Approximately(Mathf.Sign(a_first.y), Mathf.Sign(a_second.y));
        }
    }
}
