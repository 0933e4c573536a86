/*
 * Swaps the tool a humanoid character holds. For the player it follows the equipment module:
 * OnEnable subscribes to OnWeaponChange and equips the current item at once. Either SetNewWeapon
 * overload checks that the prefab carries an AbstractTool and records the choice. It then raises
 * the animator's IsRightChange or IsLeftChange bool and leaves the swap pending, or, if the
 * controller lacks that parameter, calls ChangeWeapon directly. ChangeWeapon clears both bools and
 * instantiates the recorded weapon under the matching hand bone after removing the tools held in
 * that hand. Awake sets _isPlayer and _equipmentModule, which OnEnable depends on.
 */
using Core.Character;
using UnityEngine;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace Core.Weapons
{
    public class WeaponChanger : MonoBehaviour
    {
        /// <summary>
        /// ChangeWeapon uses _item when it is set and falls back to this name. Each SetNewWeapon
        /// overload writes both fields, so the pending choice stays consistent.
        /// </summary>
        private string _weaponName;

        ToolsGameItem _item;

        private Animator _anim;

        EquipmentModule _equipmentModule;

        /// <summary>
        /// Non-player changers ignore the equipment module and change weapons only through direct
        /// SetNewWeapon calls.
        /// </summary>
        bool _isPlayer;

        private void OnEnable()
        {
            if (_isPlayer)
            {
                _equipmentModule.OnWeaponChange += EquipWeapon;
                // Equipping now makes the held tool match the current equipment as soon as the
                // changer is enabled, not only after the next change event.
                EquipWeapon();
            }
        }

        private void OnDisable()
        {
            if (_isPlayer)
            {
                // Unsubscribing keeps the module from calling into a disabled changer.
                _equipmentModule.OnWeaponChange -= EquipWeapon;
            }
        }

        void EquipWeapon()
        {
            Debug.Log("Equiping weapon " + _equipmentModule.GetWeaponInfo().Id);

            SetNewWeapon(_equipmentModule.GetWeaponInfo());
        }

        private void Awake()
        {
            _anim = GetComponent<Animator>();

            _isPlayer = IsPlayerChecker.IsPlayerComponent(this);

            if (_isPlayer)
            {
                _equipmentModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>
                    .Instance.SharedLogic.Get<EquipmentModule>();
            }
        }

        public void SetNewWeapon(ToolsGameItem item)
        {
            _item = item;
            _weaponName = item.Id;

            GameObject weaponObj = item.LoadPrefab();

            // This overload throws on a bad prefab, whereas AddWeapon quietly returns.
            if (weaponObj == null)
            {
                throw new System.ArgumentNullException("weaponObj " + _weaponName);
            }

            AbstractTool weapon = weaponObj.GetComponent<AbstractTool>();
            if (weapon == null)
            {
                throw new System.ArgumentNullException("weapon");
            }

            // A tool whose main hand is neither hand falls through, and nothing is equipped.
            switch (weapon.GetMainHand())
            {
                case HumanBodyBones.RightHand:
                    if (AnimContainParam.
                        ContainsParam(_anim, AnimatorHashes.IsRightChange))
                    {
                        // The swap stays pending here: nothing is instantiated until ChangeWeapon
                        // is called.
                        _anim.SetBool("IsRightChange", true);
                    }
                    else
                    {
                        ChangeWeapon();
                    }

                    break;
                case HumanBodyBones.LeftHand:
                    if (AnimContainParam.
                        ContainsParam(_anim, AnimatorHashes.IsLeftChange))
                    {
                        _anim.SetBool("IsLeftChange", true);
                    }
                    else
                    {
                        ChangeWeapon();
                    }
                    break;
            }

        }

        public void SetNewWeapon(string weaponName)
        {
            // Clearing _item makes ChangeWeapon take the name-based path.
            _item = null;
            _weaponName = weaponName;
            GameObject weaponObj = GetObj(weaponName);
            if (weaponObj == null)
            {
                throw new System.ArgumentNullException("weaponObj");
            }
            AbstractTool weapon = weaponObj.GetComponent<AbstractTool>();
            if (weapon == null)
            {
                throw new System.ArgumentNullException("weapon");
            }
            switch (weapon.GetMainHand())
            {
                case HumanBodyBones.RightHand:
                    if (AnimContainParam.
                        ContainsParam(_anim, AnimatorHashes.IsRightChange))
                    {
                        _anim.SetBool("IsRightChange", true);
                    }
                    else
                    {
                        ChangeWeapon();
                    }

                    break;
                case HumanBodyBones.LeftHand:
                    if (AnimContainParam.
                        ContainsParam(_anim, AnimatorHashes.IsLeftChange))
                    {
                        _anim.SetBool("IsLeftChange", true);
                    }
                    else
                    {
                        ChangeWeapon();
                    }
                    break;
            }
        }

        private GameObject GetObj(string weaponName)
        {
            // The path is relative to a Resources folder; Resources.Load returns null if the asset
            // is missing.
            GameObject weaponObj = Resources.Load<GameObject>("Tools/" + weaponName);
            return weaponObj;
        }

        public void ChangeWeapon()
        {
            // Both bools are cleared regardless of the hand, so a pending change on either side
            // ends here.
            if (AnimContainParam.
                ContainsParam(_anim, AnimatorHashes.IsRightChange))
            {
                _anim.SetBool("IsRightChange", false);
            }
            if (AnimContainParam.
                ContainsParam(_anim, AnimatorHashes.IsLeftChange))
            {
                _anim.SetBool("IsLeftChange", false);
            }

            if (_item != null)
            {
                AddWeapon(_item);
            }
            else
            {
                AddWeapon(_weaponName);
            }
        }

        private void AddWeapon(string weaponName)
        {
            GameObject weaponObj = GetObj(weaponName);

            if (weaponObj == null)
            {
                return;
            }

            AbstractTool weapon = weaponObj.GetComponent<AbstractTool>();
            if (weapon == null)
            {
                return;
            }

            // Removal must come first: the new instance becomes a child of this object and would
            // be destroyed too if removal ran afterwards.
            RemoveWeapon(weapon.GetMainHand());

            // Parenting to the bone lets AbstractTool.OnEnable set its hand-relative local
            // position and rotation.
            Transform transformToPut = _anim.GetBoneTransform(weapon.GetMainHand());
            Instantiate(weaponObj, transformToPut);
        }

        private void AddWeapon(ToolsGameItem item)
        {
            GameObject weaponObj = item.LoadPrefab();
            AbstractTool weapon = weaponObj.GetComponent<AbstractTool>();

            if (weapon == null)
            {
                return;
            }

            RemoveWeapon(weapon.GetMainHand());

            Transform transformToPut = _anim.GetBoneTransform(weapon.GetMainHand());
            Instantiate(weaponObj, transformToPut);

        }

        private void RemoveWeapon(HumanBodyBones hand)
        {
            // The default GetComponentsInChildren skips inactive objects and searches every bone,
            // so only the hand check keeps tools in the other hand.
            AbstractTool[] weapons = GetComponentsInChildren<AbstractTool>();
            for (int i = 0; i < weapons.Length; i++)
            {
                if (weapons[i].GetMainHand() == hand)
                {
                    // Destroy takes effect only at the end of the frame, so deactivating first
                    // runs the old tool's OnDisable now. Otherwise that late OnDisable would zero
                    // the hand weight and reset the attack ID after the new tool's OnEnable had
                    // set them.
                    weapons[i].gameObject.SetActive(false);
                    Destroy(weapons[i].gameObject);
                }
            }
        }
    }
}
