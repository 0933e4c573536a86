/*
 * Runs one spawned island mob from spawn through death and looting, with its life state saved
 * through IslandObjectsModule under the current scene, sphere and index. SetState must be called
 * after spawning: it reads the saved IslandObject and either sets health and damage from the
 * MobsDef or rebuilds a lootable corpse at its death position. On the killing hit, Damage awards
 * XP, rolls the drop into a newly registered storage, saves the corpse and attaches a
 * BoxInteraction over that storage. Update then waits for that storage to be emptied before
 * unregistering it and removing the corpse.
 */
using System.Collections;
using System.Linq;
using Core.Character;
using Core.Character.AI;
using Core.Interactions.Concrete;
using Anal;
using Core.Audio;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using IslandGeneration;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;
using ExperienceModule = ConcreteSharedLogic.Modules.ExperienceModule;

namespace Core.Environments
{
    public class IslandMob : MonoBehaviour, IIslandObject, IDamageable
    {
        /// <summary>
        /// Damage returns at once for any sender carrying this tag.
        /// </summary>
        public const string IgnoredTag = "Enemy";
        
        int _index;
        int _sphere;
        string _dropId;
        public float DamageOfMob;

        private MobsDef _def;
        private bool _isAlive;
        /// <summary>
        /// Id of the loot storage; -1 means none is registered, and Update skips the loot check
        /// while it holds -1.
        /// </summary>
        private int _inventoryId = -1;
        private float MagicKoeffForSpeed = 20f;
        
        private Animator _animator;
        private NavMeshAgent _navMeshAgent;
        private bool _containsSpeedParam;
        private bool _containsAttackSpeedParam;

        private HumanoidInput _humInput;
        private SafetyInput _safeInput;
        [SerializeField] private GameObject[] _simpleMeshes;
        [SerializeField] private GameObject[] _outlineMeshes;

        public float Armor;
        public float Health;
        public bool IsDead;

        public string GetMobId() => _def != null ? _def.Id : "Undefined";

        private IEnumerator Start()
        {
            _humInput = GetComponent<HumanoidInput>();
            _safeInput = GetComponent<SafetyInput>();
            _animator = GetComponent<Animator>();
            _navMeshAgent = GetComponentInChildren<NavMeshAgent>(true);

            // Looked up once so Update only sets speeds or attack speed when the controller
            // actually has those parameters.
            _containsSpeedParam =
                _animator.parameters.Count(c => c.nameHash == AnimatorHashes.MoveSpeed) > 0;
            _containsAttackSpeedParam =
                _animator.parameters.Count(c => c.nameHash == AnimatorHashes.AttackSpeed) > 0;

            // Every child collider stays disabled during the first frame and is re-enabled on the
            // next one.
            var colls = GetComponentsInChildren<Collider>();

            foreach (var coll in colls)
            {
                coll.enabled = false;
            }

            yield return null;

            foreach (var coll in colls)
            {
                coll.enabled = true;
            }
        }

        /// <summary>
        /// True shows the outline meshes and hides the plain ones, marking a lootable corpse; false
        /// does the reverse.
        /// </summary>
        private void SetOutline(bool state)
        {
            for (int i = 0; i < _simpleMeshes.Length; i++)
            {
                _simpleMeshes[i].SetActive(!state);
            }

            for (int i = 0; i < _outlineMeshes.Length; i++)
            {
                _outlineMeshes[i].SetActive(state);
            }
        }
        
        /// <summary>
        /// Restores the mob from its saved record; a null record destroys the object instead.
        /// </summary>
        public void SetState(int index, int sphere, string id, string dropId, IslandObject objec)
        {
            if (objec == null)
            {
                Destroy(gameObject);
                return;
            }

            _def = Definitions.GetIIslandSpawnable(id) as MobsDef;
            _index = index;
            _sphere = sphere;
            _isAlive = objec.IsAlive;
            _dropId = dropId;

            if (!objec.IsAlive)
            {
                IsDead = true;

                // Ids below 2, or a storage the StoragesModule no longer holds, leave nothing to
                // loot, so the saved corpse is dropped rather than rebuilt.
                if (objec.InventoryId < 2 ||
                    !UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().Contains(objec.InventoryId))
                {
                    Destroy(gameObject);
                    // Destroy takes effect at frame end, so the sound controller can still be
                    // disabled here.
                    UpdateSoundControllerStartState();
                    return;
                }

                // The corpse reappears at its saved death position with a box container over the
                // still-registered storage.
                transform.position = objec.DieCoords.ToVector3();
                _inventoryId = objec.InventoryId;
                CreateBoxContainer();
                GetComponent<IDieController>().Die();
                SetOutline(true);
                UpdateSoundControllerStartState();
                return;
            }
            else
            {
                DamageOfMob = _def.DMG;
                Health = _def.HP;
                Armor = 0;    
            }
        }
        
        private void UpdateSoundControllerStartState()
        {
            if (IsDead)
            {
                var isoc = GetComponent<IslandObjectSoundController>();

                if (isoc != null)
                {
                    isoc.enabled = false;
                }
            }
        }
        
