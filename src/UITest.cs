using UnityEngine;

/// <summary>
/// Writes Name and a number into the attached Text, and loads scenes by build index.
/// </summary>
public class UITest : MonoBehaviour{
	public string Name;
	
	public void ChangeValue(float value) {
		GetComponent<UnityEngine.UI.Text>().text = Name + " " + value;
	}

    public void LoadLevel(int levelIndex) {
		Application.LoadLevel(levelIndex);
	}
}
