/*
 * Each frame, tints five equipment icons by their remaining durability and shows their container
 * only while at least one icon is yellow or red. Update reads the equipment state and turns each
 * filled armor slot into a ratio of current to maximum durability. It passes that ratio to
 * GetColor, which both picks the tint and raises the shared warning flag. The weapon uses the
 * module's already normalized value, and empty armor slots stay white without raising the flag.
 */
using Core.Building;
using SharedLogic.Core;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Character;
using DarkTonic.MasterAudio;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.AI;

namespace SimpleUI
{
    public class BodyStatusShower : MonoBehaviour
    {
        [SerializeField] private GameObject _imagesContainer;

        [SerializeField] private Image _head, _boots, _pants, _body, _weapon;

        private EquipmentModule _equipmentModule;

        private bool _anyYellowoOrRed;

        private readonly Color _yellowColor = new Color(255 / 256f, 169 / 256f, 24 / 256f);
        private readonly Color _redColor = new Color(225 / 256f, 50 / 256f, 26 / 256f);
        
        private void Start()
        {
            _equipmentModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
        }

        private void Update()
        {
            // Reset before any GetColor call, because GetColor can only set the flag to true.
            _anyYellowoOrRed = false;

            EquipmentModuleState state = _equipmentModule.GetInfo();

            // Both operands are cast to float so the ratio is a fraction; for example, 30 of 100
            // gives 0.3, which is yellow.
            _head.color = !state.GetEquip(EquipType.helm).IsEmpty()
                ? GetColor((float) state.GetEquip(EquipType.helm).Durability /
                           (float) ((IDurabityble) state.GetEquip(EquipType.helm).Item).GetDurability())
                : RaftColors.White;
            _boots.color = !state.GetEquip(EquipType.boots).IsEmpty()
                ? GetColor((float) state.GetEquip(EquipType.boots).Durability /
                           (float) ((IDurabityble) state.GetEquip(EquipType.boots).Item).GetDurability())
                : RaftColors.White;
            _pants.color = !state.GetEquip(EquipType.pants).IsEmpty()
                ? GetColor((float) state.GetEquip(EquipType.pants).Durability /
                           (float) ((IDurabityble) state.GetEquip(EquipType.pants).Item).GetDurability())
                : RaftColors.White;
            _body.color = !state.GetEquip(EquipType.shirt).IsEmpty()
                ? GetColor((float) state.GetEquip(EquipType.shirt).Durability /
                           (float) ((IDurabityble) state.GetEquip(EquipType.shirt).Item).GetDurability())
                : RaftColors.White;

            // The weapon is always passed through GetColor, so it can raise the flag even when
            // every armor slot is empty.
            _weapon.color = GetColor(_equipmentModule.GetMainWeaponDurabilityNormalized());

            // Set after all five colors so the flag covers every slot of this frame.
            _imagesContainer.SetActive(_anyYellowoOrRed);

        }

        /// <summary>
        /// Above 0.5 gives white, 0.25 up to and including 0.5 gives yellow, and below 0.25 gives
        /// red; 0.5 itself is yellow and 0.2 is red.
        /// </summary>
        private Color GetColor(float durability)
        {
            Color toReturn;

            if (durability > 0.5f)
            {
                toReturn = RaftColors.White;
            }
            else if (durability >= 0.25f)
            {
                _anyYellowoOrRed = true;
                toReturn = _yellowColor;
            }
            else
            {
                _anyYellowoOrRed = true;
                toReturn = _redColor;
            }

            return toReturn;
        }
    }
}
