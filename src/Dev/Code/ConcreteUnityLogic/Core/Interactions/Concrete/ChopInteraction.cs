/*
 * Runs a hold-to-chop action. On interaction it checks for a suitable tool, equips it if needed,
 * turns the player toward LookAtTarget and keeps feeding use input to CharacterAttacker while the
 * Interact button stays held. A tool qualifies either as the exact RequiredTool when IsConreteTool
 * is set, or as any ToolsGameItem of ToolType with Tier at least MinToolTier that the player has
 * in the inventory, equipped or in the fast slot. Run starts the Choping coroutine and subscribes
 * to the interactor's interaction-lost event. Stop reverses the equip, input, look-target and
 * target-finder changes and unsubscribes.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;
using System.Collections.Generic;
using Core.Character.InputSpace;
using CustomInput;
using SharedLogic.ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Character;
namespace Core.Interactions.Concrete
{
    public class ChopInteraction : AbstractInteraction
    {
        public Transform LookAtTarget;
        /// <summary>
        /// Compared as a square against the squared distance. With the default of 2, the player is
        /// moved forward whenever they are more than 2 units from LookAtTarget.
        /// </summary>
        public float ChopDistance = 2f;

        PlayerTargetFinder _playerTargetFinder;
        PlayerInput _playerInput;

        /// <summary>
        /// Starts as an empty delegate, so invoking it needs no subscriber.
        /// </summary>
        public static System.Action OnTutorChop = () => { };

        /// <summary>
        /// Static and filled by the first Awake, so all instances share one list of tool
        /// definitions.
        /// </summary>
        private static List<ToolsGameItem> _toolsList;

        public string RequiredTool;

        public ToolTypes ToolType;
        public int MinToolTier;

        /// <summary>
        /// Holds the running coroutine; while it is non-null, Run will not start another.
        /// </summary>
        System.Collections.IEnumerator _choping;
        /// <summary>
        /// Set by the interaction-lost listener and read by the hold loop; Stop resets it.
        /// </summary>
        bool _stopping;
        CharacterAttacker _attacker;
        MoveStyleManager _moveStyleManager;

        private int _itemIndx;
        /// <summary>
        /// Record whether the tool was already equipped, or sat in the fast slot, before chopping,
        /// so Stop repeats the equip step only when chopping changed the equipment.
        /// </summary>
        private bool _isEquiped = false;
        private bool _equipedFromFastSlot = false;

        private Core.Weapons.AbstractTool _tool;

        private GameObject _interactor;
        private PlayerInventoryModule _playerInventoryModule => UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
        private SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModule _equipmentModule => UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModule>();
        
        public bool IsConreteTool = false;

        void Awake()
        {
            if (_toolsList == null)
            {
                _toolsList = Definitions.GetAll<ToolsGameItem>();
            }
        }

        bool PlayerHasTool(string toolID)
        {
            // A tool counts if it is in the inventory, equipped as the weapon, or in the fast
            // slot.
            return _playerInventoryModule.Count(toolID) > 0 || _equipmentModule.IsWeaponEquiped(toolID) ||   _equipmentModule.IsWeaponInFastSlot(toolID) ;
        }


        /// <summary>
        /// isSilence suppresses the HUD message for callers that only need the answer.
        /// </summary>
        public bool CanChop(bool isSilence)
        {
            if (IsConreteTool)
            {
                var canChopWithSpecificTool = PlayerHasTool(RequiredTool);
                if (!canChopWithSpecificTool)
                {
                    if (!isSilence)
                    {
                        var gameItem = Definitions.Get<GameItem>(RequiredTool);
                        HUDView.Notify(GameLocalization.Localize("no_have_tool") + " " + GameLocalization.Localize(gameItem.GetNameKey()), gameItem.LoadIcon());
                    }
                    return false;
                }
                return true;
            }
            
            for (int i = 0; i < _toolsList.Count; i++)
            {
                // Example: with MinToolTier 2, an owned tier 1 tool of the right ToolType fails,
                // but an owned tier 3 one passes.
                if (_toolsList[i].ToolType == ToolType && _toolsList[i].Tier >= MinToolTier && PlayerHasTool(_toolsList[i].Id))
                {
                    return true;
                }
            }

            ToolsGameItem fault = null;

            // Chooses the tool to name in the message: the first entry of the required type and
            // tier, or the last entry in the list if none matches.
            for (int i = 0; i < _toolsList.Count; i++)
            {
                fault = _toolsList[i];
                if (fault.ToolType == ToolType && fault.Tier >= MinToolTier)
                {
                    break;
                }
            }

            if (!isSilence)
            {
                HUDView.Notify(GameLocalization.Localize("no_have_tool") + " " + GameLocalization.Localize(fault.GetNameKey()), fault.LoadIcon());
            }

            return false;
        }

        public override void Run(GameObject interactor)
        {

            if (!CanChop(false))
            {
                return;
            }

            if (_choping != null)
            {
                return;
            }

            _interactor = interactor;
            
            _attacker   = interactor.GetComponent<CharacterAttacker>();
            _moveStyleManager = interactor.GetComponent<MoveStyleManager>();
            _moveStyleManager.SetStyleToRun();
            
            // The coroutine is stored before it starts, so the guard above sees it on the next
            // Run.
            _choping = Choping();
            StartCoroutine(_choping);

            // Losing the interaction only sets a flag. The hold loop notices it on its next frame
            // and ends through Stop.
            _interactor.GetComponent<InteractionDetector>().OnInterectionLost.AddListener(StopInteraction);
        }

        void StopInteraction(IInteractiveObject interactveObject)
        {
            _stopping = true;
        }

        System.Collections.IEnumerator Choping()
        {

            Animator anim = _interactor.GetComponent<Animator>();

            string requiredTool = null;

            if (IsConreteTool)
            {
                requiredTool = RequiredTool;
            }
            else
            {
                // There is no break, so when several owned tools qualify, the last one in the
                // definition list is used.
                for (int i = 0; i < _toolsList.Count; i++)
                {
                    var toll = _toolsList[i];
                    if (toll.ToolType == ToolType && toll.Tier >= MinToolTier && PlayerHasTool(toll.Id))
                    {
                        requiredTool = toll.Id;
                    }
                }
            }

            if (requiredTool == null) throw new System.Exception("try to start choping without needed item");

            _isEquiped = _equipmentModule.IsWeaponEquiped(requiredTool);
            _equipedFromFastSlot = _equipmentModule.IsWeaponInFastSlot(requiredTool);
            
            _itemIndx = _playerInventoryModule.GetIndexOf(requiredTool);
            // An index of -1 means the tool is not in the inventory. If there is also no equipped
            // or fast-slot copy, there is nothing to equip, so the coroutine ends.
            if (_itemIndx == -1 && !_isEquiped && !_equipedFromFastSlot)
            {
                yield break;
            }

            if (_playerTargetFinder == null)
            {
                _playerTargetFinder = _interactor.GetComponent<PlayerTargetFinder>();
            }

            // Disabled for the duration of the chop; Stop turns it back on.
            _playerTargetFinder.enabled = false;

            if (_playerInput == null)
                _playerInput = _interactor.GetComponent<PlayerInput>();

            _playerInput.SetLookAtTarget(LookAtTarget);
            if (!_isEquiped)
            {
                if (_equipedFromFastSlot)
                {
                    _equipmentModule.UseFastUsageSlot();
                }
                else
                {
                    // Equips the inventory item at _itemIndx into slot 0.
                    _equipmentModule.EquipWeapon(0, _itemIndx);
                }
            }

            // Two frames pass before the tag is tested. The loop then waits while layer 1 is in,
            // or entering, a state tagged Changing.
            yield return null;
            yield return null;
            while (IsCurrentAnimTag(anim, 1, "Changing"))
            {
                if (Vector3.SqrMagnitude(LookAtTarget.position - _playerInput.transform.position) > ChopDistance * ChopDistance)
                {
                    // Moves the player 3 units per second along their facing. With ChopDistance 2,
                    // a player 2.5 units away (6.25 > 4) keeps moving, while one 1.5 units away
                    // (2.25) stays put.
                    _playerInput.transform.position += _playerInput.transform.forward * 3f * Time.deltaTime;
                }
                yield return null;
            }

            _attacker.SetUseInputs();

            yield return null;
            yield return null;
            while(IsCurrentAnimTag(anim, 1, "Using"))
            {
                if (Vector3.SqrMagnitude(LookAtTarget.position - _playerInput.transform.position) > ChopDistance * ChopDistance)
                {
                    _playerInput.transform.position += _playerInput.transform.forward * 3f * Time.deltaTime;
                }
                yield return null;
            }

            // Ends when the button is released, the interaction is lost, or the tool is no longer
            // the equipped weapon.
            while (CustomButton.AllButtons1["Interact"].GetButton() && !_stopping  && _equipmentModule.IsWeaponEquiped(requiredTool))
            {
                _attacker.SetUseInputs();
                
                if (Vector3.SqrMagnitude(LookAtTarget.position - _playerInput.transform.position) > ChopDistance * ChopDistance)
                {
                    _playerInput.transform.position += _playerInput.transform.forward * 3f * Time.deltaTime;
                }
                yield return null;
            }

            // Cleared before Stop so a later Run can start a fresh coroutine.
            _choping = null;
            Stop();
        }

        bool IsCurrentAnimTag(Animator anim, int layer, string tag)
        {
            var state = anim.GetCurrentAnimatorStateInfo(layer);
            // Also checks the next state, so a transition into a tagged state already counts.
            return state.IsTag(tag) || anim.GetNextAnimatorStateInfo(layer).IsTag(tag);
        }

        public void Stop()
        {
            // _attacker is null before any Run and after a previous Stop clears it, so extra calls
            // do nothing.
            if (_attacker == null) return;

            _attacker.SetUseInputs(false);

            // Repeats the start-of-chop equip call only when the tool was not already equipped
            // beforehand.
            if (!_isEquiped)
            {
                if (_equipedFromFastSlot)
                {
                    _equipmentModule.UseFastUsageSlot();
                }
                else
                {
                    _equipmentModule.EquipWeapon(0, _itemIndx);
                }
            }

            if (_interactor != null)
            {
                _interactor.GetComponent<InteractionDetector>().OnInterectionLost.RemoveListener(StopInteraction);
            }
            
            if (_playerInput != null)
            {
                _playerInput.SetLookAtTarget(null);
            }

            if (_playerTargetFinder != null)
               _playerTargetFinder.enabled = true;

            _attacker = null;
            _stopping = false;
        }

        void OnDestroy()
        {

        }

         public void OnFinish()
        {
            OnTutorChop?.Invoke();
        }
    }
}
