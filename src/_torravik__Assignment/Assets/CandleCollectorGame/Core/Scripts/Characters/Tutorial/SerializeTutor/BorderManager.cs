/*
 * Shows the border objects tied to the current tutorial step and looks up each step's spawn point.
 * SetupBorders first turns every border off, then turns on each unit whose step matches, so only
 * the current step's borders stay visible and none do after completion.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Tutorial
{
	public class BorderManager : MonoBehaviour
	{
		[System.Serializable]
		private class BorderUnit
		{
			public TutorialStep Step;
			[SerializeField] private GameObject _borderObj;
			[SerializeField] private Transform _spawnPoint;

			public void ActivateBorders(bool activate)
			{
				if (_borderObj != null)
				{
					_borderObj.SetActive(activate);
				}
			}

			public Transform GetSpawnPoint()
			{
				return _spawnPoint;
			}
		}
		
		/// <summary>
		/// Several units may share a step: SetupBorders activates all of them, while GetSpawnPoint
		/// returns only the first match's point, or null when none matches.
		/// </summary>
		[SerializeField] private BorderUnit[] _borderUnits;

		public void SetupBorders(TutorialStep step)
		{
			DisableAllBorders();
            
			if(step == TutorialStep.Completed) { return; }

			for (int i = 0; i < _borderUnits.Length; i++)
			{
				BorderUnit unit = _borderUnits[i];
				if (unit.Step == step)
				{
					unit.ActivateBorders(true);
				}
			}
		}

        public Transform GetSpawnPoint(TutorialStep step)
        {
			for (int i = 0; i < _borderUnits.Length; i++)
			{
				var unit = _borderUnits[i];
				if (unit.Step == step)
				{
					return unit.GetSpawnPoint();
				}
			}
			return null;
        }

		private void DisableAllBorders()
		{
			for (int i = 0; i < _borderUnits.Length; i++)
			{
				_borderUnits[i].ActivateBorders(false);
			}
		}
	}
}
