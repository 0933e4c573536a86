/*
 * Base behaviour for hand-held tools and weapons. Awake takes damage overrides from the equipped
 * item for the player, or from the parent mob otherwise. OnEnable looks up the animator, head
 * bone, mover and attacker in the parents and stops silently at the first one that is missing. It
 * then subscribes Use and Attack to the attacker's events, picks a random attack ID, places itself
 * in the hand and sets the hand pose. OnDisable reverses this and clears the cached references.
 * Player tools also forward their own OnAttack and OnUse events to the equipment module.
 */
using Core.Character;
using Core.Environments;
using UnityEngine;
using UnityEngine.Events;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace Core.Weapons
{
    [System.Serializable]
    public class InteractEvent : UnityEvent<GameObject> { }

    [System.Serializable]
    public class AttackEvent : UnityEvent<GameObject, float> { }

    public abstract class AbstractTool : MonoBehaviour
    {
        [SerializeField]
        protected HumanBodyBones _mainHand;
        /// <summary>
        /// Inclusive bounds for the random attack ID chosen in SetNewAttackID.
        /// </summary>
        [SerializeField]
        protected int _attackID_min;
        [SerializeField]
        protected int _attackID_max;

        /// <summary>
        /// Hand target, hip position and weight are passed to CharacterAttacker.SetHandPos while
        /// the tool is enabled, and the weight drops to 0 on disable.
        /// </summary>
        [Header("Pos and rot in screen")]
        [SerializeField]
        protected Vector3 _handPos;
        [SerializeField]
        protected Vector3 _handRot;
        [SerializeField]
        protected Vector3 _hipPos;
        [SerializeField]
        protected float _weight = 1f;

        [Header("Pos and rot in hand")]
        [SerializeField]
        protected Vector3 _toolPos;
        [SerializeField]
        protected Vector3 _toolRot;

        protected Animator _anim;
        protected Transform _headTrans;

        protected CharacterMover _charMover;
        protected CharacterAttacker _charAttacker;
        protected UnityEvent _onAttack;
        public AttackEvent OnAttack;
        protected UnityEvent _onUse;
        public InteractEvent OnUse;

        public bool IsPlayer;

        /// <summary>
        /// Stays -1 unless Awake copies a value from the equipped item or a parent IslandMob.
        /// </summary>
        public float OverridedDamage = -1;
        public float OverridedGain = -1;

        EquipmentModule _equipModule;

        private void Awake()
        {
            // Decided once. OnEnable and OnDisable use it to add or remove the equipment
            // listeners, and _equipModule is set only when it is true.
            IsPlayer = IsPlayerChecker.IsPlayerComponent(this);

            if (IsPlayer)
            {
                _equipModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();


                ToolsGameItem currentItem = _equipModule.GetWeaponInfo();

                OverridedDamage = currentItem.Damage;
                OverridedGain = currentItem.CritMultiplier;

            }
            else
            {
                // Mob tools take only the damage, so OverridedGain stays -1 for them.
                IslandMob parentMob = GetComponentInParent<IslandMob>();
                if (parentMob != null)
                {
                    OverridedDamage = parentMob.DamageOfMob;
                }
            }

        }

        public virtual void OnEnable()
        {
            // Each lookup returns early if it finds nothing, so a tool enabled outside a full
            // character keeps its prefab transform and subscribes to nothing.
            _anim = GetComponentInParent<Animator>();
            if (_anim == null)
            {
                return;
            }

            _headTrans = _anim.GetBoneTransform(HumanBodyBones.Head);
            if (_headTrans == null)
            {
                return;
            }

            _charMover = GetComponentInParent<CharacterMover>();
            if (_charMover == null)
            {
                return;
            }

            _charAttacker = GetComponentInParent<CharacterAttacker>();
            if (_charAttacker == null)
            {
                return;
            }

            _onAttack = _charAttacker.OnAttack;
            if (_onAttack == null)
            {
                return;
            }

            _onUse = _charAttacker.OnUse;
            if (_onUse == null)
            {
                return;
            }


            // These listeners sit on this tool's own public events and forward to the equipment
            // module; other characters skip them because they have no module.
            if (IsPlayer)
            {
                OnAttack.AddListener(CallAttackToSl);
                OnUse.AddListener(CallInteractToSl);
            }
            _onUse.AddListener(Use);
            _onAttack.AddListener(Attack);

            SetNewAttackID();
            transform.localPosition = _toolPos;
            transform.localEulerAngles = _toolRot;
            // A _mainHand other than the left or right hand sets no pose; the trailing false
            // selects the left hand, and the right hand uses the default argument.
            switch (_mainHand)
            {
                case HumanBodyBones.LeftHand:
                    _charAttacker.SetHandPos(_handPos, _handRot, _hipPos, _weight, false);
                    break;
                case HumanBodyBones.RightHand:
                    _charAttacker.SetHandPos(_handPos, _handRot, _hipPos, _weight);
                    break;
            }
        }

        void CallInteractToSl(GameObject arg0)
        {
            _equipModule.ProceedInteract(GetDurabilityCost(arg0));
        }

        int GetDurabilityCost(GameObject obj)
        {
            InteractableIslandObject interactable = obj.GetComponent<InteractableIslandObject>();

            // Objects with no InteractableIslandObject cost 1 durability.
            return interactable ? interactable.GetDurabilityCost() : 1;
        }

        void CallAttackToSl(GameObject arg0, float arg1)
        {
            _equipModule.ProccedAttack();
        }

        private void SetNewAttackID()
        {
            // The int overload of Random.Range excludes its maximum, so the +1 makes it inclusive:
            // min 2 and max 4 yield 2, 3 or 4.
            _charAttacker.SetAttackID(Random.Range(_attackID_min, _attackID_max+1));
        }

        public virtual void OnDisable()
        {
            // This is null when OnEnable stopped before finding the attacker, in which case
            // nothing was set up to undo.
            if (_charAttacker == null)
            {
                return;
            }

            switch (_mainHand)
            {
                case HumanBodyBones.LeftHand:
                    // A weight of 0 releases the hand pose that OnEnable applied.
                    _charAttacker.SetHandPos(_handPos, _handRot, _hipPos, 0, false);
                    break;
                case HumanBodyBones.RightHand:
                    _charAttacker.SetHandPos(_handPos, _handRot, _hipPos, 0);
                    break;
            }

            // _onAttack is assigned only once OnEnable has reached the attacker's events, so this
            // guards the listener removals.
            if (_onAttack != null)
            {
                _onUse.RemoveListener(Use);
                _onAttack.RemoveListener(Attack);
                if (IsPlayer)
                {
                    OnAttack.RemoveListener(CallAttackToSl);
                    OnUse.RemoveListener(CallInteractToSl);
                }
            }
            _charAttacker.SetAttackID(-1);
            _charMover = null;
            _charAttacker = null;
            _onAttack = null;
            _anim = null;
            _headTrans = null;
        }

        /// <summary>
        /// An empty default; subclasses such as CrossBowWeapon override it.
        /// </summary>
        public virtual void Use()
        {

        }

        /// <summary>
        /// Each attack draws a fresh ID, so consecutive attacks can pick different IDs.
        /// </summary>
        public virtual void Attack()
        {
            SetNewAttackID();
        }

        public HumanBodyBones GetMainHand()
        {
            return _mainHand;
        }
    }
}
