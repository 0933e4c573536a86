/*
 * Tutorial step in which the player crafts the stone axe. Enter looks up the tool_axe_stone
 * recipe, tops up the inventory so each requirement is met, opens the craft view and shows the
 * prompt. Each Execute call places the blocker's hole on the recipe entry until that recipe is
 * selected, then on the craft button. The tutorial moves to CloseCraftAfterAxe once the inventory
 * holds an axe, and Exit hides the blocker and prompt.
 */
using System.Linq;
using ConcreteSharedLogic.src.Modules;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using UnityEngine;
using Definitions = ConcreteSharedLogic.src.Items.Definitions;

namespace Tutorial
{
    public class CraftAxeStep : FSMState<TutorialManager, TutorialStep>
    {
        #region Public Methods

        private PlayerInventoryModule _playerInventory;
        public override TutorialStep StateID => TutorialStep.CraftAxe;
        /// <summary>
        /// Set in Enter and read only there.
        /// </summary>
        private CraftRecipe _reciepe;
        public override void Enter()
        {
            _playerInventory = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>();
            // First throws InvalidOperationException if no recipe has this product id.
            _reciepe = Definitions.GetAll<CraftRecipe>().First(c => c.ProductId == "tool_axe_stone");
            foreach (var pair in _reciepe.Requirements)
            {
                // Only the shortfall is added. A requirement of 3 with 1 held adds 2, while
                // holding 5 gives -2 and adds nothing.
                var remainCount = pair.Value - _playerInventory.Count(pair.Key);
                if (remainCount > 0)
                {
                    _playerInventory.Add(pair.Key, remainCount, 0, 1.0f);
                }
            }
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<CraftView>();
            _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_craft_axe"), new Vector3(Screen.width * 0.33f ,Screen.height * 0.3f, 0.0f));
        }

        public override void Execute()
        {
            var modalBlocker = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>();
            
            var craftView = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>();
            if (craftView.CurrentSelected != "tool_axe_stone")
            {
                modalBlocker.ActivateHole(craftView.GetRectOf("tool_axe_stone"), 1f);
            }
            else
            {
                modalBlocker.ActivateHole(craftView.GetRectOfCraftButton(), 1f);
            }
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();

            // Any axe counts, including one held before the step began, so the step can end on its
            // first Execute.
            if (_playerInventory.Count("tool_axe_stone") > 0)
            {
                _entity.ChangeStep(TutorialStep.CloseCraftAfterAxe);
            }
        }

        public override void Exit()
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Hide<ModalBlockerUI>();
            _entity.GetTutMessageManager().Hide();
        }

        #endregion
    }
}
