/*
 * Spawns pooled cloud prefabs at random intervals from a fixed x offset beside the player, each
 * with a random velocity and scale. Start spawns the first cloud at a random height in the band
 * around the player. After that, Update waits out a random cooldown and picks each new height by
 * stepping up or down from the previous cloud's height, wrapping back into the band when the step
 * leaves it. SpawnCloud sets the cooldown, time and height that the next Update reads.
 */
using NaughtyAttributes;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
	public class CloudSpawner : MonoBehaviour
	{
		[SerializeField] private PoolableObject[] cloudPrefabs = new PoolableObject[0];
		
		[Header("Horizontal Range"), InfoBox("NOTE: All height variables and SpawnPositionX are relative to the player")]
		[SerializeField] private float spawnPositionX = -30f;
		[SerializeField] private float despawnPositionX = 50f;

		[Header("Spawn Cooldown")]
		[SerializeField] private float minSpawnCooldown = 7f;
		[SerializeField] private float maxSpawnCooldown = 10f;
		
		[Header("Spawn Boundary")]
		[SerializeField] private float minSpawnHeight;
		[SerializeField] private float maxSpawnHeight;

		[Header("Next Spawn Height Difference"), InfoBox("Each cloud will spawn between the min and max height difference away from the previous spawn")]
		[SerializeField] private float minSpawnHeightDifference;
		[SerializeField] private float maxSpawnHeightDifference = 10;

		[Header("Move Speed")]
		[SerializeField] private Vector2 minVelocity;
		[SerializeField] private Vector2 maxVelocity;

		[Header("Scale Variation")]
		[SerializeField] private float minScale;
		[SerializeField] private float maxScale;

		private float m_cooldown;
		/// <summary>
		/// Negative infinity means the cooldown check passes for any cooldown until a first spawn
		/// has been recorded.
		/// </summary>
		private float m_lastSpawnTime = float.NegativeInfinity;
		private float m_lastSpawnHeight;

		private Transform m_playerTransform;

		void Start ()
		{
			m_playerTransform = Singleton<PlayerComponents>.Instance.PlayerTransform;

			float playerHeight = m_playerTransform.position.y;
			
			SpawnCloud(Random.Range(minSpawnHeight + playerHeight, maxSpawnHeight + playerHeight));
		}
		
		void Update ()
		{
			// The Unity bool check on the transform also stops spawning once the player object has
			// been destroyed.
			if (!m_playerTransform || Time.time - m_lastSpawnTime < m_cooldown)
			{
				return;
			}

			float playerHeight = m_playerTransform.position.y;
			float direction = Random.value > 0.5f ? 1f : -1f;
			// The step size is drawn between the min and max difference and given a random sign,
			// so the next height moves up or down from the last spawn.
			float nextSpawnHeight = m_lastSpawnHeight + Random.Range(minSpawnHeightDifference, maxSpawnHeightDifference) * direction;
			float minSpawnHeightTotal = minSpawnHeight + playerHeight;
			float maxSpawnHeightTotal = maxSpawnHeight + playerHeight;

			// Out-of-band heights wrap to the other edge by the overshoot. With a band of 0 to 20:
			// -3 overshoots by 3 and becomes 17, and 24 gives difference -4 and becomes 4.
			if (nextSpawnHeight < minSpawnHeightTotal)
			{
				float difference = minSpawnHeightTotal - nextSpawnHeight;
				nextSpawnHeight = maxSpawnHeightTotal - difference;
			}
			else if (nextSpawnHeight > maxSpawnHeightTotal)
			{
				float difference = maxSpawnHeightTotal - nextSpawnHeight;
				nextSpawnHeight = minSpawnHeightTotal - difference;
			}
			
			SpawnCloud(nextSpawnHeight);
		}

		private void SpawnCloud(float a_height)
		{
			float playerPosX = m_playerTransform.position.x;
			// The int Random.Range excludes its max, so any prefab index can be picked. The array
			// needs at least one element, since index 0 is out of range when it is empty.
			PoolableObject nextCloudPrefab = cloudPrefabs[Random.Range(0, cloudPrefabs.Length)];
			Vector3 spawnPos = new Vector3(spawnPositionX + playerPosX, a_height, 0f);
			GameObject cloudObject = Singleton<ObjectPool>.Instance.GetObject(nextCloudPrefab, spawnPos);
		    Vector2 velocity = new Vector2(Random.Range(minVelocity.x, maxVelocity.x), Random.Range(minVelocity.y, maxVelocity.y));
			float scale = Random.Range(minScale, maxScale);
			
			// despawnPositionX is passed unchanged, so it acts as a world x, unlike
			// spawnPositionX, which is offset by the player's x.
			cloudObject.GetComponent<CloudMovement>().OnSpawn(velocity, despawnPositionX);
			cloudObject.transform.localScale = new Vector3(scale, scale, 1f);

			// Each spawn draws a fresh cooldown, so every interval is random within the min and
			// max range.
			m_cooldown = Random.Range(minSpawnCooldown, maxSpawnCooldown);
			m_lastSpawnTime = Time.time;
			m_lastSpawnHeight = a_height;
		}
	}
}
