using System;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Часть постройки: её уровень (улучшение) и прочность. Новая часть (поставленная в режиме строительства)
    /// сообщает о себе обучению (OnTutorBuild), как и улучшение.
    /// Build поднимает уровень и показывает его модель, Remove разрушает часть.
    /// </summary>
    [RequireComponent(typeof(Stability))]
    public class BuildUnit : MonoBehaviour, IRemovable
    {
        public static Action OnTutorBuild = () => { };

        [SerializeField] private int _level;
        [SerializeField] private BuildLevel[] _levels = new BuildLevel[0];

        private Stability _stability;

        private void Awake()
        {
            _stability = GetComponent<Stability>();
            OnTutorBuild();
        }

        public int GetLevel()
        {
            return _level;
        }

        public Stability GetStabilityUnit()
        {
            return _stability;
        }

        public float GetStability()
        {
            return _stability.GetStability();
        }

        public void Build()
        {
            _level++;

            for (int i = 0; i < _levels.Length; i++)
            {
                _levels[i].SetBuildBody(i == _level);
            }

            OnTutorBuild();
        }

        public void Remove()
        {
            GetComponent<Destroying>().Destroy();
        }
    }
}
