/*
 * Tutorial step in which the player crafts the wooden box. Enter opens the craft view, locks
 * movement, finds the furniture_box_wood recipe and adds whatever the inventory lacks for it. Each
 * Execute call shows one of two prompts and places the blocker's hole on the recipe entry until it
 * is selected, then on the craft button. When a box appears in the inventory the tutorial moves to
 * CloseCraftAfterBox, and Exit hides the blocker and prompt and unlocks movement.
 */
using System.Linq;
using ConcreteSharedLogic.src.Modules;
using Core.Character.InputSpace;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using UnityEngine;
using Definitions = ConcreteSharedLogic.src.Items.Definitions;

namespace Tutorial
{
    public class CraftBox : FSMState<TutorialManager, TutorialStep>
    {
        #region Public Methods

        private PlayerInventoryModule _playerInventory;
        public override TutorialStep StateID => TutorialStep.CraftBox;
        private CraftRecipe _craftDef;
        public override void Enter()
        {
            _playerInventory = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<CraftView>();
            PlayerInput.IsLockMove = true;
            // First throws InvalidOperationException when no recipe produces furniture_box_wood.
            _craftDef = Definitions.GetAll<CraftRecipe>().First(c => c.ProductId == "furniture_box_wood");
            _playerInventory = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>();
            foreach (var pair in _craftDef.Requirements)
            {
                // Each requirement is topped up to exactly its required count. Needing 4 while
                // holding 1 adds 3, and nothing is removed when the player already holds more.
                var remainCount = pair.Value - _playerInventory.Count(pair.Key);
                if (remainCount > 0)
                {
                    _playerInventory.Add(pair.Key, remainCount, 0, 1.0f);
                }
            }
        }

        public override void Execute()
        {
            var modalBlocker = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>();
            var craftView = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>();
            // The selection is checked on every call, so if the player picks another recipe, the
            // hole and the choose prompt go back to the box entry.
            if (craftView.CurrentSelected != "furniture_box_wood")
            {
                _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_open_craft_box_wood_choose"), new Vector3(Screen.width * 0.33f ,Screen.height * 0.3f, 0.0f));
                modalBlocker.ActivateHole(craftView.GetRectOf("furniture_box_wood"), 1f);
            }
            else
            {
                _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_craft_box_wood"), new Vector3(Screen.width * 0.33f ,Screen.height * 0.3f, 0.0f));
                modalBlocker.ActivateHole(craftView.GetRectOfCraftButton(), 1f);
            }
            
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();

            // A box already held when the step begins ends it on the first Execute.
            if (_playerInventory.Count("furniture_box_wood") > 0)
            {
                _entity.ChangeStep(TutorialStep.CloseCraftAfterBox);
            }
        }

        public override void Exit()
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Hide<ModalBlockerUI>();
            _entity.GetTutMessageManager().Hide();
            PlayerInput.IsLockMove = false;
        }

        #endregion
    }
}
