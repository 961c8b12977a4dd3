/*
 * Caches references to the player's GameObject and its components in one singleton so other code
 * can reach them directly, and refreshes values derived from the player transform. Awake resolves
 * the components from playerObject and takes a first sample; Update then recomputes the position,
 * the collider radius in world units and the movement since the previous frame.
 * IsWithinPickupRange combines these with the pickup stat to test distance.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{

    /// <summary>
    /// Stores direct references to all important player components such as transforms, sprites, stats, etc.
    /// </summary>
    public class PlayerComponents : Singleton<PlayerComponents>
    {
        public GameObject PlayerObject => playerObject;
        /// <summary>
        /// Requires playerObject to have a parent transform.
        /// </summary>
        public GameObject PlayerRoot => playerObject.transform.parent.gameObject;
        public GameObject WeaponsRoot => weaponsRoot;
        public GameObject HitboxesRoot => hitboxesRoot;
        public Transform PlayerTransform => m_playerTransform;
        public PlayerHealth PlayerHealth => m_playerHealth;
        public SpriteRenderer PlayerSprite => playerSprite;
        /// <summary>
        /// Both position getters return the same cached value; the 3D one gets z = 0 from the
        /// implicit Vector2 to Vector3 conversion.
        /// </summary>
        public Vector2 PlayerPosition2D => m_playerPosition;
        public Vector3 PlayerPosition3D => m_playerPosition;
        public SpriteRenderer PlayerShadowSprite => playerShadowSprite;
        public float PlayerRadius => m_playerRadius;
        public float FlatPickupRadiusIncrease { get; set; } = 0;
        public int PlayerLayer => playerObject.layer;
        public string BodyTag => playerObject.tag;
        public PlayerExp PlayerExp => m_playerExp;
        public PlayerRunCurrency PlayerRunCurrency => m_playerRunCurrency;
        public PlayerWatering PlayerWatering => m_playerWatering;
        public PlayerWumbo Wumbo => m_wumbo;
        public Vector2 MoveDelta => m_moveDelta;

        [SerializeField]
        private GameObject playerObject;

        [SerializeField]
        private SpriteRenderer playerSprite;

        [SerializeField]
        private SpriteRenderer playerShadowSprite;

        [SerializeField]
        private GameObject weaponsRoot;

        [SerializeField]
        private GameObject hitboxesRoot;
        private Transform m_playerTransform;
        private CircleCollider2D m_playerCollider;
        private PlayerHealth m_playerHealth;
        private PlayerExp m_playerExp;
        private PlayerRunCurrency m_playerRunCurrency;
        private PlayerWatering m_playerWatering;
        private PlayerWumbo m_wumbo;
        private Vector2 m_playerPosition;
        private float m_playerRadius;
        private Vector2 m_moveDelta;
        private Vector2 m_lastPosition;

        protected override void Awake()
        {
            base.Awake();
            m_playerTransform = playerObject.transform;
            m_playerCollider = playerObject.GetComponent<CircleCollider2D>();
            m_playerHealth = playerObject.GetComponent<PlayerHealth>();
            m_playerExp = playerObject.GetComponent<PlayerExp>();
            m_playerRunCurrency = PlayerObject.GetComponent<PlayerRunCurrency>();
            m_playerWatering = playerObject.GetComponent<PlayerWatering>();
            m_wumbo = PlayerObject.GetComponent<PlayerWumbo>();
            // The first MoveDelta is measured from this component's own transform position, taken
            // here.
            m_lastPosition = transform.position;
            UpdatePlayerVariables();
        }

        private void Update()
        {
            UpdatePlayerVariables();
        }

        private void UpdatePlayerVariables()
        {
            m_playerPosition = new Vector2(m_playerTransform.position.x, m_playerTransform.position.y);
            // The collider radius is scaled by the larger local scale axis, e.g. radius 0.5 at
            // scale (2, 1) gives 1; parent scaling is not included.
            float maxScale = Mathf.Max(m_playerTransform.localScale.x, m_playerTransform.localScale.y);
            m_playerRadius = m_playerCollider.radius * maxScale;
            // MoveDelta is the displacement since the previous update, not divided by deltaTime.
            m_moveDelta = m_playerPosition - m_lastPosition;
            m_lastPosition = m_playerPosition;
        }

        public bool IsWithinPickupRange(Vector2 a_position, float a_radius = 0)
        {
            float pickupStat = Singleton<PlayerStats>.Instance.GetBasePercentageStatResult(StatType.PickupRange);
            // The radius sums the caller's radius, the PickupRange stat and the flat bonus;
            // squared distances avoid a square root. With 0.5, 2 and 0.5 the radius is 3, so a
            // point 2.9 away is in range and one exactly 3 away is not.
            float totalRadius = a_radius + pickupStat + FlatPickupRadiusIncrease;
            return (PlayerPosition2D - a_position).sqrMagnitude < totalRadius * totalRadius;
        }
    }
}
