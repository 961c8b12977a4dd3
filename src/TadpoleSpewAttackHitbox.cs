/*
 * Launches the hitbox along the look direction at the given speed, turned randomly by up to 30°
 * either way about Z.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class TadpoleSpewAttackHitbox : PlayerAttackHitbox
    {
        const float MAX_ROTATION = 30f;
        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            var newDirection = Quaternion.AngleAxis(Random.Range(-MAX_ROTATION, MAX_ROTATION), Vector3.forward) * a_lookDirection;
            Velocity = ((Vector2)newDirection).normalized * a_speed;
        }
    }
}
