/*
 * Places one furniture piece by following the camera, then links it to game data and handles its
 * removal. While enabled, LateUpdate snaps the piece onto a hit anchor registered in
 * FurnAnchor.Anchors when type and level fit, green if its box is clear and red otherwise; without
 * a fitting anchor it floats at the ground hit or full distance, shown red. Build, for a new
 * piece, or SetupFromSave, for a loaded one, adds a BoxInteraction carrying FurnitureId and
 * enables the FurnPlacer. OnRemove, if the piece is empty, unregisters it, refunds one item,
 * destroys it and re-saves all furniture.
 */
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using MasterAudio = DarkTonic.MasterAudio.MasterAudio;
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;

namespace Core.Building
{
    public class FurnUnit : MonoBehaviour, IRemovable
    {
        [SerializeField] private FurnAnchorType _type;
        [SerializeField] private float _deltaAngle;
        [SerializeField] private LayerMask _layerMask;
        [SerializeField] private LayerMask _placingLayer;
        [SerializeField] private LayerMask _checkVolumeLayers;
        [SerializeField] private BoxCollider _boxCollider;
        [SerializeField] private FurnPlacer _placer;
        
        [SerializeField] private GameObject _normalMesh;
        [SerializeField] private GameObject _greenMesh;
        [SerializeField] private GameObject _redMesh;
        [SerializeField] private Vector3 _offsetPos;

        [SerializeField] private string _id;
        [SerializeField] private FurnIDEnum _idEnum;
        
        [SerializeField] private float _buildDistance = 5f;
        [SerializeField] private Vector3 _rotationOffset = Vector3.zero;
        
        private Transform _camTrans;
        private Ray _ray;
        private RaycastHit _hit;
        private RaycastHit _hitGround;

        [SerializeField] private bool _correct;
        public int FurnitureId { get; private set; }
        public FurnituresItems Item { get; private set; }

        /// <summary>
        /// The placer stays off while the piece follows the camera, so it is not reparented
        /// mid-placement. The camera is cached once per enable.
        /// </summary>
        private void OnEnable()
        {
            _placer.enabled = false;
            _camTrans = Camera.main.transform;
            _normalMesh.SetActive(false);
        }

        private void OnDisable()
        {
            _normalMesh.SetActive(true);
            _greenMesh.SetActive(false);
            _redMesh.SetActive(false);
            _boxCollider.enabled = true;
        }

        public void SetID(string id)
        {
            _id = id;
        }

        public string GetID()
        {
            return _id;
        }

        public FurnIDEnum GetIDEnum()
        {
            return _idEnum;
        }

        private void LateUpdate()
        {
            // Each release adds _deltaAngle to the yaw offset; with 90, four presses come back to
            // the start.
            if (CustomInput.CustomButton.AllButtons1["Rotate"].GetButtonUp())
            {
                _rotationOffset += Vector3.up * _deltaAngle;
            }

            // Cleared first so GetCorrect is true only on a frame that ends green.
            _correct = false;
            
            _ray.origin = _camTrans.position;
            _ray.direction = _camTrans.forward;
            // Two rays: anchors on _layerMask with triggers included, and the placing surface on
            // _placingLayer with triggers ignored.
            bool raycastHit = Physics.Raycast(_ray, out _hit, _buildDistance, _layerMask, QueryTriggerInteraction.Collide);
            bool raycastHitGround = Physics.Raycast(_ray, out _hitGround, _buildDistance, _placingLayer, QueryTriggerInteraction.Ignore);

            // Reads as: no hit, or a hit that is not a fitting anchor.
            if (!raycastHit || (raycastHit && !CorrectAnchor(_hit)))
            {
                if (!raycastHitGround)
                {
                    transform.position = _camTrans.position + _camTrans.forward * _buildDistance;
                    transform.rotation = Quaternion.Euler(Vector3.up * _camTrans.eulerAngles.y + _rotationOffset);
                }
                else
                {
                    // The offset is turned by the rotation left from the previous frame, since
                    // rotation is set on the next line.
                    transform.position = _hitGround.point + transform.TransformDirection(_offsetPos);
                    transform.rotation = Quaternion.Euler(Vector3.up * _camTrans.eulerAngles.y + _rotationOffset);
                }
               
                _greenMesh.SetActive(false);
                _redMesh.SetActive(true);
                return;
            }

            // Snapped pose: the offset in the anchor's frame, and the anchor's rotation followed
            // by the local yaw offset.
            transform.position = _hit.transform.position + _hit.transform.TransformDirection(_offsetPos);
            transform.rotation = _hit.transform.rotation * Quaternion.Euler(_rotationOffset);
            
            bool flag = FreeVolume() && CorrectAnchor(_hit);
            _greenMesh.SetActive(flag);
            _redMesh.SetActive(!flag);
            _correct = flag;
        }

        public bool GetCorrect()
        {
            return _correct;
        }

        /// <summary>
        /// Uses 0.4 times the collider size as half extents, 80% of the real extent: a 1-unit box
        /// tests 0.4 instead of 0.5, so pieces may touch. Only lossyScale.x scales center and size
        /// on all axes, and triggers follow the physics default.
        /// </summary>
        private bool FreeVolume()
        {
            return !Physics.CheckBox(transform.position + transform.TransformDirection(_boxCollider.center) * transform.lossyScale.x,
                _boxCollider.size * 0.4f * transform.lossyScale.x,
                transform.rotation, _checkVolumeLayers);
        }

