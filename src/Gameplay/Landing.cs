/*
 * Holds a snapshot of one player landing and the tests run on it: the impact speed, the body's
 * velocity at contact, the velocity sampled one physics step earlier, and the first contact
 * normal. PlayerJumpMonitor builds it on impact and later validates it with the smooth flag.
 * PlayerController asks whether it is lethal, and PerfectMonitor asks whether it is perfect.
 */
using Gameplay.Player;
using UnityEngine;

namespace Gameplay
{
    public class Landing
    {

        private float _magnitude;
        private Vector2 _velocity;
        private Vector2 _previousVelocity;

        private Vector2 _normal;

        private bool _isValidated;
        private bool _isSmoothLanding;

        private bool _didScore;
        private bool _isPerfect;

        public Landing(Collision2D collision, Vector2 previousVelocity)
        {
            _magnitude = collision.relativeVelocity.magnitude;
            _velocity = collision.otherRigidbody.velocity;
            // Comes from PlayerJumpMonitor's last FixedUpdate sample, so it reflects the motion
            // before the impact.
            _previousVelocity = previousVelocity;

            // Only the first contact point is used, so the collision must report at least one.
            _normal = collision.contacts[0].normal;

            _isValidated = false;
        }

        public void Validate(bool isSmoothLanding)
        {
            _isSmoothLanding = isSmoothLanding;
            _isValidated = true;
        }

        public void SetJumpDidScore(bool didScore)
        {
            _didScore = didScore;
        }

        public bool JumpDidScore()
        {
            return _didScore;
        }

        public float GetMagnitude()
        {
            return _magnitude;
        }

        /// <summary>
        /// Lethal only when the contact normal has no positive x part and the impact speed is above
        /// the threshold. A normal with positive x is never lethal, however hard the hit.
        /// </summary>
        public bool IsLethal(float deathMinMagnitude)
        {
            return _normal.x <= 0 && _magnitude > deathMinMagnitude;
        }

        /// <summary>
        /// Perfect needs all of these: a score-line crossing since the last judged landing, no
        /// takeoff during the validation window, a normal with no negative x part, a change of
        /// direction within the angle limit, and a fractional speed loss within its limit. Going
        /// from speed 10 to 8 is a loss of 0.2. A gain in speed gives a negative loss, which passes
        /// that last test.
        /// </summary>
        public bool IsPerfect(float maxAngleForPerfect, float maxSpeedLossForPerfect)
        {
            return 
                PlayerController.instance.didScore &&
                _isSmoothLanding &&
                _normal.x >= 0 &&
                Vector2.Angle(_previousVelocity, _velocity) <= maxAngleForPerfect &&
                (_previousVelocity.magnitude - _velocity.magnitude) / _previousVelocity.magnitude <= maxSpeedLossForPerfect;
        }
    }
}
