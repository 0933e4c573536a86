/*
 * Global map HUD that exposes a static Instance and the on-map UI container, restores store
 * purchases on start, wires the backpack button to the inventory view, and opens the start-trip
 * panel when TravelManager reports that a trip can start.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

public class GlobalMapUI : MonoBehaviour
{
	public static GlobalMapUI Instance;

	[SerializeField]
	private Button _backpackButton;

	[SerializeField]
	private Button _coinButton;

	[SerializeField]
	private Button _energyButton;

	[SerializeField]
	private OnIslandButtonUI _buttonOnIsland;

	[SerializeField]
	private StartTripUI _startTripUi;

	[SerializeField]
	private RectTransform _onMapUi;

	private bool _started;

	public RectTransform GetOnMapUiTransform()
	{
		return _onMapUi;
	}

	private void OnEnable()
	{
		Instance = this;
		// OnEnable runs before the first Start, so the trip subscription is added here only on
		// re-enables, after Start has already subscribed once.
		if (_started)
		{
			TravelManager.instance.onTripCanStart += ShowTripPanel;
		}
	}

	private void Start()
	{
		Debug.Log($"#################################GLOBALMAP");
		SingletonMonoBehaviour<Store.StoreManager>.Instance.RestorePurchase();
		TravelManager.instance.onTripCanStart += ShowTripPanel;
		_started = true;
		_backpackButton.onClick.AddListener(delegate
		{
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<SimpleUI.Inventory.InventoryView>().ShowWtihPlayerDoll();
		});
	}

	private void OnDisable()
	{
		TravelManager.instance.onTripCanStart -= ShowTripPanel;
	}

	private void ShowTripPanel(AreaIsland island, Route route, Island islandConfig)
	{
		// Skips the panel when the island's name key matches the module's from-travel value.
		if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>().GetFromTravel() != island.nameKey)
		{
			_startTripUi.ShowStartTripPanel(island, route, islandConfig);
		}
	}
}