        /// <summary>
        /// The hit must be a key in FurnAnchor.Anchors. A Floor of 0 or less accepts any anchor
        /// level, while Floor 2 rejects a level 1 anchor. Last, the anchor's type must equal _type.
        /// </summary>
        private bool CorrectAnchor(RaycastHit hit)
        {
            if (!FurnAnchor.Anchors.ContainsKey(hit.transform)) { return false; }

            int lvl = Definitions.Get<FurnituresItems>(GetID()).Floor;
            if (lvl > 0 && FurnAnchor.Anchors[hit.transform].GetLevel() < lvl)
            {
                return false;
            }
            
            if (FurnAnchor.Anchors[hit.transform].GetType() == (byte)_type) { return true; }
            return false;
        }

        /// <summary>
        /// Reuses the saved id instead of registering a new storage or fabrique, then enables the
        /// placer so the piece re-parents.
        /// </summary>
        public void SetupFromSave(int furnitureIdInt, string furnitureId)
        {
            FurnitureId = furnitureIdInt;
            Item = Definitions.Get<FurnituresItems>(furnitureId);
            var interaction = gameObject.AddComponent<BoxInteraction>();
            interaction.FurnitureType = Item.Type;
            interaction.Id = furnitureIdInt;
            interaction._boxNameKey = Item.GetNameKey();
            _placer.enabled = true;
        }

        /// <summary>
        /// Starts as an empty delegate, so Build can call it without a null check.
        /// </summary>
        public static Action OnTutorBuild = () => { };

        public void Build(FurnituresItems furnitureItem)
        {
            OnTutorBuild();
            Item = furnitureItem;
            _greenMesh.SetActive(false);
            _redMesh.SetActive(false);
            
            var interaction = gameObject.AddComponent<BoxInteraction>();
            interaction.FurnitureType = furnitureItem.Type;
            interaction._boxNameKey = furnitureItem.GetNameKey();

            // Box registers a storage with the item's slot count, oven and factory register a
            // fabrique by item id, and decor registers nothing and keeps FurnitureId unchanged;
            // the id then goes to the interaction.
            switch (furnitureItem.Type)
            {
                case FurnitureType.box:
                    FurnitureId = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().RegisterStorage(furnitureItem.Slots);
                    break;
                case FurnitureType.oven:
                case FurnitureType.factory:
                    FurnitureId = UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().RegisterNew(furnitureItem.Id);
                    break;
                case FurnitureType.decor:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("furnitureItem.Type");
            }

            interaction.Id = FurnitureId;
            _placer.enabled = true;
            MasterAudio.PlaySound3DFollowTransform("Build_Wood", transform);
            
            Anal.AnalManager.OnBuild(furnitureItem.Id, UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
        }

        public bool CanRemove()
        {   
            // Box needs an empty storage, oven and factory an empty fabrique, and decor is always
            // removable; a refusal also notifies the HUD.
            switch (Item.Type)
            {
                case FurnitureType.box:
                    bool isStorageEmpty = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(FurnitureId);
                    if (!isStorageEmpty)
                    {
                        HUDView.Notify(GameLocalization.Localize("buildingUI_ChestNotEmpty"));
                    }
                    return isStorageEmpty;
                case FurnitureType.oven:
                case FurnitureType.factory:
                    bool isFabriqueEmpty = UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().IsFabriqueEmpty(FurnitureId);
                    if (!isFabriqueEmpty)
                    {
                        HUDView.Notify(GameLocalization.Localize("buildingUI_FactoryIsWorking"));
                    }
                    return isFabriqueEmpty;
                case FurnitureType.decor:
                    return true;

                default:
                    throw new ArgumentOutOfRangeException("furnitureItem.Type");
            }
        }

        public void OnRemove()
        {
            // CanRemove runs again here, so a refusal shows its notice and then throws.
            if (!CanRemove())
            {
                throw new Exception("Try to remove not empty furniture");
            }

            switch (Item.Type)
            {
                case FurnitureType.box:
                    UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().UnRegisterStorage(FurnitureId);
                    break;
                case FurnitureType.oven:
                case FurnitureType.factory:
                    UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().UnRegisterFabrique(FurnitureId);
                    break;
                case FurnitureType.decor:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("furnitureItem.Type");
            }
                     
            // Refunds one inventory item under this unit's string id.
            UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add(GetID(), 1);
            MasterAudio.PlaySound3DFollowTransform("Build_Remove", transform);
            // Destroy is deferred, so the lines below still run on this object and GetID still
            // works.
            Destroy(gameObject);
            tag = "Untagged"; // Destroy waits for the end of the frame: untagged, the piece is left out of the save
            // Rewrites the whole furniture list from the tagged objects in the scene.
            FindObjectOfType<FurnSaver>().Save();
            Anal.AnalManager.OnRemove(GetID(), UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
            // Records -1 under the Build action for this id.
            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Build, GetID(), -1);
        }

        /// <summary>
        /// Forwards to OnRemove, so both entry points run the same removal.
        /// </summary>
        public void Remove()
        {
            OnRemove();
        }
    }
}
