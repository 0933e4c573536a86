/*
 * Tracks player experience in a SafeFloat and derives the level from ExperienceDef definitions.
 * AfterSetState builds a level-to-threshold map and caches the current level. Both XP-adding
 * methods then raise OnXPUpdate and run CheckForNewLevel, which compares the new level against the
 * cached one. The map must exist before any level query.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.Modules
{
    public class ExperienceModule : ModuleBase<Experience>
    {
        int _currentLevel;
        List<ExperienceDef> _experience;
        Dictionary<int, int> _lvlToExpMap;

        public System.Action OnXPUpdate = () => { };
        public System.Action OnLevelUp = () => { };
        public ExperienceModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public float GetXP()
        {
            return State.XP.Value;
        }

        /// <summary>
        /// Walks levels upward from 1 and stops at the first level that is missing or whose
        /// threshold exceeds XP, so a gap in level numbers ends the scan. Example: with thresholds
        /// {1:0, 2:100, 3:250} and XP 120, levels 1 and 2 pass and 3 fails, giving 2. The result is
        /// 0 if level 1 is missing or above XP.
        /// </summary>
        public int GetLvl()
        {
            var result = 0;
            for(int i = 1; i < int.MaxValue; i++)
            {
                if (_lvlToExpMap.ContainsKey(i) && _lvlToExpMap[i] <= State.XP.Value)
                {

                    result = i;
                }
                else
                    break;
            }

            return result;
        }

        public bool IsMaxLvl()
        {
            if (_lvlToExpMap.ContainsKey(GetLvl() + 1))
                return false;
            return true;
        }

        public int XpForLevel(int lvl)
        {
            if(!_lvlToExpMap.ContainsKey(lvl))
            {
                throw new System.ArgumentOutOfRangeException("lvl");
            }

            return _lvlToExpMap[lvl];
        }

        /// <summary>
        /// Returns the next level's absolute XP threshold, not the remaining amount, or -1 at max
        /// level.
        /// </summary>
        public int ExpToNextLvl()
        {
            var lvl = GetLvl();

            if(!_lvlToExpMap.ContainsKey(lvl + 1))
            {
                return -1;
            }
            else
            {
                return _lvlToExpMap[lvl + 1];
            }
        }

        /// <summary>
        /// Dictionary.Add throws if two definitions share a Lvl value.
        /// </summary>
        protected override void AfterSetState()
        {
            base.AfterSetState();
            _experience = Definitions.GetAll<ExperienceDef>();
            
            _lvlToExpMap = new Dictionary<int, int>();
            foreach(var exp in _experience)
            {
                _lvlToExpMap.Add(exp.Lvl, exp.XpAbs);
            }

            _currentLevel = GetLvl();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new Experience()
            {
                XP = new SafeFloat()
            };
            State.XP.Value = 0;
        }

        internal void AddXPByReason(int count)
        {
            State.XP.Value += count;
            OnXPUpdate();
            CheckForNewLevel();
        }

        /// <summary>
        /// XP is ignored once no next level exists.
        /// </summary>
        [SharedLogicCommand]
        internal void AddExp(int counter)
        {
            if (ExpToNextLvl() == -1)
                return;

            State.XP.Value += counter;
            OnXPUpdate();
            CheckForNewLevel();
        }

        /// <summary>
        /// Raises OnLevelUp once per level gained: going from 2 to 4 fires it twice. Any level
        /// change also resets PlayerStatsModule.
        /// </summary>
        void CheckForNewLevel()
        {
            var lvl = GetLvl();
            if(lvl != _currentLevel)
            {
                for(var i = 0;i < lvl - _currentLevel; i++)
                {
                    OnLevelUp();
                }
                SharedLogic.Get<PlayerStatsModule>().Reset();
                _currentLevel = lvl;
            }
        }
    }
}
