/*
 * Loads bolt prefabs by name from Resources when enabled, keeps the one whose Bolt reports the
 * highest damage, and spawns a copy at the shoot point each time the attack button is released.
 * Every frame it kicks the right-hand anchor back after a shot, eases it toward the
 * _handPos/_handRot pose, and aims the shoot point just ahead of the main camera.
 */
using Core.Character;
using Core.Weapons.Bullets;
using UnityEngine;

namespace Core.Weapons
{
    public class CrossBowWeapon : AbstractTool
    {
        [SerializeField]
        private string _attackBtn = "Attack";
        [SerializeField]
        private Transform _shootPointTrans;
        [SerializeField]
        private string[] _boltNames;
        private GameObject[] _boltsGO;
        private Bolt[] _bolts;
        [SerializeField]
        private Vector3 _backForcePos = new Vector3(0,0.1f, -0.1f);
        [SerializeField]
        private Vector3 _backForceRot = new Vector3(0, 30, 0);
        [SerializeField]
        private float _aimingSpeed = 5;

        private GameObject _actualBoltGO;

        private CharacterAttacker _attacker;
        private Transform _rightHandDot;

        public override void OnEnable()
        {
            base.OnEnable();
            _attacker = GetComponentInParent<CharacterAttacker>();
            _rightHandDot = _attacker.GetRHDot();

            _boltsGO = new GameObject[_boltNames.Length];
            for (int i = 0; i < _boltNames.Length; i++)
            {
                _boltsGO[i] = Resources.Load<GameObject>("Tools/Bullets/" + _boltNames[i]);
                // A missing prefab ends enabling here, so _bolts and _actualBoltGO are not
                // refreshed; on a first enable Use then fires nothing.
                if (_boltsGO[i] == null)
                {
                    return;
                }
            }
            _bolts = new Bolt[_boltsGO.Length];
            for (int i = 0; i < _bolts.Length; i++)
            {
                _bolts[i] = _boltsGO[i].GetComponent<Bolt>();
            }
            _actualBoltGO = GetDamagestBolt(_boltsGO, _bolts);
        }

        public override void OnDisable()
        {
            base.OnDisable();
        }

        private void Update()
        {

            if (CustomInput.CustomButton.AllButtons1[_attackBtn].GetButtonUp())
            {
                Use();
                // Recoil offset applied after the shot; the Lerp below pulls the hand back over
                // the following frames.
                _rightHandDot.localPosition += _backForcePos;
                _rightHandDot.localRotation *= Quaternion.Euler(_backForceRot);
            }

            // With _aimingSpeed 5 at 60 fps, speed is about 0.083, so each frame closes roughly 8%
            // of the gap to the rest pose.
            float speed = _aimingSpeed * Time.deltaTime;
            _rightHandDot.localPosition = Vector3.Lerp(_rightHandDot.localPosition, _handPos, speed);
            _rightHandDot.localRotation = Quaternion.Lerp(_rightHandDot.localRotation,
                Quaternion.Euler(_handRot), speed);

            // Aims at a point 10 units along the camera's forward, so bolts head toward the screen
            // centre.
            _shootPointTrans.LookAt(Camera.main.transform.position + Camera.main.transform.forward * 10f);

        }

        public override void Use()
        {
            if (_actualBoltGO == null)
            {
                return;
            }
            Instantiate(_actualBoltGO, _shootPointTrans.position, _shootPointTrans.rotation);
        }

        /// <summary>
        /// Strict comparison keeps the earliest of equal damages: for damages 3, 7, 7 it returns
        /// index 1. Empty arrays return null.
        /// </summary>
        private GameObject GetDamagestBolt(GameObject[] boltsGO, Bolt[] bolts)
        {
            GameObject damagestBolt = null;
            float damage = float.NegativeInfinity;
            for (int i = 0;  i < bolts.Length; i++)
            {
                float localDamage = bolts[i].GetDamage();
                if (localDamage > damage)
                {
                    damage = localDamage;
                    damagestBolt = boltsGO[i];
                }
            }

            return damagestBolt;
        }


    }
}
