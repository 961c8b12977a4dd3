/*
 * Ignores the look direction and moves the hitbox straight down in world space at the given speed.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class SweepingAttackHitbox : PlayerAttackHitbox
    {
        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            Velocity = Vector2.down * a_speed;
        }
    }
}