        /// <summary>
        /// Applies a hit: armor scales it down, Health is clamped at zero, and the damage popup
        /// gets the remaining health fraction.
        /// </summary>
        public void Damage(float value, GameObject sender)
        {
            if (sender.CompareTag(IgnoredTag)) return;
            
            // Armor is the fraction of damage removed: a value of 40 with Armor 0.25 becomes 40 -
            // 10 = 30.
            value -= value * Armor;
        
            float damage = value;
        
            Health = Mathf.Clamp(Health - value, 0, float.MaxValue);
        
            DamageShower.Notify(GameLocalization.Localize(_def.GetNameKey()), Health/_def.HP, damage, _def.DMG > 0 ? EnemyType.Aggressive : EnemyType.Neutral);
            // IsDead limits the kill handling to the first hit that reaches zero health.
            if (Health <= 0 && !IsDead)
            {
                IsDead = true;
                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Kill, _def.Id, 1);
                var dieController = GetComponent<IDieController>();
                if (_def == null)
                {
                    dieController.DieWithDestroy(3f);
                }
                else
                {
                    UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().AddXPByReason(_def.exp);
                    var dropResult= UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetDrop(_dropId);
                    // With no drop, the corpse is saved as dead with InventoryId -1 and destroyed
                    // through DieWithDestroy after 30 seconds instead of becoming a box.
                    if (dropResult.Items.Count <= 0)
                    {
                        SetOutline(false);
                        dieController.DieWithDestroy(30f);
                        UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene, _sphere, _index, new IslandObject()
                        {
                            Id = _index,
                            InventoryId = -1,
                            IsAlive = false
                        });
                        return;
                    }
                    
                    StoragesModule sm = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
                    

                    // The storage is sized by the definition's Slots and filled with each dropped
                    // item, including its count and durability multiplier.
                    _inventoryId = sm.RegisterStorage(_def.Slots);
                    
                    foreach (var drop in dropResult.Items)
                    {
                        sm.Add(_inventoryId, drop.ID, drop.Count,0, drop.DurabilityMult);
                    }
                    
                    _isAlive = false;
                    
                    // Saving the death coordinates and storage id lets SetState rebuild this
                    // lootable corpse when the scene reloads.
                    UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene, _sphere, _index, new IslandObject()
                    {
                        DieCoords = SharedVector3.FromVector(transform.position),
                        Id = _index,
                        InventoryId = _inventoryId,
                        IsAlive = _isAlive
                    });
                    
                    // CreateBoxContainer reads _inventoryId, so it must run after the storage is
                    // registered.
                    CreateBoxContainer();
                    dieController.Die();
                    
                    AnalManager.MobDie(UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),
                        SceneNames.CurrentScene,
                        _def?.Id);
                    SetOutline(true);
                }
                
            }
        }

        public bool CanBeDamaged()
        {
            return IsDead == false;
        }

        private void Update()
        {
            // A dead mob with a registered storage checks each frame whether that storage has been
            // emptied.
            if(!_isAlive)
            {
                if (_inventoryId == -1)
                {
                    return;
                }

                if (UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(_inventoryId))
                {
                    // Cleanup is held off while an inventory view is active; after that, the
                    // record is saved with InventoryId -1 so no corpse is rebuilt, the box is
                    // turned off and this component disabled so the cleanup runs once.
                    if (SimpleUI.SimpleUI.Instance.Get<SimpleUI.Inventory.InventoryView>() == null ||
                        !SimpleUI.SimpleUI.Instance.Get<SimpleUI.Inventory.InventoryView>().gameObject.activeInHierarchy)
                    {
                        UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().UnRegisterStorage(_inventoryId);
                        Debug.Log(UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().Contains(_inventoryId));
                        Debug.Log("set storage to -1 for "+_index);
                        _inventoryId = -1;
                        UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene, _sphere, _index, new IslandObject()
                        {
                            Id = _index,
                            InventoryId = _inventoryId,
                            IsAlive = false
                        });
                    
                        gameObject.GetComponent<BoxInteraction>().enabled = false;
                        var dieController = GetComponent<IDieController>();
                        if (dieController != null)
                        {
                            SetOutline(false);
                            dieController.DieWithDestroy(30f);
                        }
                        else
                        {
                            Destroy(gameObject);
                        }
                    
                        enabled = false;
                    }
                }
            }

            if (_def == null) return;

            // While the animator has the move-speed parameter, the speed factors are pushed every
            // frame to whichever input components exist.
            if (_containsSpeedParam)
            {
                if (_humInput != null)
                {
                    _humInput.SetSpeeds(_def.WalkSpeedKoeff, _def.MoveSpeedKoeff);
                }
                if (_safeInput != null)
                {
                    _safeInput.SetSpeeds(_def.WalkSpeedKoeff, _def.MoveSpeedKoeff);
                }
            }

            if (_containsAttackSpeedParam)
            {
                // The animator gets the reciprocal of AttackSpd: an AttackSpd of 2 sets the
                // parameter to 0.5.
                _animator.SetFloat(AnimatorHashes.AttackSpeed ,1/_def.AttackSpd);
            }
        }


        /// <summary>
        /// HumanoidInput decides when present; otherwise a SafetyInput mob takes critical hits only
        /// while it has not fled; with neither, never.
        /// </summary>
        public bool CanBeCritical()
        {
            return _humInput != null ? _humInput.GetCanCrititcal() : _safeInput != null ? !_safeInput.GetFleed() : false;
        }
        
        /// <summary>
        /// Attaches a box interaction over storage _inventoryId, labelled with the mob's name key,
        /// so the corpse can be opened as a container.
        /// </summary>
        void CreateBoxContainer()
        {
            BoxInteraction interact = this.gameObject.AddComponent<BoxInteraction>();
            interact.FurnitureType = FurnitureType.box;
            interact.Id = _inventoryId;
            interact._boxNameKey = _def.GetNameKey();
        }
    }
}
