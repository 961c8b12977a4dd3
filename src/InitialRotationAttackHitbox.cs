/*
 * A hitbox that moves like the base hitbox but adds a fixed Euler rotation offset at launch. It
 * subtracts the offset instead when flipping is enabled and the look direction points left.
 */
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
    public class InitialRotationAttackHitbox : PlayerAttackHitbox
    {
        [Header("Rotation")]
        [SerializeField]
        private Vector3 initialRotationOffset;
        [SerializeField]
        private bool flipAngleOnLeftSide;
                
        public override void SetMovement(Vector3 a_lookDirection, float a_speed)
        {
            base.SetMovement(a_lookDirection, a_speed);
            if (flipAngleOnLeftSide && a_lookDirection.x < 0f)
            {
                transform.eulerAngles -= initialRotationOffset;
                return;
            }
            transform.eulerAngles += initialRotationOffset;
        }
    }
}
