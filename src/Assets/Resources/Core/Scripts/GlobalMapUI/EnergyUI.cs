/*
 * Coroutine loop that, about every 0.1 seconds and after a frame has ended, copies the energy
 * count, maximum and time to the next unit into the counter, the fill bar and the timer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

	public class EnergyUI : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _counter;

		[SerializeField]
		private TextMeshProUGUI _timeLeft;

		[SerializeField]
		private Image _fillImage;

		private int _timeToNextEnergy;

		private IEnumerator Start()
		{
			while (true)
			{
				yield return new WaitForEndOfFrame();
				_timeToNextEnergy = EnergyManager.instance.GetTimeToEnergy();
				// Formats seconds as mm:ss with minutes wrapped at 60, e.g. 3725 gives 02:05.
				_timeLeft.text = $"{_timeToNextEnergy / 60 % 60:00}:{_timeToNextEnergy % 60:00}";
				// The timer is hidden whenever energy equals its maximum.
				_timeLeft.enabled = EnergyManager.instance.GetEnergyCount() != EnergyManager.instance.GetMaxEnergy();
				_fillImage.fillAmount = (float)EnergyManager.instance.GetEnergyCount() / (float)EnergyManager.instance.GetMaxEnergy();
				_counter.text = $"{EnergyManager.instance.GetEnergyCount()}/{EnergyManager.instance.GetMaxEnergy()}";
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
