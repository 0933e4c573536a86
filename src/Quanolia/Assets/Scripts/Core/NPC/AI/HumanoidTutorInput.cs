/*
 * Sets up a tutorial enemy. Once a GameObject tagged Player exists, a two-state FSM moves the
 * enemy toward the player and attacks, using the mover, attacker and NavMeshAgent that the states
 * fetch through the getters. Start runs as a coroutine, so Update does nothing until the FSM has
 * been built.
 */
using FSM;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character.AI
{
    [RequireComponent(typeof(CharacterMover))]
    [RequireComponent(typeof(CharacterAttacker))]
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(MoveStyleManager))]
    [RequireComponent(typeof(Animator))]
    public class HumanoidTutorInput : MonoBehaviour
    {
        public enum States
        {
            MoveToPlayer,
            AttackPlayer
        }

        /// <summary>
        /// Null until Start finds the player, so Update skips, and ChangeState would throw a
        /// NullReferenceException before then.
        /// </summary>
        private FSM.FiniteStateMachine<HumanoidTutorInput, States> FSM;

        private Transform _selfTrans;
        private NavMeshAgent _navMeshAgent;
        private CharacterMover _charMover;
        private CharacterAttacker _charAttacker;
        private MoveStyleManager _moveStyleManager;
        private Animator _anim;
        private Transform _playerTrans;

        /// <summary>
        /// Applies a fixed 8 damage to the player's IDamageable, with this GameObject as the
        /// source, and plays a hit sound. It does nothing while the agent is disabled or when the
        /// player or its IDamageable is missing.
        /// </summary>
        private void MobAttackEvent()
        {
            if (!_navMeshAgent.enabled)
                return;
            var targetTrans = _playerTrans;
            if (targetTrans == null)
                return;
            var damageable = targetTrans.GetComponent<IDamageable>();
            if (damageable == null)
                return;
            var damage = 8f;
            damageable.Damage(damage, gameObject);
            UnityEngine.Debug.Log("TutorMob attack");
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Hit_Universal", transform, 1f, null, default, default, default, default, default);
        }

        private IEnumerator Start()
        {
            _selfTrans = transform;
            _charMover = GetComponent<CharacterMover>();
            _charAttacker = GetComponent<CharacterAttacker>();
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _moveStyleManager = GetComponent<MoveStyleManager>();
            _anim = GetComponent<Animator>();

            // Polls once per second; the wait runs before the check, so even a player present from
            // the start delays setup by one second.
            do
            {
                var player = GameObject.FindGameObjectWithTag("Player");
                _playerTrans = player != null ? player.transform : null;
                yield return new WaitForSeconds(1f);
            }
            while (_playerTrans == null);

            _navMeshAgent.enabled = false;
            _navMeshAgent.enabled = true;

            FSM = new FSM.FiniteStateMachine<HumanoidTutorInput, States>(this);

            FSM.RegisterState(new Tutorial.MoveToPlayer());
            FSM.RegisterState(new Tutorial.AttackPlayer());

            // Speed is set after entering MoveToPlayer, to 2.5 both in the animator and on the
            // agent.
            ChangeState(States.MoveToPlayer);

            _anim.SetFloat(AnimatorHashes.MoveSpeed, 2.5f);
            _navMeshAgent.speed = 2.5f;
        }

        #region Get
        public Transform GetSelfTrans() => _selfTrans;
        public CharacterMover GetCharacterMover() => _charMover;
        public CharacterAttacker GetCharacterAttacker() => _charAttacker;
        public NavMeshAgent GetNavMeshAgent() => _navMeshAgent;
        public MoveStyleManager GetMoveStyleManager() => _moveStyleManager;
        public Transform GetPlayerTrans() => _playerTrans;
        #endregion

        private void Update()
        {
            if (FSM == null)
                return;

            FSM.Update();
        }

        /// <summary>
        /// Forwards to the FSM, so it must only be called after Start has created it.
        /// </summary>
        public void ChangeState(States newState)
        {
            FSM.ChangeState(newState);
        }
    }
}
