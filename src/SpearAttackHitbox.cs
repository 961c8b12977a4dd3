/*
 * Thrusts toward the closest enemy. SetMovement keeps the hitbox's current distance from the
 * player but swings it onto the line toward the target and points it there. Move then pushes it
 * out along transform.right by a curve value that loops every moveDuration.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class SpearAttackHitbox : PlayerAttackHitbox
    {
        [SerializeField] AnimationCurve moveCurve;
        [SerializeField] float remapCurveOne = 1f; //used to remap ranges on the animation curve
        [SerializeField] float moveDuration = 1.5f;

        Vector3 m_startPosition;
        float m_curveTimerElapsed;

        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            var playerPosition = PlayerComponents.Instance.PlayerPosition3D;
            // With no enemy, the target is one unit along the look direction.
            var closestEndPosition = playerPosition + a_lookDirection;
            var enemy = Enemy.GetClosestEnemy(playerPosition);
            if (enemy)
            {
                closestEndPosition = enemy.Position2D;
            }

            var lookDirection = closestEndPosition - playerPosition;
            // For example, a hitbox 1.5 units from the player is placed 1.5 units along the new
            // direction.
            var activeDistance = ((Vector2) playerPosition - (Vector2) transform.position).magnitude;
            transform.position = playerPosition + (lookDirection.normalized * activeDistance);
            // LookRotation with forward along Z aims transform.up at the target. The 90° turn then
            // aims transform.right, which Move uses for the thrust.
            transform.rotation = Quaternion.LookRotation(Vector3.forward, lookDirection.normalized);
            transform.Rotate(0f, 0f, 90f);
            m_startPosition = transform.position;
            m_curveTimerElapsed = 0f;
        }

        protected override void Move()
        {
            // Normalized time from 0 to 1 samples the curve, scaled by remapCurveOne. A curve
            // value of 0.5 with a remap of 2 puts the spear 1 unit out.
            var curveValue = moveCurve.Evaluate(m_curveTimerElapsed / moveDuration) * remapCurveOne;
            transform.position = m_startPosition + transform.right * curveValue;

            m_curveTimerElapsed += Time.deltaTime;
            // Resetting to 0 restarts the thrust cycle.
            if (m_curveTimerElapsed > moveDuration)
                m_curveTimerElapsed = 0f;
        }
    }
}
