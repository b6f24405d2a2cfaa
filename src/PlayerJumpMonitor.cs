/*
 * Detects the player's takeoffs and landings and turns each landing into a Landing that is judged
 * twice. PlayerController judges it at once for a lethal hit, and PerfectMonitor judges it for a
 * bonus once the player has moved a set distance further along x. The ground trigger overlaps
 * decide when a jump starts. FixedUpdate samples the pre-impact velocity and closes the validation
 * window, and a collision during a jump opens it.
 */
using System.Collections.Generic;
using Gameplay;
using Gameplay.Perfect;
using Gameplay.Player;
using UnityEngine;

public class PlayerJumpMonitor : MonoBehaviour
{

    [SerializeField] private Collider2D _groundTriggerCollider;
    [SerializeField] private float _smoothLandingValidationDistance;

    private PerfectMonitor _perfectMonitor;

    /// <summary>
    /// Trigger colliders overlapped right now. A jump starts only when the last one is left.
    /// </summary>
    private List<Collider2D> _touchedGrounds;
    private bool _isJumping;

    public Rigidbody2D _body;
    private Vector2 _previousVelocity;

    private Landing _currentLanding;
    private bool _isValidatingLanding;
    private float _landingValidatedAt;
    private bool _isSmoothLanding;

    /// <summary>
    /// Set at takeoff unless the streak is already at its top multiplier. Cleared if any finger
    /// touches the screen during the jump.
    /// </summary>
    private bool _isNoHandPerfectJump;

    private void Awake()
    {
        _perfectMonitor = FindObjectOfType<PerfectMonitor>();
        _touchedGrounds = new List<Collider2D>();
        _isJumping = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        _touchedGrounds.Add(other);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (_touchedGrounds.Contains(other))
        {
            _touchedGrounds.Remove(other);
        }

        // The removal above happens before this check, so the list stays accurate even before the
        // run starts.
        if (!PlayerController.instance._isGameStarted)
        {
            return;
        }

        if (_touchedGrounds.Count == 0)
        {
            _isJumping = true;
            _isNoHandPerfectJump = !_perfectMonitor.IsMaxPerfect();

            // Leaving every surface while a landing is still being validated marks that landing as
            // not smooth.
            if (_isValidatingLanding)
            {
                _isSmoothLanding = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if (!PlayerController.instance._isGameStarted)
        {
            return;
        }

        if (_isJumping && _isNoHandPerfectJump &&  Lean.Touch.LeanTouch.Fingers.Count > 0)
        {
            _isNoHandPerfectJump = false;
        }

        // Sampled every physics step, so when a collision arrives this holds the velocity from
        // before the impact.
        _previousVelocity = _body.velocity;

        if (_isValidatingLanding)
        {
            // The landing is judged once the player has moved _smoothLandingValidationDistance
            // along x past the impact point.
            if (transform.position.x >= _landingValidatedAt)
            {
                _currentLanding.Validate(_isSmoothLanding);
                _isValidatingLanding = false;
                PerfectMonitor.instance.LandingValidated(_currentLanding);
            }
        }

        if (!_isJumping)
        {
            // Rising above y 10 also counts as a jump, even while a trigger is still touched.
            if (transform.position.y > 10)
            {
                _isJumping = true;
                _isNoHandPerfectJump = !_perfectMonitor.IsMaxPerfect();
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!PlayerController.instance._isGameStarted)
        {
            return;
        }

        // Only the first collision after a takeoff makes a landing. Contacts while already
        // grounded are ignored.
        if (!_isJumping)
        {
            return;
        }

        _isJumping = false;
        // A new landing during an open window replaces the previous one, which is then never
        // judged.
        _currentLanding = new Landing(collision, _previousVelocity);
        StartValidatingSmoothLanding();
        PlayerController.instance.OnLanding(_currentLanding);
    }

    /// <summary>
    /// The landing starts as smooth and stays so unless OnTriggerExit2D sees every surface left
    /// before the x target is reached.
    /// </summary>
    private void StartValidatingSmoothLanding()
    {
        _isValidatingLanding = true;
        _landingValidatedAt = transform.position.x + _smoothLandingValidationDistance;
        _isSmoothLanding = true;
    }
}
