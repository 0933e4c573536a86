/*
 * Controls a hostile island mob's health, damage intake, death and animation speeds. SetMob copies
 * HP and damage from the mob definition, and it must run before Update, which reads that
 * definition every frame. Damage applies armor, updates the damage UI and, on the first drop to
 * zero health, records the kill, grants XP and starts a timed destroy. Start turns all child
 * colliders off for one frame and then back on.
 */
using System.Collections;
using System.Linq;
using Anal;
using Core.Audio;
using Core.Character.AI;
using UnityEngine;


namespace Core.Environments
{
    public class AggroIslandMob : MonoBehaviour, IDamageable
    {
        public const string IgnoredTag = "Enemy";
        public float DamageOfMob = 0f;

        private SharedLogic.ConcreteSharedLogic.src.Items.MobsDef _def;
        
        private bool _isAlive;
        private Animator _animator;
        private bool _containsSpeedParam = false;
        private bool _containsAttackSpeedParam = false;
        private HumanoidInput _humInput;
        
        public float Armor;
        public float Health;
        public bool IsDead;
        
        private IEnumerator Start()
        {
            _humInput = GetComponent<HumanoidInput>();
            _animator = GetComponent<Animator>();
            // These flags are set once, so animators without the MoveSpeed or AttackSpeed
            // parameter are never asked to set them.
            _containsSpeedParam = _animator.parameters.Count(c => c.nameHash == AnimatorHashes.MoveSpeed) > 0;
            _containsAttackSpeedParam = _animator.parameters.Count(c => c.nameHash == AnimatorHashes.AttackSpeed) > 0;

            var colliders = GetComponentsInChildren<Collider>();
            foreach (var collider in colliders)
            {
                collider.enabled = false;
            }
            // Waiting one frame keeps every child collider disabled during the object's first
            // frame.
            yield return null;
            foreach (var collider in colliders)
            {
                collider.enabled = true;
            }
        }

        public void SetMob(SharedLogic.ConcreteSharedLogic.src.Items.MobsDef currentMob)
        {
            _def = currentMob;
            Health = _def.HP;
            DamageOfMob = _def.DMG;
        }

        public void Damage(float value, GameObject sender)
        {
            // Hits from objects tagged "Enemy" are ignored.
            if (sender.CompareTag(IgnoredTag))
            {
                return;
            }
            // Armor works as a fractional reduction. A hit of 10 with Armor 0.25 deals 10 − 2.5 =
            // 7.5.
            value -= Armor * value;
            float realDmg = value;
            // Clamped at 0, so the bar ratio passed to the UI never goes negative.
            Health = Mathf.Clamp(Health - value, 0, float.MaxValue);

            SimpleUI.DamageShower.Notify(GameLocalization.Localize(_def.GetNameKey()),
                Health / _def.HP,
                realDmg,
                _def.DMG > 0 ? SimpleUI.EnemyType.Aggressive : SimpleUI.EnemyType.Neutral
                );

            // IsDead makes sure the kill statistic, XP and destroy happen once, even if more hits
            // land during the 3-second destroy delay.
            if (Health <= 0 && !IsDead)
            {
                IsDead = true;
                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StatisticModule>().StoreStatitic(SharedLogic.ConcreteSharedLogic.src.Modules.ActionType.Kill, _def.Id, 1);
                var dieController = GetComponent<Character.IDieController>();
                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().AddXPByReason(_def.exp);
                _isAlive = false;
                dieController.DieWithDestroy(3f);
                AnalManager.MobDie(SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl() ,SceneNames.CurrentScene, _def?.Id);
                                        
            }
        }
        
        /// <summary>
        /// Returns false from the moment of death, so callers can stop hitting a mob that is
        /// waiting to be destroyed.
        /// </summary>
        public bool CanBeDamaged()
        {
            return !IsDead;
        }

        void Update()
        {
            if (_containsSpeedParam)
            {
                _humInput.SetSpeeds(_def.WalkSpeedKoeff, _def.MoveSpeedKoeff);
            }

            if (_containsAttackSpeedParam)
            {
                // The animator receives the inverse of AttackSpd, so an AttackSpd of 2 plays
                // attacks at 0.5 speed.
                _animator.SetFloat(AnimatorHashes.AttackSpeed, 1.0f / _def.AttackSpd);
            }
        }

        /// <summary>
        /// Returns false when the object has no HumanoidInput.
        /// </summary>
        public bool CanBeCritical()
        {
            if (_humInput == null)
            {
                return false;
            }
            return _humInput.GetCanCrititcal();
        }
    }
}
