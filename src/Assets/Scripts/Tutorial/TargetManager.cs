/*
 * Keeps named tutorial targets for lookup by name, and spawns marker objects that a tutorial step
 * deletes as a group. CreateTarget records each marker, and each effect placed on the ground below
 * it, in one list. DeleteAllTargets destroys everything in that list and empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Tutorial
{

	
public class TargetManager : MonoBehaviour
	{
		[Serializable]
		private class TargetUnit 
		{
			[SerializeField]
			private string _name;
			
			[SerializeField]
			private GameObject _targetObj;
			
			public bool IsCorrectTarget(string name)
			{
				return _name.Equals(name);
			}

			public GameObject GetTargetObj()
			{
				return _targetObj;
			}
		}
		
		[SerializeField] 
		private TargetUnit[] _targetUnits;
		
		[SerializeField]
		private GameObject _tutTargetPref;
		
		[SerializeField]
		private GameObject _tutEffectPrefs;

		private List<GameObject> _tutTargetObjects=new List<GameObject>();

		public GameObject GetTargetObj(string name)
		{
			var targetUnit = GetTargetUnit(name);
			if (targetUnit != null)
			{
				return targetUnit.GetTargetObj();
			}
			return null;
		}
		
		/// <summary>
		/// Searches in array order, so the first unit whose name matches wins when names repeat;
		/// returns null if none match.
		/// </summary>
		private TargetUnit GetTargetUnit(string name)
		{
			for (int i = 0; i < _targetUnits.Length; i++)
			{
				if (_targetUnits[i].IsCorrectTarget(name))
				{
					return _targetUnits[i];
				}
			}
			return null;
		}

		public void CreateTarget(Vector3 pos, Transform parent)
		{
			var clone = Instantiate(_tutTargetPref);
			clone.transform.position = pos;
			clone.transform.SetParent( parent);
			// Zeroing local x and z centres the marker over the parent's origin and keeps only the
			// height derived from pos.
			clone.transform.localPosition = new Vector3( 0, clone.transform.localPosition.y, 0);
			_tutTargetObjects.Add( clone);
			
			// The marker is already in the list, so DeleteAllTargets still removes it when no
			// effect is spawned.
			if (parent == null)
				return;
			
			var effect = Instantiate(_tutEffectPrefs);
			// Casts straight down up to 10 units, against the Island layer only and ignoring
			// triggers, to find the ground point for the effect.
			Physics.Raycast(pos, -Vector3.up, out RaycastHit hit, 10f, LayerMask.GetMask("Island"), QueryTriggerInteraction.Ignore);
			effect.transform.position = hit.point;
			effect.transform.SetParent( parent);
			effect.transform.localPosition = new Vector3( 0, effect.transform.localPosition.y, 0);
			effect.transform.eulerAngles = parent.transform.eulerAngles + new Vector3( -90, 0, 0);
			_tutTargetObjects.Add( effect);
		}

		public void DeleteAllTargets()
		{
			for (int i = 0; i < _tutTargetObjects.Count; i++)
			{
				Destroy( _tutTargetObjects[i]);
			}
			
			_tutTargetObjects.Clear();
		}
	}
}
