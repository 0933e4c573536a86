/*
 * Shows the attached image fully opaque when active and at 0.2 alpha otherwise, always with a
 * white tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultImage : MonoBehaviour
{
	public void Init(bool active)
	{
		Image component = GetComponent<Image>();
		if (active)
		{
			component.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			component.color = new Color(1f, 1f, 1f, 0.2f);
		}
	}
}
