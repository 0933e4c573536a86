/*
 * Each frame bobs the object along a sine of elapsed time and spins it about the vertical axis at
 * _speed degrees per second.
 */
using UnityEngine;

namespace Tutorial
{
	public class TargetMoverRotator : MonoBehaviour
	{
		[SerializeField]
		private float _height=0.2f;

		[SerializeField]
		private float _speed=5;

		[SerializeField]
		private float _heightSpeed=5;

		void Update()
		{
			var height = Mathf.Sin(Time.time * _heightSpeed) * _height;
			transform.position += Vector3.up * height * Time.deltaTime;
			transform.rotation *= Quaternion.Euler( Vector3.up*Time.deltaTime*_speed);
		}
	}
}
