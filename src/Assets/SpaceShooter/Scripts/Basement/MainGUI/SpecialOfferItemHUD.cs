/*
 * Shows a HUD widget for one timed special offer. StartOnHUDOffer must be called first: it looks
 * up the offer config by id, sets the icon, discount label and countdown text, wires the button to
 * open the offer screen, and only then marks the widget ready. Update then asks the offer module
 * each frame for the time left and refreshes the timer. When the time runs out, or the module
 * reports the offer inactive, it invokes the end callback and destroys its own game object.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferItemHUD : MonoBehaviour
{
	[SerializeField] private Image _specialOfferImage;
	[SerializeField] private TextMeshProUGUI _specialOfferTimerText;
	[SerializeField] private Button _specialOfferButton;

	[SerializeField] private TextMeshProUGUI _discountAmount;

	private SpecialOfferModule _specialOfferModule;
	private long _timeLeft;
	private string _offerId;
	private bool _hudOfferInitied = false;
	private Action _endAction;
	private ShopModule _shopModule;

	private ShopResource _currentShopPack;

	public void StartOnHUDOffer(string offerId, Action endAction)
	{
		_offerId = offerId;
		_endAction = endAction;
		SpecialOfferConfig offer = Definitions.GetAll<SpecialOfferConfig>().FirstOrDefault(x => x.Id == offerId);

		if (offer == null)
		{
			// Thrown before the ready flag is set, so Update keeps skipping this widget.
			throw new Exception("Special offer from config is null ! BAD CONFIG !");
		}

		_specialOfferModule = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>();

		_specialOfferImage.sprite = GameItem.LoadShopSprite(offer.IconName);

		_timeLeft = _specialOfferModule.GetShowTimeLeft(offerId);
		// Seconds become hh:mm:ss, e.g. 3725 gives 01:02:05.
		_specialOfferTimerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)(_timeLeft / 60 / 60), (_timeLeft / 60) % 60, _timeLeft % 60);

		_discountAmount.text = $"-{offer.Discount}%";

		// Clearing first keeps repeated initialisation from stacking several click handlers.
		_specialOfferButton.onClick.RemoveAllListeners();
		_specialOfferButton.onClick.AddListener(() =>
		{
			SimpleUI.SimpleUI.Instance.GetOrCreate<SpecialOfferUI>().Show(offerId);
		}
		);

		_hudOfferInitied = true;
	}

	private void Update()
	{
		// Until StartOnHUDOffer has run, the module and offer id are unset.
		if (!_hudOfferInitied)
		{
			return;
		}

		_timeLeft = _specialOfferModule.GetShowTimeLeft(_offerId);
		_specialOfferTimerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)(_timeLeft / 60 / 60), (_timeLeft / 60) % 60, _timeLeft % 60);

		if (_timeLeft <= 0)
		{
			// Only expiry also stops the offer in the module; the inactive branch below just
			// removes the widget.
			_endAction();
			_specialOfferModule.StopOffer(_offerId);
			Destroy(this.gameObject);
			return;
		}

		if (!_specialOfferModule.IsOfferActive(_offerId))
		{
			_endAction();
			Destroy(this.gameObject);
		}
	}

}
