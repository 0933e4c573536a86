/*
 * Floating button over the raft's current island that either enters the island or pays energy to
 * finish a trip. Start subscribes to the travel module's island-reached and state-changed events,
 * which switch the button on or off. While the button is on, LateUpdate follows the current island
 * on screen and picks a panel. During a normal trip the energy panel shows the remaining cost, and
 * a click either spends it on fast travel or opens the energy recovery panel. Outside a trip, a
 * click records stats and loads the island's scene.
 */
using Anal;
using Core;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnIslandButtonUI : MonoBehaviour
{
	private Transform _buttonTarget;

	private Route _targetRoute;

	private RectTransform _ourTransform;

	private Camera _mainCam;

	private int _needEnergyToTravelFast;

	[SerializeField]
	private GameObject _energyPanel;

	[SerializeField]
	private TextMeshProUGUI _textEnergyCounter;

	[SerializeField]
	private GameObject _enterPanel;

	[SerializeField]
	private TextMeshProUGUI _travelEnterText;

	[SerializeField]
	private Button _button;

	[SerializeField]
	private EnergyRecovery _energyRecoveryPanel;

	private RaftTravelModule _travelModule;

	private bool _stateButton = true;

	/// <summary>
	/// LateUpdate replaces this target with the current island every frame while the button is on.
	/// </summary>
	public void InitButton(AreaIsland island, Route route)
	{
		_buttonTarget = island.transform;
		_targetRoute = route;
	}

	private void Start()
	{
		_mainCam = Camera.allCameras[0];
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(OnButtonClick);
		_button.onClick.AddListener(PlayGUISound);
		_ourTransform = GetComponent<RectTransform>();
		SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>().onIslandReached += OnIslandReached;
		SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>().onStateChanged += DoingShitKostilMethod;
		_travelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();
	}

	private void OnDisable()
	{
		SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>().onIslandReached -= OnIslandReached;
		SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>().onStateChanged -= DoingShitKostilMethod;
	}

	/// <summary>
	/// Any travel state change turns the button back on, whatever value is passed.
	/// </summary>
	private void DoingShitKostilMethod(bool blah)
	{
		ButtonState(state: true);
	}

	private void OnIslandReached(string islandName)
	{
		// Reaching the island with that key hides the button; reaching any other island shows it.
		ButtonState(islandName != "region1_lighthouse");
	}

	private void ButtonState(bool state)
	{
		_stateButton = state;
		_button.gameObject.SetActive(_stateButton);
	}

	private void LateUpdate()
	{
		// While it is off, nothing here turns it back on; only the subscribed events can.
		if (!_stateButton)
		{
			return;
		}
		_buttonTarget = TravelManager.instance.GetCurrentIsland().transform;
		bool flag = !_travelModule.GetIsFastTravel() && _travelModule.GetIsTravel();
		PanelSwitch(flag);
		_ourTransform.position = _mainCam.WorldToScreenPoint(_buttonTarget.position + TravelManager.instance.GetCurrentIsland()._onIslandIconOffset);
		if (flag)
		{
			// The cost scales with the share of the route left, e.g. a time left of 30 on a
			// distance of 120 with 8 energy needed gives 0.25 × 8 = 2; the displayed value is
			// raised to at least 1.
			float num = (float)_travelModule.GetTimeLeft() / (float)TravelManager.instance.GetRoute().Distance;
			int energyNeeded = TravelManager.instance.GetRoute().EnergyNeeded;
			_needEnergyToTravelFast = Mathf.RoundToInt((float)energyNeeded * num);
			_needEnergyToTravelFast = ((_needEnergyToTravelFast >= 1) ? _needEnergyToTravelFast : 1);
			_textEnergyCounter.text = $"{_needEnergyToTravelFast}";
		}
		else
		{
			_needEnergyToTravelFast = 0;
			// Reached during fast travel or when idle: the button stays on only when no trip is
			// active, and then shows the enter label.
			ButtonState(!_travelModule.GetIsTravel());
			_travelEnterText.text = GameLocalization.Localize("enter");
		}
	}

	private void PanelSwitch(bool isEnergyActive)
	{
		_enterPanel.SetActive(!isEnergyActive);
		_energyPanel.SetActive(isEnergyActive);
	}

	private void OnButtonClick()
	{
		if (_travelModule.GetIsTravel() && !_travelModule.GetIsFastTravel())
		{
			float num = (float)_travelModule.GetTimeLeft() / (float)TravelManager.instance.GetRoute().Distance;
			int energyNeeded = TravelManager.instance.GetRoute().EnergyNeeded;
			Debug.Log((float)energyNeeded * num);
			// This cost is recomputed at click time without the minimum of 1 that the label
			// applies, so a very small remaining share can round to 0.
			_needEnergyToTravelFast = Mathf.RoundToInt((float)energyNeeded * num);
			// Without enough energy the recovery panel opens and no travel starts.
			if (_needEnergyToTravelFast > EnergyManager.instance.GetEnergyCount())
			{
				_energyRecoveryPanel.Show();
				return;
			}
			AnalManager.OnFastTravel(TravelManager.instance.GetRoute().From, TravelManager.instance.GetRoute().To, _needEnergyToTravelFast, SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EnergyModule>().GetCurrentEnergy());
			_travelModule.SetFastTravel(_needEnergyToTravelFast);
		}
		else if (!_travelModule.GetIsTravel())
		{
			// Records the travel action, loads the current island's scene, then stores "0" for the
			// last-death stat.
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Travel, TravelManager.instance.GetCurrentIsland().nameKey);
			SceneLoader.Load(TravelManager.instance.GetCurrentIslandConfig().SceneName);
			SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>().StoreTempStats(TemporaryStats.IsDeadLastTime, "0");
		}
	}

	private void PlayGUISound()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
	}
}
