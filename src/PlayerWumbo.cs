/*
 * After the TimeKeeper's last day ends, switches the player into Wumbo mode for good. It plays the
 * start feedbacks and then, every frame, sets the player's flat pickup radius increase to four
 * times the player's x scale. While in that mode, any trigger contact with an object holding a
 * Health component spawns a damage number and deals a very large hit.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class PlayerWumbo : MonoBehaviour
    {
        [SerializeField] private MMF_Player wumboStartFeedbacks;

        public bool IsWumbo { get; private set; }

        private PlayerComponents m_playerData;

        private void Start()
        {
            m_playerData = Singleton<PlayerComponents>.Instance;

            Singleton<TimeKeeper>.Instance.onLastDayEnded.AddListener(GoWumbo);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Matches any collider that carries Health; no layer or tag is checked.
            if (IsWumbo == false || !other.TryGetComponent(out Health health)) return;

            DevourEnemy(health);
        }

        private void GoWumbo()
        {
            // This guard stops repeat calls from starting a second coroutine.
            if (IsWumbo) return;

            IsWumbo = true;

            wumboStartFeedbacks.PlayFeedbacks();

            StartCoroutine(WumboRoutine());
        }

        private IEnumerator WumboRoutine()
        {
            // IsWumbo has a private setter and only GoWumbo sets it, so once started this loop
            // runs every frame for as long as the coroutine is allowed to run.
            while (IsWumbo)
            {
                //Current Scale * 4
                m_playerData.FlatPickupRadiusIncrease = m_playerData.transform.localScale.x * 4;
                yield return null;
            }
        }

        private void DevourEnemy(Health a_enemyHealth)
        {
            Singleton<DamageNumberSpawner>.Instance.SpawnDamageNumber(a_enemyHealth.transform.position, 999999f, 100);

            a_enemyHealth.TakeDamage(999999f);
        }
    }
}
