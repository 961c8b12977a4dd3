/*
 * Defines spawn-wave settings, a loot boundary rectangle and a pooled enemy that chases the
 * player, hits it at contact range and drops loot or a boss reward on death. OnSpawn hands each
 * enemy its SpawnWave and rescales cached prefab stats by the player's percentage stats and the
 * wave multipliers. The enemy decrements that wave's numEnemiesAlive when it leaves. Enabled
 * enemies sit in two static lists, regular and boss, which the lookup helpers query. Health events
 * drive hit feedback and death, and the pool's reuse event resets the per-spawn state.
 */
using MoreMountains.Feedbacks;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
	/// <summary>
	/// Inspector rules for one enemy type: when it first appears, how many to keep alive, when it
	/// stops, and stat multipliers. The two hidden fields hold runtime state rather than settings.
	/// </summary>
	[System.Serializable]
	public class SpawnWave
	{
		public PoolableObject enemyPrefab;
		public PoolableObject arachnidReplacementPrefab;
		public bool bossSpawn = false;
		[Header("Initial Spawn")]
		public int spawnDay;
		public bool spawnAtNightStart;
		[ShowIf(nameof(DoesNotSpawnAtNightStart))]
		[AllowNesting]
		public float spawnTimeAfterDayStart;
		public int initialAmount;
		[Header("Ongoing Spawns")]
		public int minAmount;
		public int maxAmount;
		public float frequencySeconds;
		public int frequencyAmount;
		/// <summary>
		/// The end options hide each other in the inspector: each stop flag shows only while the
		/// other is off, and the time field shows only when both are off.
		/// </summary>
		[Header("Wave End")]
		[SerializeField]
		[ShowIf(nameof(DoesNotStopAtNightStart))]
		[AllowNesting]
		public bool stopAtNightEnd;
		[SerializeField]
		[ShowIf(nameof(DoesNotStopAtNightEnd))]
		[AllowNesting]
		public bool stopAtNightStart;
		[SerializeField]
		[ShowIf(EConditionOperator.And, nameof(DoesNotStopAtNightStart), nameof(DoesNotStopAtNightEnd))]
		[AllowNesting]
		public float stopTimeAfterDayStart;
		[Header("Enemy Stat Multipliers")]
		public float healthMultiplier;
		public float damageMultiplier;
		public float moveSpeedMultiplier;
		public float currencyMultiplier;

		[HideInInspector]
		public float frequencyCountdown;
		/// <summary>
		/// Decremented each time one of this wave's enemies leaves through
		/// DieInstantlyWithoutReward.
		/// </summary>
		[HideInInspector]
		public int numEnemiesAlive;

		private bool DoesNotSpawnAtNightStart => !spawnAtNightStart;
		private bool DoesNotStopAtNightEnd => !stopAtNightEnd;
		private bool DoesNotStopAtNightStart => !stopAtNightStart;

		/// <summary>
		/// Rounds the counts to the nearest int after scaling, and multiplies the stat multipliers
		/// in place, so a second call compounds. Boss waves keep their counts. Example: minAmount 6
		/// with a_amount 1.3 gives Round(7.8) = 8.
		/// </summary>
		public void ApplyGlobalMultipliers(float a_amount, float a_health, float a_damage, float a_speed, float a_currency)
		{
			if (!bossSpawn) {
				initialAmount = (int)Mathf.Round(initialAmount * a_amount);
				minAmount = (int)Mathf.Round(minAmount * a_amount);
				maxAmount = (int)Mathf.Round(maxAmount * a_amount);
				frequencyAmount = (int)Mathf.Round(frequencyAmount * a_amount);
			}
			
			healthMultiplier *= a_health;
			damageMultiplier *= a_damage;
			moveSpeedMultiplier *= a_speed;
			currencyMultiplier *= a_currency;
		}
}

	/// <summary>
	/// Axis-aligned rectangle in world units; Enemy checks against it to decide where loot appears.
	/// </summary>
	[System.Serializable]	
	public class GameBoundary
	{
		public float minX;
		public float maxX;
		public float minY;
		public float maxY;
	}

	public class Enemy : MonoBehaviour
	{
		public SpawnWave Wave { get; set; }
		public Vector2 Position2D => transform.position;
		public bool IsAlive => m_health.IsAlive;

		[SerializeField]
		private float moveSpeed = 4f;
		[SerializeField]
		private float damage = 5f;
		[SerializeField]
		private float attackCooldown = 0.3f;
		[SerializeField]
		private float knockbackMultiplier = 1f;
		[SerializeField]
		private bool isBoss;

		[SerializeField]
		[ShowIf(nameof(IsRegularEnemy))]
		private float currencyDropAmount = 50f;

		[SerializeField]
		private PoolableObject deathEffectPrefab;
		[SerializeField]
		private MMF_Player onHitFeedbacks;
		[SerializeField]
		private SpriteRenderer spriteRenderer;
		[SerializeField]
		[ShowIf(nameof(IsBoss))]
		private PoolableObject rewardPrefab;

		private Rigidbody2D m_rigidBody;
		private HitFlash m_hitFlash;
		private Health m_health;
		private PoolableObject m_poolable;

		private float m_baseMaxHealth;
		private float m_baseDamage;
		private float m_baseSpeed;
		private float m_attackRange;
		/// <summary>
		/// Negative infinity lets the first teleport check and the first attack pass at once,
		/// before any spawn or hit has been recorded.
		/// </summary>
		private float m_lastSpawnTime = float.NegativeInfinity;
		private float m_lastTimeAttackHit = float.NegativeInfinity;
		/// <summary>
		/// Grace period after a spawn or teleport during which distance never triggers another
		/// teleport.
		/// </summary>
		private const float MIN_TIME_BEFORE_TELEPORT_RESPAWN = 3f;
		private bool m_didInit;

		private Vector2 m_despawnRange;
		private GameBoundary m_lootBoundary;
		private CircleCollider2D m_collider;

		/// <summary>
		/// Membership follows enabled state through OnEnable and OnDisable; the capacities only
		/// preallocate.
		/// </summary>
		private static List<Enemy> s_aliveEnemies = new List<Enemy>(500);
		private static List<Enemy> s_aliveBosses = new List<Enemy>(5);

		private float m_timeAlive;

		public bool IsBoss => isBoss;
		bool IsRegularEnemy => !isBoss;
		/// <summary>
		/// The m_didInit guard exists because OnSpawn also calls this. Running it from both places
		/// still caches components, subscribes to health and pool events, and records base stats
		/// only once, so handlers never double up.
		/// </summary>
		private void Awake()
		{
			if(m_didInit)
			{
				return;
			}

			m_didInit = true;

			m_rigidBody = GetComponent<Rigidbody2D>();
			m_hitFlash = GetComponent<HitFlash>();
			m_health = GetComponent<Health>();
			m_poolable = GetComponent<PoolableObject>();
			m_collider = GetComponent<CircleCollider2D>();

			m_despawnRange = EnemySpawner.Instance.DespawnDistance;
			m_lootBoundary = EnemySpawner.Instance.GameBoundary;

			m_health.onDamaged += OnDamaged;
			m_health.onDie += Die;
			m_poolable.onReuse += ResetEnemy;

			// Captured once, so every OnSpawn scales from prefab values instead of compounding on
			// the previous spawn's stats.
			m_baseMaxHealth = m_health.MaxHealth;
			m_baseDamage = damage;
			m_baseSpeed = moveSpeed;

			// if we go any closer, it feels unfair
			float scale = Mathf.Max(transform.localScale.x, transform.localScale.y);
			// Reach is the collider radius times the larger scale axis plus 0.02; for example,
			// radius 0.5 at scale 2 gives 1.02.
			m_attackRange = m_collider.radius * scale + .02f;
		}

		/// <summary>
		/// Skips everything while paused or dead. Otherwise it overwrites velocity every frame to
		/// head straight for the player.
		/// </summary>
		void Update()
        {
			if (GameStateManager.Instance.IsPaused || !m_health.IsAlive)
			{
                return;
			}

			m_timeAlive += Time.deltaTime;

            Vector2 enemy = m_collider.bounds.center;
			Vector2 player = PlayerComponents.Instance.PlayerPosition2D;

            Vector2 enemyToPos = player - enemy;

            m_rigidBody.velocity = enemyToPos.normalized * moveSpeed;

            // Flips only on horizontal movement, so a purely vertical path keeps the last facing.
            if (!Mathf.Approximately(m_rigidBody.velocity.x, 0))
            {
                spriteRenderer.flipX = m_rigidBody.velocity.x < 0;
			}

			// attack
			float attackDistance = m_attackRange + PlayerComponents.Instance.PlayerRadius;
			if (enemyToPos.sqrMagnitude < attackDistance * attackDistance)
			{
				TryAttack();
			}

			// if too far away, respawn
			if(Time.time - m_lastSpawnTime > MIN_TIME_BEFORE_TELEPORT_RESPAWN)
			{
				if (Mathf.Abs(enemy.x - player.x) > m_despawnRange.x ||
					Mathf.Abs(enemy.y - player.y) > m_despawnRange.y)
				{
					DoTeleportRespawn();
				}
			}
		}

		/// <summary>
		/// The list is picked by IsBoss, so Remove in OnDisable finds the entry only if IsBoss is
		/// unchanged since enabling.
		/// </summary>
		private void OnEnable() {
			List<Enemy> list = IsBoss ? s_aliveBosses : s_aliveEnemies;
			list.Add(this);
		}

		private void OnDisable() {
			List<Enemy> list = IsBoss ? s_aliveBosses : s_aliveEnemies;
			list.Remove(this);
		}

		private void DoTeleportRespawn()
		{
			transform.position = EnemySpawner.Instance.GetRandomSpawnPosition();
			m_lastSpawnTime = Time.time;
		}

		/// <summary>
		/// Union drops duplicates and ToList builds a new list. Returns null when no enemy or boss
		/// is enabled.
		/// </summary>
		public static Enemy GetRandomEnemy() {
			List<Enemy> possibleTargets = s_aliveEnemies.Union(s_aliveBosses).ToList();
			
			return possibleTargets.Count > 0 ? possibleTargets[Random.Range(0, possibleTargets.Count)] : null;
		}

		public static Enemy GetClosestEnemy(Vector2 a_position) {
			List<Enemy> possibleTargets = s_aliveEnemies.Union(s_aliveBosses).ToList();

			return GetClosestEnemyFromList(possibleTargets, a_position);
		}

		/// <summary>
		/// Returns null when every enabled enemy is in a_exclusionList.
		/// </summary>
		public static Enemy GetClosestEnemyExcludingList(List<Enemy> a_exclusionList, Vector2 a_position) {
			List<Enemy> possibleTargets = s_aliveEnemies.Union(s_aliveBosses).ToList();
			possibleTargets.RemoveAll(item => a_exclusionList.Contains(item));
			return GetClosestEnemyFromList(possibleTargets, a_position);
		}

		/// <summary>
		/// Linear scan on squared distances. Ties go to the later entry because only strictly
		/// greater distances are skipped, and an empty list yields null.
		/// </summary>
		private static Enemy GetClosestEnemyFromList(List<Enemy> a_enemies, Vector2 a_position) {
			Enemy closest = null;
			float closestRange = float.PositiveInfinity;

			for (int i = 0; i < a_enemies.Count; i++) {
				Enemy enemy = a_enemies[i];

				float distance = (a_position - (Vector2)enemy.transform.position).sqrMagnitude;
				if (distance > closestRange) {
					continue;
				}

				closest = enemy;
				closestRange = distance;
			}

			return closest;
		}

		/// <summary>
		/// The loop ends only if each call removes the head entry through OnDisable. Bosses are
		/// never touched.
		/// </summary>
		public static void DestroyAllEnemiesWithoutReward() {
			while (s_aliveEnemies.Count > 0) {
				s_aliveEnemies[0].DieInstantlyWithoutReward();
			}
		}

        /// <summary>
        /// Deals the current scaled damage at most once per attackCooldown; with 0.3 and a hit at
        /// 10.0, the next hit can land at 10.3.
        /// </summary>
        private void TryAttack()
        {
			// still cooling down, can't attack again
			if (Time.time < m_lastTimeAttackHit + attackCooldown)
			{
				return;
			}

			// allow attack if in range and cooldown over
			m_lastTimeAttackHit = Time.time;
			PlayerComponents.Instance.PlayerHealth.TakeDamage(damage);
		}

		public void TakeKnockback(float a_knockbackAmount)
        {
			if (!m_health.IsAlive)
			{
				return;
			}

			StartCoroutine(KnockbackRoutine(a_knockbackAmount));
		}

		/// <summary>
		/// Direction is fixed at start, and a_knockbackAmount times knockbackMultiplier is spread
		/// over about 0.1 s of frames. The countdown is checked before subtracting, so at 0.03 s
		/// frames it runs four frames and moves 1.2 times the amount.
		/// </summary>
		private IEnumerator KnockbackRoutine(float a_knockbackAmount) {
			Vector3 awayFromPlayer = Position2D - PlayerComponents.Instance.PlayerPosition2D;

			const float totalKnockbackTime = 0.1f;
			float knockbackCountdown = totalKnockbackTime;
			while (knockbackCountdown > 0) {
				knockbackCountdown -= Time.deltaTime;

				float knockbackMovement = (a_knockbackAmount * knockbackMultiplier * Time.deltaTime) / totalKnockbackTime;
				transform.position += awayFromPlayer.normalized * knockbackMovement;
				yield return null;
			}
		}

		/// <summary>
		/// Runs Awake first so the base values exist, then derives each stat as base, through the
		/// player's percentage stat, times the wave multiplier. If the health stat turns base 10
		/// into 12 and healthMultiplier is 2, MaxHealth becomes 24. Setting m_lastSpawnTime starts
		/// the teleport grace period.
		/// </summary>
		public void OnSpawn(SpawnWave a_wave)
		{
			Awake();

			PlayerStats stats = PlayerStats.Instance;
			Wave = a_wave;

			float baseMaxHealth = stats.GetPercentageStatResult(m_baseMaxHealth, StatType.EnemyHealth);
			float baseDamage = stats.GetPercentageStatResult(m_baseDamage, StatType.EnemyDamage);
			float baseSpeed = stats.GetPercentageStatResult(m_baseSpeed, StatType.EnemySpeed);

			m_health.MaxHealth = baseMaxHealth * a_wave.healthMultiplier;
			damage = baseDamage * a_wave.damageMultiplier;
			moveSpeed = baseSpeed * a_wave.moveSpeedMultiplier;
			m_lastSpawnTime = Time.time;

			m_health.SetHealthToFull();
		}

        /// <summary>
        /// Runs on pool reuse. Stopping coroutines cancels any knockback still moving the enemy,
        /// and m_timeAlive restarts so boss kill timing counts from this spawn.
        /// </summary>
        private void ResetEnemy()
        {
			StopAllCoroutines();
			m_timeAlive = 0;
			m_health.SetHealthToFull();
            m_hitFlash.Reset();
        }

        /// <summary>
        /// Plays no hit feedback once health reports dead; onHitFeedbacks may be left unassigned.
        /// </summary>
        private void OnDamaged(float a_damage)
		{
			if (!m_health.IsAlive)
			{
				return;
			}

			// play feedbacks
			if (onHitFeedbacks) {
				onHitFeedbacks.PlayFeedbacks();
			}

            m_hitFlash.StartHitFlashFixed();
        }

        private void Die()
		{
			if (isBoss)
			{
				// boss can spawn at same time as other enemies and override their spawn wave's numEnemiesAlive setting this
				// to 1 instead of 0. Easiest fix is just to instantly kill the boss.
				if (Wave != null && Wave.numEnemiesAlive > 1) {
					DieInstantlyWithoutReward();
					return;
				}
				// m_timeAlive only grows on unpaused, alive frames, so pauses don't count toward
				// the 5 seconds.
				if (m_timeAlive < 5) {
					AchievementTracker.Instance.CompleteAchievement(Achievement.KillBossWithin5s);
				}
				// The search includes inactive objects.
				if (FindObjectOfType<PlayerWumbo>(true).IsWumbo) {
					AchievementTracker.Instance.CompleteAchievement(Achievement.KillBossWumbo);
				}
				
				Vector3 spawnPos = transform.position;
				if (IsOutsideLootBoundary()) {
					// Head towards player if they're outside the boundary
					spawnPos = PlayerComponents.Instance.PlayerPosition3D;
				}
				
				ObjectPool.Instance.GetObject(rewardPrefab, spawnPos, true);
			}
			else
			{
				// Scales the drop by the loot-yield stat and the wave's currency multiplier.
				// Reward types other than these two emit nothing.
				DropType rewardType = EnemySpawner.Instance.EnemyReward;
				float amount = PlayerStats.Instance.GetPercentageStatResult(currencyDropAmount, StatType.EnemyLootYield);
				// Wave is dereferenced without a check here, so regular enemies need OnSpawn to
				// have run.
				amount *= Wave.currencyMultiplier;
				bool isOutsideBoundary = IsOutsideLootBoundary();

				if(rewardType == DropType.RunCurrency) {
					RunCurrencyEmitter.Instance.EmitLoot(transform.position, amount, isOutsideBoundary);
				} else if(rewardType == DropType.Exp) {
					ExpEmitter.Instance.EmitLoot(transform.position, amount, isOutsideBoundary);
				}
			}

			// The spawner is told first, before DieInstantlyWithoutReward decrements the wave
			// count and pools this enemy.
			EnemySpawner.Instance.OnEnemyDie(Wave);
			DieInstantlyWithoutReward();
		}

		/// <summary>
		/// Shared exit for kills and cleanup. It decrements the wave's count and spawns a pooled
		/// death animation that returns itself after the current clip length. It then returns this
		/// enemy to the pool, with no loot and no spawner call.
		/// </summary>
		public void DieInstantlyWithoutReward()
		{
			if(Wave != null) {
				Wave.numEnemiesAlive -= 1;
			}

			// play FX
			Animator deathEffect = ObjectPool.Instance.GetObject(deathEffectPrefab, transform.position, true).GetComponent<Animator>();
			deathEffect.ResetCurrentAnimation();
			deathEffect.GetComponent<PoolableObject>().ReturnToPool(deathEffect.GetCurrentAnimationInfo().length, true);

			// destroy me
			m_poolable.ReturnToPool();
		}

		/// <summary>
		/// Uses strict comparisons, so a position exactly on an edge counts as inside.
		/// </summary>
		private bool IsOutsideLootBoundary() {
			Vector3 position = transform.position;
			return position.x < m_lootBoundary.minX || position.x > m_lootBoundary.maxX || position.y < m_lootBoundary.minY || position.y > m_lootBoundary.maxY;
		}
	}
}
