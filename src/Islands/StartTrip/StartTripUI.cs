/*
 * Shows a trip panel for a chosen island and turns its two buttons into either a trip start or a
 * refusal message. ShowStartTripPanel stores the island, route and config in fields. The fill-in
 * methods then read those fields to build the resource icons, difficulty marks, time and energy
 * labels, button handlers, name, description and image. Each button handler asks CanTravel, which
 * checks inventory, then random-island state and time, then energy for the fast trip. It starts a
 * trip through TravelManager only when every check passes. Start must run first, because it caches
 * the travel manager and the random islands module that CanTravel uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using MiniMap;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.HintShower;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StartTripUI : MonoBehaviour
{
	public enum IslandType
	{
		RegularIsland = 0,
		TraderIsland = 1,
	}
	
	/// <summary>
	/// Results of CanTravel; the first check that fails decides which value is returned.
	/// </summary>
	private enum TravelCases {
		CanTravel,
		NotEnoughResources,
		NotEnoughTime,
		NotEnoughEnergy,
		IslandInactive,
	}
	[SerializeField] private GameObject _startTripPanel;
	[SerializeField] private Button _closeTripButton;
	[SerializeField] private Button _backgroundCloseTripButton;
	[SerializeField] private Button _startTripButton;
	[SerializeField] private Button _startFastTripButton;
	[SerializeField] private TextMeshProUGUI _travelTime;
	[SerializeField] private TextMeshProUGUI _energyTravelTime;
	[SerializeField] private TextMeshProUGUI _energyCounter;
	[SerializeField] private GameObject _islandResContent;
	[SerializeField] private GameObject _difficultContent;
	[SerializeField] private GameObject _islandRequirementsPanel;
	[SerializeField] private GameObject _islandRequirementsContent;
	[SerializeField] private GameObject _islandRequirementPrefab;
	[SerializeField] private EnergyRecovery _energyRecoveryPanel;
	[SerializeField] private TextMeshProUGUI _islandName;
	[SerializeField] private TextMeshProUGUI _islandDescription;
	[SerializeField] private Image _islandImage;
	[SerializeField] private TextMeshProUGUI _neededTextKey;
	private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;
	private TravelManager _travelManager;
	private AreaIsland _currentIsland;
	private Route _currentRoute;
	private Island _currentIslandConfig;
	private IslandType _currentIslandType;

	private void Start()
	{
		// Both close buttons behave the same way: they hide the panel and clear the drawn route.
		_closeTripButton.onClick.RemoveAllListeners();
		_closeTripButton.onClick.AddListener(() => {
			PlayGUISound();
			_startTripPanel.SetActive(false);
			TravelManager.instance.ClearRoute();
		});
		_backgroundCloseTripButton.onClick.RemoveAllListeners();
		_backgroundCloseTripButton.onClick.AddListener(() => {
			PlayGUISound();
			_startTripPanel.SetActive(false);
			TravelManager.instance.ClearRoute();
		});
		_startTripPanel.SetActive(false);
		_travelManager = TravelManager.instance;
		_randomIslandsGeneratorModule = UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();
	}

	public void ShowStartTripPanel(AreaIsland island, Route route, Island islandConfig) {
		// Returns early while the raft module reports a trip under way, so the panel cannot open
		// during a journey.
		if (UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>().GetIsTravel()) {
			return;
		}
		// These fields must be set before the calls below, because each of those methods reads the
		// fields rather than taking arguments.
		_currentIsland = island;
		_currentRoute = route;
		_currentIslandConfig = islandConfig;
		_currentIslandType = _currentIslandConfig.IslandType;
		_startTripPanel.SetActive(true);
		InitializeResourceIcons();
		InitializeDifficult();
		SetButtonText();
		SetButtonsListeners();
		SetImageNameAndDescription();
	}

	private void SetImageNameAndDescription() {
		_islandName.text = GameLocalization.Localize(_currentIslandConfig.GetNameKey());
		// Trader islands use a different localization key for the requirements heading.
		_neededTextKey.text = $"{GameLocalization.Localize(_currentIslandType == IslandType.TraderIsland ? "trader_needed_key" : "needed_key")}";
		_islandDescription.text = GameLocalization.Localize(_currentIslandConfig.GetDescriptionKey());
		_islandImage.sprite = _currentIslandConfig.LoadIslandSprite();
	}
	
	private void SetButtonText() {
		// Route distance is shown as seconds; the fast trip time is a ninetieth of it, by integer
		// division. Example: Distance 750 gives 12 min 30 s, and 750 / 90 = 8 gives 0 min 8 s.
		int seconds = _currentRoute.Distance;
		int secondsForEnergy = _currentRoute.Distance / 90;
		_travelTime.text = $"{seconds / 60 % 60}{GameLocalization.Localize("minute")} " +
		                   $"{seconds % 60}{GameLocalization.Localize("second")}";
		_energyTravelTime.text = $"{secondsForEnergy / 60 % 60}{GameLocalization.Localize("minute")} " +
		                  $"{secondsForEnergy % 60}{GameLocalization.Localize("second")}";
		_energyCounter.text = $"{_currentRoute.EnergyNeeded}";
	}
	
	private void SetButtonsListeners() {
		// The panel is reopened for every island, so old handlers are removed first; otherwise
		// they would fire too and start the trip more than once.
		_startTripButton.onClick.RemoveAllListeners();
		_startTripButton.onClick.AddListener(() => {
			// With isFastTravel false, CanTravel never returns NotEnoughEnergy, so that case is
			// not needed here; the regular trip passes 0 energy.
			switch (CanTravel(_currentRoute, _currentIslandConfig, false)) {
				case TravelCases.CanTravel:
					_travelManager.ShowStartTripInformationCanvas(_currentIsland.nameKey);
					_travelManager.StartNewTrip(_currentIsland.nameKey, false, 0);
					_startTripPanel.SetActive(false);
					break;
				case TravelCases.NotEnoughResources:
					YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("not_enough_resources"), GameLocalization.Localize("ok"));
					break;
				case TravelCases.NotEnoughTime:
					YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("not_enough_time"), GameLocalization.Localize("ok"));
					break;
				case TravelCases.IslandInactive:
					YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("island_inactive"), GameLocalization.Localize("ok"));
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		});

		// Unity runs listeners in the order they were added, so the click sound plays after the
		// travel handler.
		_startTripButton.onClick.AddListener(PlayGUISound);
		
		_startFastTripButton.onClick.RemoveAllListeners();
		
		_startFastTripButton.onClick.AddListener(() => {
			switch (CanTravel(_currentRoute, _currentIslandConfig, true)) {
				case TravelCases.CanTravel:
					_travelManager.ShowStartTripInformationCanvas(_currentIsland.nameKey);
					// The fast trip passes the route's energy cost to StartNewTrip; a lack of
					// energy opens the recovery panel instead of a dialog.
					_travelManager.StartNewTrip(_currentIsland.nameKey, true, _currentRoute.EnergyNeeded);
					_startTripPanel.SetActive(false);
					break;
				case TravelCases.NotEnoughResources:
					YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("not_enough_resources"), GameLocalization.Localize("ok"));
					break;
				case TravelCases.NotEnoughTime:
					YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("not_enough_time"), GameLocalization.Localize("ok"));
					break;
				case TravelCases.NotEnoughEnergy:
					_energyRecoveryPanel.Show();
					break;
				case TravelCases.IslandInactive:
					// Dismissing this dialog also closes the panel and clears the route, as the
					// close buttons do.
					YesNoDialog.Show(GameLocalization.Localize("cant_travel"), GameLocalization.Localize("island_inactive"), GameLocalization.Localize("ok"), () => {
						PlayGUISound();
						_startTripPanel.SetActive(false);
						TravelManager.instance.ClearRoute();
					});
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		});
		
		_startFastTripButton.onClick.AddListener(PlayGUISound);
	}

	private void InitializeResourceIcons() {
		// Destroy takes effect at the end of the frame, so childCount stays the same during the
		// loop and index i stays valid.
		for(int i = 0; i < _islandResContent.transform.childCount; i++) {
			Destroy(_islandResContent.transform.GetChild(i).gameObject);
		}
		
		foreach(var resource in _currentIslandConfig.Resources) {
			string key = resource.Replace(" ", string.Empty);
			GameObject spawnedResUI = Instantiate(_islandRequirementPrefab, _islandResContent.transform, false);
			// This single-sprite call uses the icon-only Init overload, which hides the counter
			// and background.
			spawnedResUI.GetComponent<ResourceUIElement>().Init(MiniMapReceiver.GetMiniMapSprite(resource));
		}
		for (int i = 0; i < _islandRequirementsContent.transform.childCount; i++)
		{
			Destroy(_islandRequirementsContent.transform.GetChild(i).gameObject);
		}
		switch (_currentIslandType)
		{
			case IslandType.RegularIsland:
				int requirements = 0;
				foreach(var req in _currentIslandConfig.Requirements) {
					// Zero amounts are skipped and not counted, so the panel is hidden when no
					// requirement remains.
					if (req.Value == 0) {
						continue;
					}
					GameObject spawnedRequirement = Instantiate(_islandRequirementPrefab, _islandRequirementsContent.transform, false);
					requirements++;
					// The count is red while it is below the needed amount and white once it is
					// met. Example: holding 3 of 5 gives a red "3" followed by "/5".
					string color = "<color=#FF0000>";
					if(UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(req.Key) >= req.Value) {
						color = "<color=#FFFFFF>";
					}
					string text = $"{color}{UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(req.Key)}<color=#E2DBC8>/{req.Value.ToString()}";
					spawnedRequirement.GetComponent<ResourceUIElement>().Init(Definitions.Get<GameItem>(req.Key).LoadIcon(), text);
					spawnedRequirement.AddComponent<HintTouchHandler>().Setup(Definitions.Get<GameItem>(req.Key));
				}
				_islandRequirementsPanel.SetActive(requirements != 0);
				break;
			case IslandType.TraderIsland:
				// Trader requirements come from TradeIslandModule progress (Added against Needed),
				// not from the island config, and the panel is shown even when the dictionary is
				// empty.
				Dictionary<int, TradeIteInfo> reqiorements = UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>().GetInfo();
				foreach(var item in reqiorements)
				{
					GameObject newGameObject = Instantiate(_islandRequirementPrefab, _islandRequirementsContent.transform, false);
					string color = "<color=#FF0000>";
					if(item.Value.Added >= item.Value.Needed)
					{
						color = "<color=#FFFFFF>";
					}
					string text = $"{color}{item.Value.Added}<color=#E2DBC8>/{item.Value.Needed}";
					newGameObject.GetComponent<ResourceUIElement>().Init(Definitions.Get<GameItem>(item.Key).LoadIcon(), text);
					newGameObject.AddComponent<HintTouchHandler>().Setup(Definitions.Get<GameItem>(item.Key));
				}
				_islandRequirementsPanel.SetActive(true);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private TravelCases CanTravel(Route route, Island islandConfig, bool isFastTravel) {
		// Any single requirement above the inventory count blocks travel before the other checks
		// run.
		foreach (var requirement in islandConfig.Requirements) {
			int avaibleItem = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count(requirement.Key);
			if (requirement.Value > avaibleItem) {
				return TravelCases.NotEnoughResources;
			}
		}
		AreaIsland island = _travelManager.AllIslands.FirstOrDefault(x => x.nameKey == islandConfig.Id);
		if (island.IsRandomIsland) {
			if (!_randomIslandsGeneratorModule.GetIslandActive(island.nameKey)) {
				return TravelCases.IslandInactive;
			}
			// The time check applies only to random islands and only to the regular trip. Example:
			// 300 seconds left on a 600-distance route gives NotEnoughTime for the regular trip,
			// while the fast trip goes on to the energy check.
			if (_randomIslandsGeneratorModule.GetTimeLeft(islandConfig.Id) < _travelManager.GetRouteTo(islandConfig.Id).Distance && !isFastTravel) {
				return TravelCases.NotEnoughTime;
			}
		}
		// Energy is checked only for the fast trip, against the route's EnergyNeeded.
		if (isFastTravel && route.EnergyNeeded > EnergyManager.instance.GetEnergyCount()) {
			return TravelCases.NotEnoughEnergy;
		}

		return TravelCases.CanTravel;
	}
	
	private void InitializeDifficult()
	{
		// Each child gets one step of the decreasing counter. Example: difficulty 3 with five
		// children marks the first three true and the last two false.
		int difficult = _currentIslandConfig.Difficult;

		for (int i = 0; i < _difficultContent.transform.childCount; i++) {
			GameObject go = _difficultContent.transform.GetChild(i).gameObject;
			go.GetComponent<DifficultImage>().Init(difficult > 0);
			difficult--;
		}
	}

	private void PlayGUISound() {
		MasterAudio.PlaySound("GUI (1)");
	}
}
