/*
 * Hides this island's pointer receiver while the death indicator's pointer targets this island,
 * and shows it again otherwise.
 */
using UnityEngine;

namespace Core.GlobalMap
{
	[RequireComponent(typeof(AreaIsland))]
	public class IslandPointerModifier : MonoBehaviour
	{
		private AreaIsland _areaIsland;

		private GlobalMapPointerReciever _globalMapPointerReciever;

		private bool _deathPointer;

		private void Awake()
		{
			_areaIsland = GetComponent<AreaIsland>();
			_globalMapPointerReciever = GetComponentInChildren<GlobalMapPointerReciever>(includeInactive: true);
		}

		private void LateUpdate()
		{
			bool flag = DeathIndicator.Pointer != null;
			// Acts only when the death pointer appears or disappears, so a change of target while
			// it stays present is not rechecked.
			if (_deathPointer != flag)
			{
				_globalMapPointerReciever.enabled = !flag || DeathIndicator.Pointer.GetTarget() != _areaIsland.transform;
				_deathPointer = flag;
			}
		}
	}
}
