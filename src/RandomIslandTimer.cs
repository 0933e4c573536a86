using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;

using TMPro;

using UnityEngine;

/// <summary>
/// Shows a countdown for the island this object belongs to. Enabling spawns a timer label on the
/// map UI and starts a coroutine that refreshes it from the random-islands module, and disabling
/// destroys the label and stops the coroutine.
/// </summary>
public class RandomIslandTimer : MonoBehaviour {
    [SerializeField] GameObject _timerPrefab;
    [SerializeField] Vector3 _timerOffsetPos;

    TextMeshProUGUI _currentText;
    GameObject _currentTimer;
    string _currentIsland;

    RandomIslandsGeneratorModule _randomIslandsGeneratorModule;

    void OnEnable() {
        var islandName = GetComponentInParent<AreaIsland>();

        _currentTimer = Instantiate(_timerPrefab, GlobalMapUI.Instance.GetOnMapUiTransform(), false);
        _currentTimer.transform.SetAsFirstSibling();
        _currentText = _currentTimer.GetComponent<OnIslandTimer>().Initialize(transform, islandName, _timerOffsetPos);

        _randomIslandsGeneratorModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();

        _currentIsland = islandName.nameKey;
        StartCoroutine(ShowTimer());
    }

    void OnDisable() {
        DestroyImmediate(_currentTimer);
        StopAllCoroutines();
    }

    System.Collections.IEnumerator ShowTimer() {
        int timeLeft;
        while (true) {
            timeLeft = _randomIslandsGeneratorModule.GetTimeLeft(_currentIsland);
            if (timeLeft <= 0) {
                timeLeft = 0;
            }
            // Formats seconds as hours, minutes and seconds, so 3725 becomes 01:02:05. Hours do
            // not wrap, so 90000 shows 25:00:00.
            _currentText.text = $"{timeLeft / 60 / 60:00}:{timeLeft / 60 % 60:00}:{timeLeft % 60:00}";
            // Refreshes ten times a second until the component is disabled.
            yield return new WaitForSeconds(0.1f);
        }
    }
}
