/*
 * Shows a short-lived enemy health panel for hits reported through the static Notify. Notify
 * writes the hit into the shared _currentInfo record, presets the background bar and pops a
 * floating damage number from a reusable pool. Update reads that record every frame. It either
 * hides the panel and disables all pooled numbers, or eases both bars toward the new health.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class DamageShower : MonoBehaviour
    {
        [SerializeField] private GameObject _container;
        [SerializeField] private float _secondsToShow = 3f;

        [SerializeField] private TextMeshProUGUI _enemyName;
        [SerializeField] private Image _enemyHealth;
        [SerializeField] private Image _backgroundEnemyHealth;
        [SerializeField] private GameObject _fadeOutObject;

        /// <summary>
        /// Assigned in Awake, so the last DamageShower to wake is the one every Notify call writes
        /// to.
        /// </summary>
        private static DamageShower _instance;

        private DamageInfo _currentInfo; 

        /// <summary>
        /// Floating damage numbers kept for reuse; an entry becomes available again once it is
        /// inactive in the hierarchy.
        /// </summary>
        private List<GameObject> _countObjPool = new List<GameObject>();

        private void Awake()
        {
            _instance = this;
            _container.SetActive(false);
            _enemyHealth.fillAmount = 1f;
        }

        public static void Notify(string name, float normalizedHp, float damage, EnemyType typeOfEnemy)
        {
            if (_instance == null)
                return;
            
            _instance._currentInfo.NameOfEnemy = name;
            _instance._currentInfo.TargetNormalizedHp = normalizedHp;
            _instance._currentInfo.DamageDone = damage;
            _instance._currentInfo.TimeStartShow = Time.time;
            _instance._currentInfo.TypeOfEnemy = typeOfEnemy;
            
            // Starts the background bar above the new health by damage/100, so with normalizedHp
            // 0.4 and damage 20 it shows 0.6 and later drains to 0.4.
            _instance._backgroundEnemyHealth.fillAmount = normalizedHp + damage / 100f;
            _instance.ShowDamageCounter((int) damage);
        }

        private void ShowDamageCounter(int damage)
        {
            GameObject fadeOutObject;
            if (!_countObjPool.Exists(x => !x.activeInHierarchy))
            {
                // No inactive entry exists, so a new number is created under the health bar and
                // added to the pool.
                fadeOutObject = Instantiate(_fadeOutObject, _enemyHealth.transform);
                _instance._countObjPool.Add(fadeOutObject);
            }
            else
            {
                fadeOutObject = _instance._countObjPool.Find(x => !x.activeInHierarchy);
                fadeOutObject.SetActive(true);
            }

            // Places the number at the edge of the remaining health and keeps its own y, so a
            // 200-wide bar at 0.4 health puts it at x 80.
            fadeOutObject.GetComponent<RectTransform>().anchoredPosition = 
                new Vector2(_enemyHealth.rectTransform.rect.width * _currentInfo.TargetNormalizedHp, 
                    fadeOutObject.GetComponent<RectTransform>().anchoredPosition.y);

            string damageCount = string.Format("<color=#FEAE4E>-{0}", damage);
            fadeOutObject.GetComponent<FadeOutText>().ShowAndFadeText(damageCount);
        }

        private void DisableCountObjPool()
        {
            for (int i = 0; i != _countObjPool.Count; i++)
            {
                _countObjPool[i].SetActive(false);
            }
        }

        private void Update()
        {
            // The panel hides when more than _secondsToShow seconds have passed since the last
            // Notify, or when the target's health is zero or below.
            if (Time.time - _currentInfo.TimeStartShow > _secondsToShow || _currentInfo.TargetNormalizedHp <= 0f)
            {
                _container.SetActive(false);
                DisableCountObjPool();
                return;
            }
            
            _container.SetActive(true);
            _enemyName.text = _currentInfo.NameOfEnemy;
            _enemyHealth.fillAmount =
                Mathf.Lerp(_enemyHealth.fillAmount, _currentInfo.TargetNormalizedHp, Time.deltaTime * 5f);

            // The background bar waits half a second before draining, so the lost chunk stays
            // visible briefly.
            if (Time.time - _currentInfo.TimeStartShow > 0.5f)
            {
                _backgroundEnemyHealth.fillAmount =
                    Mathf.Lerp(_backgroundEnemyHealth.fillAmount, _currentInfo.TargetNormalizedHp, Time.deltaTime * 5f);
            }
            
            _enemyHealth.color = _currentInfo.TypeOfEnemy == EnemyType.Aggressive
                ? global::SimpleUI.Inventory.RaftColors.Red
                : global::SimpleUI.Inventory.RaftColors.Yellow;


        }
    }
}
