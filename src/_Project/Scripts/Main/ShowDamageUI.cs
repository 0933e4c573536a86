/*
 * Flashes an image. Show puts it on top of its siblings, and Update sets alpha to |sin(phase)| as
 * the phase runs from π/2 to π at 6 per second. The image fades from 1 to 0 in about 0.26 s, then
 * deactivates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowDamageUI : MonoBehaviour
{
	private Image _showImage;
	private float _disableTimer;       
	private float _alphaValue;          
	private readonly int _transitionSpeed = 6;

	private void OnEnable()
	{
		_showImage = GetComponent<Image>();
		Show();
	}

	public void Show()
	{
		gameObject.transform.SetAsLastSibling();
		_disableTimer = (float)Math.PI;
		_alphaValue = (float)(Math.PI / 2);
		_showImage.color = new Color(_showImage.color.r, _showImage.color.g, _showImage.color.b, 0);
		gameObject.SetActive(true);
	}

	private void Update ()
	{
		_showImage.color = new Color(_showImage.color.r, _showImage.color.g, _showImage.color.b, Mathf.Abs(Mathf.Sin(_alphaValue)));
		_alphaValue += Time.deltaTime * _transitionSpeed;
		if (_alphaValue > _disableTimer)
		{
			gameObject.SetActive(false);
		}
	}
}
