/*
 * Drives the player body and the score. After the start, each frame keeps the score line under the
 * player's x and awards a point the first time the player rises above it. While the button is
 * held, it pushes forward on the ground or downward in the air. Landings from PlayerJumpMonitor go
 * through OnLanding, which can end the run and hand over to the UI. GameManager restores the
 * player through ResetPosition and RevivePlayer, and the collision callbacks keep the ground flag
 * and the time the body last left a surface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gameplay;
using UnityEngine;

namespace Gameplay.Player
{
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private float _thrustPower;
        [SerializeField] private float _attractPower;
        [SerializeField] private float _deathMinMagnitude;

        private Rigidbody2D _body;

        [NonSerialized]
        public bool _isGameStarted;
        private bool _isOnTheGround;
        [NonSerialized]
        public bool _isAlive;

        public TrailRenderer trail;
        public GameObject scoreLineGo;
        [NonSerialized]
        private float scoreLineInitialY = 20;
        [NonSerialized]
        public int score;
        private bool isAboveLineAlready = false;

        public static PlayerController instance;

        public Vector3 resetPosition;

        private bool shouldControlLethalHit = true;
        [NonSerialized]
        public bool didScore;

        private int targetFrameRate;

        DateTime leftGroundAt;

        private void Awake()
        {
            instance = this;
            _body = GetComponent<Rigidbody2D>();
            _isGameStarted = false;
            _isOnTheGround = false;
            _isAlive = true;
            scoreLineGo.transform.position = new Vector3(transform.position.x, scoreLineInitialY, transform.position.z);
            // Stored 0.05 units above the starting position. ResetPosition moves the player here.
            resetPosition = transform.position + new Vector3(0, 0.05f, 0);
        }
        private void Start()
        {
            Application.targetFrameRate = 60;
            // Cached so Update can compare each frame's length against a 60 fps frame.
            targetFrameRate = Application.targetFrameRate;
        }
        public void ResetPosition()
        {
            trail.enabled = false;
            score = 0;
            transform.position = resetPosition;
            UIManager.instance.setScore(score);
        }
        public void startPlayer()
        {
            Debug.Log(" $$$ Game Started");
            _isOnTheGround = true;
            _isGameStarted = true;
            UIManager.instance.setScore(0);
        }

        private void Update()
        {
            if (!_isGameStarted)
            {
                return;
            }

            // The line follows the player's x but keeps its own height.
            scoreLineGo.transform.position = new Vector3(transform.position.x, scoreLineGo.transform.position.y, transform.position.z);

            // isAboveLineAlready latches the crossing, so staying above the line scores only once.
            // It reopens only after the player drops back below.
            if (!isAboveLineAlready)
            {
                if (transform.position.y > scoreLineGo.transform.position.y)
                {
                    didScore = true;
                    isAboveLineAlready = true;
                    incrementScoreBy(1);
                }
            }
            if (isAboveLineAlready)
            {
                if (transform.position.y < scoreLineGo.transform.position.y)
                {
                    isAboveLineAlready = false;
                }
            }

            // The score-line logic above runs even when the button is up or the player is dead.
            // Only the forces below need the button held and a live player.
            if (!_isGameStarted || !Input.GetMouseButton(0))
            {
                return;
            }

            if (!_isAlive)
            {
                return;
            }

            trail.enabled = true;

            // Scales the push up when frames run long, keeping the force near the 60 fps amount.
            // At 30 fps deltaTime is about 0.033 against 0.0167, giving 2. Faster frames are
            // clamped to 1.
            var forceScale = Mathf.Max(1, (Time.deltaTime / (1f / targetFrameRate)));



            // On a surface the held button pushes forward along x. In the air it pulls downward
            // instead.
            if (_isOnTheGround)
            {
                _body.AddForce(new Vector2(_thrustPower * forceScale, 0));
            }
            else
            {
                _body.AddForce(new Vector2(0, -_attractPower * forceScale));
            }

        }

        /// <summary>
        /// Also used for the perfect bonus. A new best score is written to the shared
        /// Items.bestScore and its label is refreshed.
        /// </summary>
        public void incrementScoreBy(int val) {
            score += val;
            UIManager.instance.setScore(score);
            if (score > Items.bestScore)
            {
                Items.bestScore = score;
                UIManager.instance.setBestScore(Items.bestScore);
            }
        }

        public void OnLanding(Landing landing)
        {
            if (!_isAlive)
            {
                return;
            }

            // A lethal landing also needs at least 0.1 s since the body last left a surface and
            // the ground flag to be clear. Before the first exit, leftGroundAt holds the default
            // DateTime, so the elapsed time is very large.
            if (((DateTime.Now - leftGroundAt).TotalSeconds >= 0.1f && !_isOnTheGround && landing.IsLethal(_deathMinMagnitude)))
            {
                Debug.Log(" $$$ GameOver");
                // Clearing _isAlive stops the thrust in Update and makes OnLanding ignore later
                // landings until a revive.
                _isAlive = false;
                _body.velocity = Vector2.zero;
                _body.angularVelocity = 0;
                trail.enabled = false;
                UIManager.instance.GameOver();
            }

        }

        /// <summary>
        /// Only zeroes motion and marks the player alive. Position and score stay as they were.
        /// </summary>
        public void RevivePlayer(float reviveDelay)
        {      
            _body.velocity = Vector2.zero;
            _body.angularVelocity = 0;
            _isAlive = true;
        }

        /// <summary>
        /// Any collision sets the ground flag. Any exit clears it and records the time that
        /// OnLanding measures from.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D other)
        {
            _isOnTheGround = true;
            shouldControlLethalHit = false;
        }
        private void OnCollisionExit2D(Collision2D other)
        {
            _isOnTheGround = false;
            leftGroundAt = DateTime.Now;
        }
        IEnumerator startLethalHitActivator()
        {
            yield return new WaitForSeconds(.2f);
            shouldControlLethalHit = true;
        }
    }
}
