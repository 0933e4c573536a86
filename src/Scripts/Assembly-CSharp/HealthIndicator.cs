/*
 * Draws the player's health as a bar out of 100, with a trailing damage bar and floating change
 * labels. OnEnable subscribes to the health-changed and level-up events and sets every value to
 * the current health. OnHealthChanged records the new target, sets the heal bar at once and shows
 * a pooled +/- label. Update eases the front bar toward the target. Once that easing has run past
 * 0.25 s, it eases the background bar too.
 */
using CustomInput;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using TMPro;

public class HealthIndicator : MonoBehaviour
{
    [SerializeField] private Image _healthImage;
    [SerializeField] private Image _damageImage;
    [SerializeField] private Image _healImage;
    [SerializeField] private TextMeshProUGUI _healthLabel;
    [SerializeField] private GameObject _healthCounterObj;

    /// <summary>
    /// Change labels are pooled: an inactive one is reused before a new one is created.
    /// </summary>
    private List<GameObject> _countObjPool;

    private float _oldHealth;
    private float _healthTarget;
    private float _healthTransition;
    private float _backgroundTransition;
    private float _startTransitionTimer;
    private float _healthWidth;

    private PlayerStatsModule _stats;

    private IEnumerator _showHealthCoroutine;

    void Start()
    {
        _healthWidth = _healthImage.rectTransform.rect.width;
        _startTransitionTimer = 0f;
        _countObjPool = new List<GameObject>();
    }

    private void OnEnable()
    {
        _stats = UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>();
        _stats.OnHealthChanged += OnHealthChanged;
        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().OnLevelUp += OnHealthChanged;
        _healthTarget = _stats.GetHealth();
        _healthLabel.text = SimpleUI.IntToStringCacher.GetString(_healthTarget);
        // Fill amounts divide by 100, so 75 health fills three quarters.
        _healthImage.fillAmount = _healthTarget / 100;
        _healImage.fillAmount = _healthTarget / 100;
        _oldHealth = _healthTarget;
        _healthTransition = _healthTarget;
        _backgroundTransition = _healthTarget;
    }

    private void OnDisable()
    {
        _stats.OnHealthChanged -= OnHealthChanged;
        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().OnLevelUp -= OnHealthChanged;
    }

    private void OnHealthChanged()
    {
        _oldHealth = _healthTarget;
        _healthTarget = _stats.GetHealth();
        // Returns early when health has not changed, for example a level-up that leaves health the
        // same.
        if (_oldHealth - _healthTarget == 0)
        {
            return;
        }

        // The heal bar jumps to the new value at once, while the front bar eases toward it in
        // Update.
        _healImage.fillAmount = _healthTarget / 100;

        GameObject go;
        if (!_countObjPool.Exists(x => !x.activeInHierarchy))
        {
            go = Instantiate(_healthCounterObj, _healthImage.transform, false);
            _countObjPool.Add(go);
        }
        else
        {
            go = _countObjPool.Find(x => !x.activeInHierarchy);
            go.SetActive(true);
        }

        // The label is placed at the front bar's currently displayed value, not the new target.
        // With a width of 200 and a displayed 60, it sits at x = 120.
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(_healthWidth * (_healthTransition / 100), go.GetComponent<RectTransform>().anchoredPosition.y);
        // A gain shows in green with a plus sign and a loss in orange. The cast truncates, so a
        // change of 12.7 shows as 12.
        var damageValue = _healthTarget - _oldHealth > 0  
            ? $"<color=#22E7A2>+{(int)(_healthTarget - _oldHealth)}" 
            : $"<color=#FEAE4E>{(int)(_healthTarget - _oldHealth)}";
        go.GetComponent<FadeOutText>().ShowAndFadeText(damageValue);

        // Resetting the timer holds the background bar until the front bar has eased for another
        // 0.25 s.
        _startTransitionTimer = 0;
    }

    private void Update()
    {
        _healthLabel.text = SimpleUI.IntToStringCacher.GetString(_healthTarget);
        _damageImage.fillAmount = _backgroundTransition / 100;

        if (_startTransitionTimer > 0.25f)
        {
            // Lerping by 5*deltaTime closes that fraction of the remaining gap each frame, which
            // gives an exponential ease.
            _backgroundTransition = Mathf.Lerp(_backgroundTransition, _healthTarget, 5 * Time.deltaTime);
        }

        // Within 0.01 the front bar counts as arrived, and the timer stops growing.
        if (Math.Abs(_healthTransition - _healthTarget) < 0.01f)
        {
            return;
        }

        _startTransitionTimer += Time.deltaTime;
        _healthImage.fillAmount = _healthTransition / 100;
        _healthTransition = Mathf.Lerp(_healthTransition, _healthTarget, 5 * Time.deltaTime);
    }
}
