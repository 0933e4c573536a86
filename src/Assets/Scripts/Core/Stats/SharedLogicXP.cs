/*
 * Mirrors ExperienceModule's level and progress into serialized fields and re-raises its XP-update
 * and level-up callbacks as UnityEvents for the UI. It subscribes in OnEnable and calls ChangeXP
 * at once, so the fields are filled before any module event arrives.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Stats
{
    public class SharedLogicXP : MonoBehaviour
    {
        [SerializeField] private float _experience;
        [SerializeField] private float _inherentXP;
        [SerializeField] private int _level;

        public UnityEvent OnXPUpdate;
        public UnityEvent OnLevelUp;

        private ExperienceModule _experienceModule;

        private void OnEnable()
        {
            _experienceModule = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
            _experienceModule.OnXPUpdate += ChangeXP;
            _experienceModule.OnLevelUp += LevelUp;
            
            ChangeXP();
        }

        private void OnDisable()
        {
            _experienceModule.OnXPUpdate -= ChangeXP;
            _experienceModule.OnLevelUp -= LevelUp;
        }

        public void ChangeXP()
        {
            _level = _experienceModule.GetLvl();
            // _experience is the XP earned within the current level and _inherentXP its fraction
            // of the level's span: level start 100, next threshold 300, total XP 150 gives 50 and
            // 50/200 = 0.25; at max level the fraction is fixed at 1.
            _experience = _experienceModule.GetXP() - _experienceModule.XpForLevel(_level);
            int xpToNextLevel = _experienceModule.ExpToNextLvl() - _experienceModule.XpForLevel(_level);
            _inherentXP = _experienceModule.IsMaxLvl() ? 1f : _experience / xpToNextLevel;

            OnXPUpdate.Invoke();
        }

        public void LevelUp()
        {
            OnLevelUp.Invoke();
        }

        [ContextMenu("Give 1000 exp")]
        public void GetAlotExpDebug()
        {
            // Editor context-menu helper; the module's callbacks then update the fields through
            // ChangeXP.
            _experienceModule.AddExp(1000);
        }

        public int GetLevel()
        {
            return _level;
        }

        public float GetInhXP()
        {
            return _inherentXP;
        }

        public float GetXP()
        {
            return _experience;
        }
    }
}
