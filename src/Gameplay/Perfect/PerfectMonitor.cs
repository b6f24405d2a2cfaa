/*
 * Judges validated landings for a perfect bonus and keeps the streak multiplier. Only landings
 * made while the player is alive and has crossed the score line since the last judged landing are
 * counted. A perfect landing adds the current multiplier to the score, shows the bonus text and
 * advances the streak. Any other counted landing resets the streak.
 */
using Gameplay.Player;
using UnityEngine;

namespace Gameplay.Perfect
{
    public class PerfectMonitor : MonoBehaviour
    {
        /// <summary>
        /// Bonus for each streak step, by index. With {1, 2, 3}, a run of perfect landings awards
        /// 1, 2, 3, 3, and a miss returns to 1. The array must hold at least one value.
        /// </summary>
        [SerializeField] private int[] _perfectMultipliers;
        [SerializeField] private float _maxAngleForPerfect;
        [SerializeField] private float _maxSpeedLossForPerfect;

        private int _perfectMultiplierIndex;

        public static PerfectMonitor instance;

        private void Awake()
        {
            instance = this;
        }
        public void LandingValidated(Landing landing)
        {
            if (PlayerController.instance._isAlive && PlayerController.instance.didScore)
            {
                if (landing.IsPerfect(_maxAngleForPerfect, _maxSpeedLossForPerfect))
                {
                    var perfectScore = _perfectMultipliers[_perfectMultiplierIndex];
                    PlayerController.instance.incrementScoreBy(perfectScore);
                    // The coroutine is started by name, so this string must match the UIManager
                    // method name.
                    UIManager.instance.StartCoroutine("showPerfectCommentAndScore", perfectScore);
                    IncrementPerfectMultiplier();
                    Debug.Log(" $$$ Perfect landing.");
                }
                else
                {
                    Debug.Log(" $$$ Not Perfect landing.");
                    _perfectMultiplierIndex = 0;
                }
                // Clearing the flag here means each crossing of the score line is judged by one
                // landing only.
                PlayerController.instance.didScore = false;
            }
        }

        private void IncrementPerfectMultiplier()
        {
            // Capped at the last index, so the top multiplier repeats instead of running past the
            // end of the array.
            _perfectMultiplierIndex = Mathf.Min(_perfectMultiplierIndex + 1, _perfectMultipliers.Length - 1);
        }

        private bool IsMaxPerfectMultiplier(int multiplierIndex)
        {
            return multiplierIndex == _perfectMultipliers.Length - 1;
        }

        /// <summary>
        /// PlayerJumpMonitor reads this at takeoff.
        /// </summary>
        public bool IsMaxPerfect()
        {
            return IsMaxPerfectMultiplier(_perfectMultiplierIndex);
        }
    }
}
