/*
 * Drives hunger, thirst and starvation damage over time once the tutorial is complete. Three
 * countdown timers drop by Time.deltaTime each frame; when one reaches zero its action runs and it
 * is reset to its full step, so any overshoot is dropped rather than carried over. Damage applies
 * only while the stats module reports dehydration or starvation, and a hit from either is reported
 * to AnalManager as a hunger/thirst death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace Core.Stats
{
    [RequireComponent(typeof(SharedLogicPlayerStats))]
    public class StatsTicker : MonoBehaviour
    {
        private SharedLogicPlayerStats _playerStats;
        private PlayerStatsModule _playerStatsModule;

        private IEnumerator _hungerTicker;
        private IEnumerator _thirstTicker;

        private TutorialModule _tutorialModule;


        [SerializeField] private float _hungerTimeStep = 15f;
        [SerializeField] private float _hungerValueStep = 1f;
        [SerializeField] private float _thirstTimeStep = 15f;
        [SerializeField] private float _thirstValueStep = 1f;
        [SerializeField] private float _damageOnDegyDrated = 1f;
        [SerializeField] private float _damageOnStarved = 1f;
        [SerializeField] private float _damageTimeStep = 10f;

        public float _hungerTimer;
        public float _thirstTime;
        public float _damageTime;
        /// <summary>
        /// Timers start at their full step, so the first change comes one whole interval after
        /// Start.
        /// </summary>
        private void Start() {
            _tutorialModule = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();
            _playerStats = GetComponent<SharedLogicPlayerStats>();
            _playerStatsModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>();

            _hungerTimer = _hungerTimeStep;
            _thirstTime = _thirstTimeStep;
            _damageTime = _damageTimeStep;
        }

        private void Update()
        {
            // Before the tutorial is completed the timers freeze instead of resetting, and resume
            // from where they stopped.
            if(!_tutorialModule.IsTutorialCompleted()) return;
            _hungerTimer -= Time.deltaTime;
            _thirstTime -= Time.deltaTime;
            _damageTime -= Time.deltaTime;
            if (_hungerTimer <= 0)
            {
                // With the default values, hunger and thirst each drop by 1 every 15 seconds.
                _playerStatsModule.AddHunger(-1 * _hungerValueStep);
                _hungerTimer = _hungerTimeStep;
            }

            if (_thirstTime <= 0)
            {
                _playerStatsModule.AddThirst(-1 * _thirstValueStep);
                _thirstTime = _thirstTimeStep;
            }

            if (_damageTime <= 0)
            {
                bool isSomeDamage = false;
                if (_playerStatsModule.IsDehydrated())
                {
                    // |= keeps both checks running, so a player both dehydrated and starved takes
                    // both hits in the same tick; either true result marks the tick for reporting.
                    isSomeDamage |= _playerStatsModule.ProceedCrystalDamage(_damageOnDegyDrated);
                }

                if (_playerStatsModule.IsStarved())
                {
                    isSomeDamage |= _playerStatsModule.ProceedCrystalDamage(_damageOnStarved);
                }

                if (isSomeDamage)
                {
                    AnalManager.PlayerDied(
                        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>()
                            .GetLvl(),
                        "hunger/thirst",
                        SceneNames.CurrentScene);
                }
                // Reset happens on every damage tick, whether or not any damage was applied.
                _damageTime = _damageTimeStep;
            }
        }

    }
}
