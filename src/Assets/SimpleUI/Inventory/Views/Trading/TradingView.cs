/*
 * Panel for the island trade. OnEnable fetches TradeIslandModule and binds the reward button to
 * GetReward. If a trade is active, it fills in that trade's localized description and the first
 * reward's icon, hint and count. Update then polls the module every frame, switching between the
 * active and inactive roots and swapping the button sprite. Update depends on OnEnable having
 * assigned _tradeIslandModule. Requirement highlighting is passed on to the requirements
 * controller.
 */
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using ConcreteSharedLogic.src.Modules;
using Random = UnityEngine.Random;

namespace SimpleUI.Inventory.Trading
{
    public class TradingView : MonoBehaviour
    {
        [SerializeField] private GameObject _tradeActive;
        [SerializeField] private GameObject _tradeInActive;

        [SerializeField] private Image _traderImage;
        [SerializeField] private TextMeshProUGUI _traderText;
        [SerializeField] private Button _getRewardButton;
        [SerializeField] private Image _buttonImage;
        [SerializeField] private Sprite _grayButton;
        [SerializeField] private Sprite _greenButton;

        [SerializeField] private Image _resultImage;
        [SerializeField] private ImmediateHintTouch _resulthintTouch;
        [SerializeField] private TextMeshProUGUI _resultCounter;

        [SerializeField] private TradeRequrrementsController _requirementsController;

        private TradeIslandModule _tradeIslandModule;

        private void OnEnable()
        {
            _tradeIslandModule = UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>();
            // Clearing listeners first keeps repeated enables from registering GetReward more than
            // once, which would claim the reward several times per click.
            _getRewardButton.onClick.RemoveAllListeners();
            _getRewardButton.onClick.AddListener(_tradeIslandModule.GetReward);
            if (!_tradeIslandModule.IsActive())
            {
                _traderText.text = GameLocalization.Localize("no_trade_title");
            }
            else
            {
                // The module stores only the trade id, so the matching TradeConfig is looked up to
                // get the description's localization key.
                var trade = Definitions.GetAll<TradeConfig>().Find(c => c.TradeId == _tradeIslandModule.GetTradeId());
            
                _traderText.text = GameLocalization.Localize(trade.Description);
                // Only the first reward is shown: its Key is used as the item definition id and
                // its Value as the displayed count.
                var reward = _tradeIslandModule.FirstReward();
                var rewardItem = Definitions.Get<GameItem>(reward.Key);
                _resulthintTouch.Setup(rewardItem, 0.6f);
                _resultImage.sprite = rewardItem.LoadIcon();
                _resultCounter.text = IntToStringCacher.GetString(reward.Value);
            }
        }

        private void Update()
        {
            // This is checked every frame, so a trade that ends while the panel is open switches
            // to the inactive view without waiting for another OnEnable.
            if (_tradeIslandModule.IsActive())
            {
                _tradeActive.SetActive(true);
                _tradeInActive.SetActive(false);
            }
            else
            {
                _tradeActive.SetActive(false);
                _tradeInActive.SetActive(true);
                _traderText.text = GameLocalization.Localize("no_trade_title");
                // Returning here skips the button sprite update, which only matters while a trade
                // is active.
                return;
            }
            // The button stays gray until IsCompleted reports that every requirement is met, then
            // turns green.
            _buttonImage.sprite = !_tradeIslandModule.IsCompleted() ? _grayButton : _greenButton;
        }

        public void ColoriseRecievers(IGameItemReciever sender)
        {
            _requirementsController.Colorise(sender);
        }

        public void DeselectAll()
        {
            _requirementsController.DeselectAll();
        }
    }
}
