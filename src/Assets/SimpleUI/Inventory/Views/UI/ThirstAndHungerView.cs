/*
 * Displays the player's thirst and hunger and pulses each number when it changes. Start caches the
 * stats module, the starting values and the thirst text's color. Each frame, Update compares the
 * current values with the cached ones and animates any that changed. It then stores the new values
 * and writes them to the texts. The animation tints the text and scales it up and back with
 * DOTween, then restores the cached color.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace SimpleUI.Inventory
{
    public class ThirstAndHungerView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _thirst;
        [SerializeField] private TextMeshProUGUI _hunger;

        private PlayerStatsModule _playerStats;
        private Color _cachedTextColor;
        private float _cachedThirst;
        private float _cachedHunger;

        public Vector3 ScaleValue = new Vector3(1.3f, 1.3f, 1.3f);

        public float TimeToScale = 0.3f;
        public float TimeToReturnScale = 0.3f;


        private void Start()
        {
            _playerStats = UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>();
            _cachedThirst = _playerStats.GetThirst();
            _cachedHunger = _playerStats.GetHunger();

            // Only the thirst text's color is cached, and it is restored on both texts after their
            // pulse.
            _cachedTextColor = _thirst.color;
        }

        private void DoThings(int comparer, TextMeshProUGUI text)
        {
            // DoThings is only called for a nonzero comparer, so a negative result means the stat
            // dropped. For example, thirst going from 50 to 48 gives a negative CompareTo and
            // turns the text red, while a rise turns it green.
            Color col = comparer <= 0 ? RaftColors.Red : RaftColors.Green;
            text.color = col;

            text.transform.DORestart(true);
            text.transform.DOScale(ScaleValue, TimeToScale).OnComplete(() =>
            {
                text.transform.DOScale(Vector3.one, TimeToReturnScale).OnComplete(() =>
                {
                    // The color is reset only after both the grow and the shrink tweens have
                    // completed.
                    text.color = _cachedTextColor;
                });
            });
        }


        private void Update()
        {
            var currentThirst = _playerStats.GetThirst();
            var currentHunger = _playerStats.GetHunger();

            var comparerThirst = currentThirst.CompareTo(_cachedThirst);
            if (comparerThirst != 0)
            {
                DoThings(comparerThirst, _thirst);
            }

            var comparerHunger = currentHunger.CompareTo(_cachedHunger);
            if (comparerHunger != 0)
            {
                DoThings(comparerHunger, _hunger);
            }

            // The cache is updated after both comparisons so that the next frame compares against
            // this frame's values, and each change triggers a pulse only once.
            _cachedHunger = currentHunger;
            _cachedThirst = currentThirst;

            _thirst.text = IntToStringCacher.GetString(currentThirst);
            _hunger.text = IntToStringCacher.GetString(currentHunger);
        }
    }
}
