/*
 * Toggles build mode: showing the building UI and enabling the build and furniture managers, or
 * hiding them, clearing their placements and saving builds. Build mode opens only when the player
 * is within 25 units of the building site; otherwise a way marker and a notification are shown.
 * Update closes build mode when the player walks beyond that range.
 */
using System;
using Core.Building;
using SimpleUI;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ShowHideBuildButton : MonoBehaviour
{
	[SerializeField] private BuildingShower _buildingShower;
	[SerializeField] private BuildManager _buildManager;
	[SerializeField] private FurnManager _furnManager;
	[SerializeField] private bool _isOpenHUDButton = true;

	private Button _buildButton;
	private readonly float _showPanelDistance = 25;
	private bool _inited;
	private GameObject _wayNotifObj;

	private void Start()
	{
		_buildButton = GetComponent<Button>();
		_buildButton.onClick.RemoveAllListeners();
		_buildButton.onClick.AddListener(() => { ShowOrHideBuildUI(); });
		_inited = true;
	}

	private void Update()
	{
		// With _isOpenHUDButton false, the check runs even before Start; otherwise it waits for
		// Start.
		if (!_inited && _isOpenHUDButton)
			return;

		if (_buildingShower.GetBuildingUIState() == BuildingUIState.Show && CheckPosition(false))
			ShowOrHideBuildUI();
	}

	public void HideBuildUI()
	{
		_buildingShower.Hide();
		_buildManager.RemoveAll();
		_furnManager.RemoveAll();
		BuildManager.SaveBuilds();
		_buildManager.enabled = false;
		_furnManager.enabled = false;
	}
	
	public void ShowOrHideBuildUI(bool showWayNotif = true)
	{
		switch (_buildingShower.GetBuildingUIState())
		{
			case BuildingUIState.Show:
				_buildingShower.Hide();
				_buildManager.RemoveAll();
				_furnManager.RemoveAll();
				BuildManager.SaveBuilds();
				_buildManager.enabled = false;
				_furnManager.enabled = false;
				break;
			case BuildingUIState.Hide:
				if (CheckPosition(showWayNotif)) return;
				_buildingShower.Show();
				_buildManager.SetStartBuild();
				_furnManager.SetStartBuild();
				_buildManager.enabled = true;
				_furnManager.enabled = true;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Returns true when the player is farther than 25 units from the site, meaning build mode must
	/// not be open. Returns false if either tagged object is missing.
	/// </summary>
	private bool CheckPosition(bool showNotif)
	{
		var player = GameObject.FindGameObjectWithTag("Player");
		var buildingSite = GameObject.FindGameObjectWithTag("BuildingSite");
		if (player == null || buildingSite == null)
			return false;

		if (Vector3.Distance(player.transform.position, buildingSite.transform.position) > _showPanelDistance)
		{
			if (!showNotif) return true;
			// The marker is loaded from Resources the first time it is needed and reused
			// afterwards.
			if (_wayNotifObj == null) _wayNotifObj = Instantiate(Resources.Load<GameObject>("WayNotifier"));

			_wayNotifObj.GetComponent<WayNotifier>().ShowWay(player.transform.position,
				buildingSite.transform.position, 5, 10, false);

			Notifications.Add(new NotifSettings(GameLocalization.Localize("goto_buildingSite"), null, NotifType.Big));
			return true;
		}

		return false;
	}

}
