/*
 * Drives the tutorial step that walks the player through opening the shop's Mail tab and taking a
 * mail item. Enter opens the shop on its Best tab and shows a modal blocker. Execute runs
 * repeatedly and re-reads the shop state each time: it sends the tutorial back to OpenShop, points
 * at the Mail toggle, points at the first mail item, or moves on to CloseShop once mail storage is
 * empty. Exit undoes the UI restrictions.
 */
using Core.Interactions;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using FSM;
using SimpleUI;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src;
using ConcreteSharedLogic.Modules;
using UnityEngine.UI;
using UnityEngine;


namespace Tutorial
{

	public class OpenMailItemsStep : FSMState<TutorialManager, TutorialStep>
	{
		/// <summary>
		/// Mail storage is fetched in Enter and read by Execute for its item count, so Enter must
		/// run first.
		/// </summary>
		private MailStorageModule _mailModule;

		public OpenMailItemsStep()
		{
		}



		public override TutorialStep StateID => TutorialStep.OpenMailItems;



		public override void Enter()
		{
			// Opening on the Best tab makes the first Execute pass take the not-Mail branch and
			// highlight the Mail toggle.
			var shopUI = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>();
			shopUI.ShowContent(ShopManagerUI.ShopType.Best);
			_mailModule=SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>();
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
		}


		public override void Execute()
		{
			// Cleared on every pass and turned back on only by the not-Mail branch, so it stays
			// off while the Mail tab is showing.
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>().EnableTutorModalBlocker( false);
			var shopUI = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>();
			// If the player has closed the shop, the tutorial falls back to the step that reopens
			// it.
			if (!shopUI.gameObject.activeInHierarchy)
			{
				_entity.ChangeStep(TutorialStep.OpenShop);
				return;
			}

			if (shopUI.GetShopContents().GetActiveShop() != ShopManagerUI.ShopType.Mail)
			{
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>().EnableTutorModalBlocker( true);
				_entity.GetTutMessageManager().Show(
					GameLocalization.Localize("tutorial_open_mail_items"),
					new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));

				var toggle = shopUI.GetShopContents().GetToggle(ShopManagerUI.ShopType.Mail);
				var toggleRect = toggle.GetComponent<RectTransform>();
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<ModalBlockerUI>().ActivateHole(toggleRect, 1);
			}
			else if (_mailModule.GetAllItems().Count == 0)
			{
				// This is reached only on the Mail tab, and with zero items left in mail storage
				// the tutorial moves on to closing the shop.
				_entity.ChangeStep(TutorialStep.CloseShop);
			}
			else
			{
				_entity.GetTutMessageManager().Show(
					GameLocalization.Localize("tutorial_take_mail_items"),
					new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));

				var content = shopUI.GetShopContents().GetShopContent(ShopManagerUI.ShopType.Mail);

				// Assumes the Mail content has at least one child carrying a MailShopObject, and
				// cuts the hole over the first item's button.
				var button = content.GetChild(0).GetComponent<MailShopObject>().GetButton;

				var buttonRect = button.GetComponent<RectTransform>();
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<ModalBlockerUI>().ActivateHole(buttonRect, 1);
			}
		}

		public override void Exit()
		{
			// Restores the blocker, the joystick and the default button states, then hides the
			// message.
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>().EnableTutorModalBlocker( false);
			_entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			_entity.GetTutMessageManager().Hide();
		}
	}
}
