/*
 * Runs an animal that wanders and flees. A NavMeshAgent moves it, the Animator shows its speed,
 * and a finite state machine with Wait, Walk, Flee and Dead states decides its behaviour. Start
 * caches the components and resolves the player once for every instance through a static field. It
 * then waits until the tutorial is completed, registers the four states and enters Wait. Each
 * later Update sets the agent's speed from the fleeing flag, feeds MoveSpeed to the Animator and
 * ticks the machine. The states call back into GetRandomNavPoint, FindEnemy and the accessors.
 * Damage and heard noise both set the flag that makes the animal run.
 */
using UnityEngine;
using UnityEngine.AI;
using Core.Character;

namespace Core.Character.AI
{
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(Animator))]
    public class SafetyInput : Noize.AbstractNoizable
    {
        /// <summary>
        /// SetDamage, Listen and SetFleed set this flag. Update reads it every frame to choose
        /// between run and walk speed.
        /// </summary>
        private bool _isFleed;
        public enum States
        {
            Wait,
            Walk,
            Flee,
            Dead
        }

        [Header("Stats")]
        [SerializeField] private bool _fearless;
        [SerializeField] private float _walkSpeed;
        [SerializeField] private float _runSpeed;
        /// <summary>
        /// GetRandomNavPoint rejects any sampled point whose y is below this value.
        /// </summary>
        [SerializeField] private float _waterHeight = 12.25f;
        /// <summary>
        /// These two multipliers scale only the value sent to the Animator's MoveSpeed, never the
        /// agent's real speed.
        /// </summary>
        [SerializeField] private float _runKoef = 1.0f;
        [SerializeField] private float _walkKoef = 1.0f;

        [SerializeField] private AnimalSafetyWait _waitState = new AnimalSafetyWait();
        [SerializeField] private AnimalSafetyWalk _walkState = new AnimalSafetyWalk();
        [SerializeField] private AnimalSafetyFlee _fleeState = new AnimalSafetyFlee();
        [SerializeField] private AnimalSafetyDead _deadState = new AnimalSafetyDead();
        
        /// <summary>
        /// Static, so every SafetyInput shares it. The first one to run Start looks it up and the
        /// rest reuse it. If nothing is tagged "Player", the lookup returns null and reading
        /// .transform throws.
        /// </summary>
        private static Transform _targetTrans;

        private Transform _selfTrans;
        private NavMeshAgent _navMeshAgent;
        private Animator _anim;

        /// <summary>
        /// Stays null until the tutorial is completed in Start. ChangeState and Update check for
        /// null before using it.
        /// </summary>
        private FSM.FiniteStateMachine<SafetyInput, States> FSM;

        private System.Collections.IEnumerator Start()
        {
            _selfTrans = transform;
            _navMeshAgent = GetComponentInChildren<NavMeshAgent>(true);
            _anim = GetComponentInChildren<Animator>(true);

            CockMagickWithNavMeshAgent();

            if (_targetTrans == null)
                _targetTrans = GameObject.FindGameObjectWithTag("Player").transform;

            // Polls once per frame. Until this loop ends no state is registered and the animal
            // does nothing.
            while (!SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.TutorialModule>().IsTutorialCompleted())
                yield return null;

            FSM = new FSM.FiniteStateMachine<SafetyInput, States>(this);

            FSM.RegisterState(_waitState);
            FSM.RegisterState(_walkState);
            FSM.RegisterState(_fleeState);
            FSM.RegisterState(_deadState);

            FSM.ChangeState(_waitState.StateID);
        }

        /// <summary>
        /// Turns the agent off and on again in the same frame. Start calls this right after caching
        /// the agent, so the agent must already be assigned.
        /// </summary>
        public void CockMagickWithNavMeshAgent()
        {
            _navMeshAgent.enabled = false;
            _navMeshAgent.enabled = true;
        }
        
        public void SetFleed(bool state)
        {
            _isFleed = state;
        }

        public bool GetFleed()
        {
            return _isFleed;
        }

        public void SetDeadState()
        {
            FSM.ChangeState(_deadState.StateID);
        }

        public void SetDamage()
        {
            // Fires the trigger by its string name, which is not among the AnimatorHashes IDs. It
            // also switches the animal to its run speed.
            _anim.SetTrigger("IsHit");
            SetFleed(true);
        }

        public void ChangeState(States newState)
        {
            if (FSM is null)
                return;

            FSM.ChangeState(newState);
        }

        private void Update()
        {
            if (!SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.TutorialModule>().IsTutorialCompleted())
                return;
            
            if (FSM == null)
                return;

            // Example: fleeing with _runSpeed 6 and _runKoef 0.5, the agent moves at 6 while the
            // Animator gets MoveSpeed 3.
            _navMeshAgent.speed = !_isFleed ? _walkSpeed : _runSpeed;
            
            _anim.SetFloat(AnimatorHashes.MoveSpeed, _navMeshAgent.speed *
                (!_isFleed ? _walkKoef : _runKoef));

            FSM.Update();
        }

        public Transform GetSelfTransform()
        {
            return _selfTrans;
        }

        public NavMeshAgent GetNavMeshAgent()
        {
            return _navMeshAgent;
        }

        public Animator GetAnimator()
        {
            return _anim;
        }

        public Transform GetTargetTransform()
        {
            return _targetTrans;
        }

        /// <summary>
        /// Picks a random point inside a sphere of the given radius and snaps it to the NavMesh
        /// within twice the radius. It rejects the point if it lies below _waterHeight. It also
        /// snaps the animal's own position within 15 units and requires a complete path between the
        /// two. With radius 10 the snap searches 20 units. On any failure it returns false and the
        /// out value stays at the current position.
        /// </summary>
        public bool GetRandomNavPoint(float radius, out Vector3 newRandomPos)
        {
            newRandomPos = _selfTrans.position;

            Vector3 pos = _selfTrans.position;

            Vector3 desiredPos = pos + Random.insideUnitSphere * radius;
            NavMeshHit hit;

            if (!NavMesh.SamplePosition(desiredPos, out hit, radius * 2, NavMesh.AllAreas))
                return false;

            Vector3 testedPos = hit.position;

            if (testedPos.y < _waterHeight)
                return false;

            NavMeshHit selfObjectHit;

            if (!NavMesh.SamplePosition(pos, out selfObjectHit, 15, NavMesh.AllAreas))
                return false;

            NavMeshPath path = new NavMeshPath();

            NavMesh.CalculatePath(selfObjectHit.position, hit.position, NavMesh.AllAreas, path);

            if (path.status != NavMeshPathStatus.PathComplete)
                return false;

            newRandomPos = hit.position;

            return true;
        }

        /// <summary>
        /// Returns true at once if the target is closer than the minimum radius, whatever the
        /// facing. Otherwise the target must be both within the maximum radius and inside the view
        /// angle. Distances are compared squared, so a minimum radius of 3 is tested against 9. A
        /// fearless animal always returns false.
        /// </summary>
        public bool FindEnemy(float minCathRadius, float maxCatchRadius, float FOVAngle)
        {
            if (_fearless)
                return false;
            
            float distance = Vector3.SqrMagnitude(_targetTrans.position - _selfTrans.position);
            bool isNearMirin = distance < minCathRadius * minCathRadius;

            if (isNearMirin)
                return true;

            bool isNear = distance < maxCatchRadius * maxCatchRadius;
            bool isInFOV = GALMEZA.InFOV.IsInFOVInAngles(_selfTrans, _targetTrans, FOVAngle);

            if (isNear)
            {
                if (isInFOV)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Hearing a noise has the same effect as being hit: the animal switches to fleeing.
        /// </summary>
        public override void Listen()
        {
            SetFleed(true);
        }

        /// <summary>
        /// Replaces the serialized speeds. The agent uses them from the next Update on.
        /// </summary>
        public void SetSpeeds(float walkSpeed, float runSpeed)
        {
            _walkSpeed = walkSpeed;
            _runSpeed = runSpeed;
        }
    }
}
