/*
 * Tracks the player's quest progress on top of a persisted QuestContainer. After state is set, it
 * rebuilds runtime Quest objects from the quest, condition and requirement definitions, adds a
 * persisted record (keyed by the hashed quest id) for each quest that lacks one, and lowers stored
 * start counters that exceed current statistics. GetActiveQuests checks requirements against
 * energy, buildings, level and other quests, and takes each quest it returns, which snapshots
 * per-condition baselines. CheckQuestCompleted compares statistic totals minus those baselines
 * with each condition's target. Quest flag changes go through SetQuestState, which raises events
 * and the parameter callback; CollectReward grants rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;
using UnityEngine;
using Items = ConcreteSharedLogic.src.Items;
namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// State holds the persisted per-quest records, while _allQuests is the runtime list built from
    /// definitions; the two are joined only by hashing Quest.QuestId with ComputeHash.
    /// </summary>
    public class QuestModule : ModuleBase<QuestContainer>
    {
        /// <summary>
        /// Runtime view of one quest built by SetQuests. QuestId is the raw definition id, and
        /// persisted records store only its hash.
        /// </summary>
        public class Quest
        {
            public string               QuestId;
            public string               QuestIconName;
            public string               QuestKeyName;
            public string               QuestDescriptionKey;
            public bool                 FromStart;
            public Dictionary<string, int> QuestRewardItem;
            public int                  QuestRewardExp;
            public int                  QuestRewardMoney;
            public List<RequireCond>    Requires;
            /// <summary>
            /// Keys are 0, 1, 2… in the order this quest's conditions appear in the condition
            /// definitions, and the same keys index QuestContainerObj.StartCounters.
            /// </summary>
            public Dictionary<int, QuestConditionObj> QuestConditions;
            /// <summary>
            /// When set, completing the quest makes SetQuestState call CollectReward at once.
            /// </summary>
            public bool                 AutoReward;
        }

        /// <summary>
        /// StartCounter has no case in SetQuestState or GetQuestState, so passing it to either
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public enum QuestParameterType
        {
            IsCompleted,
            IsRewardTaken,
            IsTracked,
            IsTaken,
            IsSeen,
            StartCounter
        }

        public class QuestConditionObj
        {
            public ActionType       Type;
            public string           ActionString;
            public string           ConditionInfo;
            public string           ConditionHelpInfo;
            /// <summary>
            /// A condition's progress is the sum of statistic counts for Type over every id here;
            /// an empty array always yields 0.
            /// </summary>
            public string[]         ItemIds;
            public string           IconName;
            /// <summary>
            /// Required increase of the statistic sum over the quest's start counter for this
            /// condition.
            /// </summary>
            public int              Counter;
        }

        public class RequireCond
        {
            public ActionType       RequiresType;
            public ConfigUtils.CompareType CompareType;
            /// <summary>
            /// Parsed as an int for PlayerEnergy, Buildings and PlayerLevel, and treated as a raw
            /// quest id for QuestComplete.
            /// </summary>
            public string           Reqirement;
        }

        /// <summary>
        /// Definition lists loaded in SetQuests; CollectReward reads reward values from
        /// _allQuestConfigs rather than from Quest.
        /// </summary>
        private List<Items.QuestConfig>              _allQuestConfigs;
        private List<Items.QuestConditionsConfig>    _allConditionsConfigs;
        private List<Items.QuestRequiresConfig>      _allQuestRequiresConfigs;
        /// <summary>
        /// Null until AfterSetState runs SetQuests, so GetQuestByID, GetActiveQuests and
        /// FixNegativeConditionCountersDelta depend on that having happened.
        /// </summary>
        private List<Quest>                          _allQuests;
     
        private EnergyModule    _energyModul;
        private BuildModule     _buildModul;
        private ExperienceModule _expModul;
        private RaftTravelModule _travelModule;
        private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;
        private StatisticModule _statsModule;

        /// <summary>
        /// Events start with an empty handler so they can be raised without a null check;
        /// onParameterQuestUpdated has no default and is null-checked in OnQuestStateUpdated.
        /// </summary>
        public event Action<Quest> OnQuestCompleted = q => { };
        public event Action<Quest> OnQuestTaked = q => { };
        public event Action<Quest> OnQuestRewardTaken = q => { };
        public Action<QuestParameterType, string, bool> onParameterQuestUpdated;

       
        /// <summary>
        /// Dependencies are resolved once here; other modules such as inventory, mail and money are
        /// fetched on each use.
        /// </summary>
        public QuestModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
            _energyModul = sharedLogic.Get<EnergyModule>();
            _buildModul = sharedLogic.Get<BuildModule>();
            _expModul = sharedLogic.Get<ExperienceModule>();
            _travelModule = sharedLogic.Get<RaftTravelModule>();
            _randomIslandsGeneratorModule = sharedLogic.Get<RandomIslandsGeneratorModule>();
            _statsModule = sharedLogic.Get<StatisticModule>();
        }

        /// <summary>
        /// Appends a record with completion, reward and tracking flags false and no start counters.
        /// It does not check for duplicates, so SetQuests checks for an existing record first.
        /// </summary>
        [SharedLogicCommand]
        private void AddQuest(Quest quest)
        {
            var questId = quest.QuestId.ComputeHash();
            State.AllQuests.Add(new QuestContainerObj
            {
                QuestId         = questId,
                IsRewardTaken   = false,
                IsCompleted     = false,
                IsTracked       = false,
                StartCounters   = new Dictionary<int, int>()
            });
        }

        /// <summary>
        /// Linear scan over runtime quests by raw id; returns null when none matches.
        /// </summary>
        internal Quest GetQuestByID(string questId)
        {
            for (var i = 0; i != _allQuests.Count; i++)
            {
                var quest = _allQuests[i];
                if (quest.QuestId == questId)
                {
                    return quest;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the persisted record by hash; First throws InvalidOperationException when no
        /// record exists. Events and analytics fire only on a false-to-true change, but the flag is
        /// always assigned and the parameter callback is always invoked.
        /// </summary>
        [SharedLogicCommand]
        public void SetQuestState(QuestParameterType type, string questId, bool state = false)
        {
            var questiIdHash = questId.ComputeHash();
            var targetQuest = State.AllQuests.First(x => x.QuestId == questiIdHash);

            switch (type)
            {
                case QuestParameterType.IsCompleted:
                    var quest = GetQuestByID(questId);
                    // Compares against the stored flag before it is overwritten, so repeated
                    // completion calls do not raise OnQuestCompleted again.
                    if (state && !targetQuest.IsCompleted)
                    {
                        OnQuestCompleted(quest);
                        Anal.AnalManager.OnQuestDone(questId, SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                    }
                    targetQuest.IsCompleted = state;

                    // IsCompleted is already stored by this point, so CollectReward passes its
                    // completion check. Without AutoReward, every other quest is untracked and
                    // this quest keeps its own tracking flag.
                    if (state && quest.AutoReward)
                        CollectReward(questId);
                    else if (state && !quest.AutoReward)
                        for (var i = 0; i < State.AllQuests.Count; i++)
                        {
                            var questContainer = State.AllQuests[i];
                            if(questContainer.QuestId != questiIdHash)
                                questContainer.IsTracked = false;
                        }
                    break;
                case QuestParameterType.IsRewardTaken:
                    quest                       = GetQuestByID(questId);
                    if (state && !targetQuest.IsRewardTaken)
                    {
                        OnQuestRewardTaken(quest);
                    }
                    targetQuest.IsRewardTaken   = state;
                    
                    // Taking the reward of a tracked quest recurses with the default state false,
                    // which clears IsTracked on every record.
                    if (targetQuest.IsTracked)
                    {
                        if(state)
                            SetQuestState(QuestParameterType.IsTracked, questId);
                    }

                    break;
                case QuestParameterType.IsTracked:
                    // Tracking is exclusive: all records are cleared before the target is set,
                    // which keeps at most one quest tracked.
                    for (var i = 0; i < State.AllQuests.Count; i++)
                    {
                        var q = State.AllQuests[i];
                        q.IsTracked = false;
                    }
                    targetQuest.IsTracked  = state;
                    break;
                case QuestParameterType.IsTaken:
                    quest             = GetQuestByID(questId);
                    if (state && !targetQuest.IsTaken)
                    {
                        OnQuestTaked(quest);
                    }
                    // Analytics for taking a quest is sent only on the first take, mirroring the
                    // event check above.
                    if (!targetQuest.IsTaken)
                    {
                        if(state)
                            Anal.AnalManager.OnQuestTaken(questId, SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                    }
                    targetQuest.IsTaken       = state;
                    break;
                case QuestParameterType.IsSeen:
                    targetQuest.IsSeen        = state;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            // Also runs for nested calls, so taking a tracked quest's reward reports IsTracked
            // false before IsRewardTaken true.
            OnQuestStateUpdated(type, questId, state);
        }
        
        private void OnQuestStateUpdated(QuestParameterType type, string questId, bool value)
        {
            if (onParameterQuestUpdated == null) return;
            
            onParameterQuestUpdated.Invoke(type, questId, value); 
        } 

        /// <summary>
        /// Same hashed lookup as SetQuestState; throws when the quest has no record.
        /// </summary>
        public bool GetQuestState(QuestParameterType type, string questId)
        {
            var questiIdHash = questId.ComputeHash();
            var targetQuest = State.AllQuests.First(x => x.QuestId == questiIdHash);

            switch (type)
            {
                case QuestParameterType.IsCompleted:
                    return targetQuest.IsCompleted;
                case QuestParameterType.IsRewardTaken:
                    return targetQuest.IsRewardTaken;
                case QuestParameterType.IsTracked:
                    return targetQuest.IsTracked;
                case QuestParameterType.IsTaken:
                    return targetQuest.IsTaken;
                case QuestParameterType.IsSeen:
                    return targetQuest.IsSeen;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Returns 0 for a condition with no stored baseline, for example before the quest is
        /// taken.
        /// </summary>
        public int GetQuestStartCounters(string questId, int conditionId)
        {
            var questiIdHash = questId.ComputeHash();
            var targetQuest = State.AllQuests.First(x => x.QuestId == questiIdHash);

            int startCounter;
            return targetQuest.StartCounters.TryGetValue(conditionId, out startCounter) ? startCounter : 0;
        }

        /// <summary>
        /// Each condition counts as met when current sum minus baseline reaches Counter; e.g.
        /// baseline 3, current 8, Counter 5 gives 8 - 3 = 5, which is met. A quest with no
        /// conditions passes at once because 0 equals 0.
        /// </summary>
        public bool CheckQuestCompleted(Quest quest)
        {
            var selectConditions = 0;
            foreach (var q in quest.QuestConditions)
            {
                var counter = ComputeQuestStatisticConditionCounter(q.Value);
                if (counter - GetQuestStartCounters(quest.QuestId, q.Key) >= q.Value.Counter)
                {
                    selectConditions++;
                }
            }
            
            if (selectConditions != quest.QuestConditions.Count)
                return false;
            
            // Runs every time all conditions hold, even for a quest already completed; the
            // completion event fires only on the first change.
            SetQuestState(QuestParameterType.IsCompleted, quest.QuestId,true);

            return true;
        }

        /// <summary>
        /// Quests whose reward is taken are skipped. A quest is returned if every requirement holds
        /// (none counts as all) or it is already taken, and each returned quest is also taken.
        /// </summary>
        public List<Quest> GetActiveQuests()
        {
            var activeQuests = new List<Quest>();
            foreach (var q in _allQuests)
            {
                if (GetQuestState(QuestParameterType.IsRewardTaken, q.QuestId)) continue;
                
                var selectedRequires = 0;
                foreach (var require in q.Requires)
                {
                    // Increments only when the requirement check returns true, so the count equals
                    // the number of satisfied requirements.
                    selectedRequires = !CheckRequiresByType(require.RequiresType, require.CompareType, require.Reqirement) ? selectedRequires : ++selectedRequires;
                }

                if (selectedRequires == q.Requires.Count 
                    || GetQuestState(QuestParameterType.IsTaken, q.QuestId))
                {       
                    activeQuests.Add(q);
                    // TakeQuest acts only when the quest is not yet taken, so repeated calls leave
                    // baselines unchanged.
                    TakeQuest(q);
                }
            }

            return activeQuests;
        }

        /// <summary>
        /// Finds the first tracked record and then maps its hash back to a runtime quest by hashing
        /// every definition id. Returns null when nothing is tracked or no definition matches.
        /// </summary>
        public Quest GetTrackedQuest()
        {
            if(State.AllQuests == null)
                return null;
            
            QuestContainerObj questT = null;
            
            for (var i = 0; i < State.AllQuests.Count; i++)
            {
                var quest = State.AllQuests[i];
                if (quest.IsTracked)
                {
                    questT = quest;
                    break;
                }
            }

            if (questT == null || _allQuests == null) return null;

            for (var i = 0; i < _allQuests.Count; i++)
            {
                var q = _allQuests[i];
                var questiIdHash = q.QuestId.ComputeHash();
                if (questiIdHash == questT.QuestId)
                {
                    return q;
                }
            }

            return null;
        }

        /// <summary>
        /// Overwrites only an existing baseline; an unknown condition key is ignored.
        /// </summary>
        private void ModifyQuestStartCounters(string questId, int conditionId, int counter)
        {
            var questiIdHash = questId.ComputeHash();
            var startCounters = State.AllQuests.First(x => x.QuestId == questiIdHash).StartCounters;
            
            if (startCounters.ContainsKey(conditionId))
            {
                startCounters[conditionId]  = counter;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the condition key already has a baseline.
        /// </summary>
        private void SetQuestStartCounters(string questId, int conditionId, int counter)
        { 
            var questiIdHash = questId.ComputeHash();
            State.AllQuests.First(x => x.QuestId == questiIdHash).StartCounters.Add(conditionId, counter);
        }

        /// <summary>
        /// With FromStart, each baseline is the current statistic sum, so only progress after
        /// taking counts; otherwise the baseline is 0 and earlier progress counts. E.g. a statistic
        /// of 12 and a Counter of 10 needs 22 with FromStart but is already met without it.
        /// </summary>
        private void TakeQuest(Quest quest)
        {
            if (!GetQuestState(QuestParameterType.IsTaken, quest.QuestId))
            {
                SetQuestState(QuestParameterType.IsTaken, quest.QuestId,true);

                if (quest.FromStart)
                {
                    foreach (var condition in quest.QuestConditions)
                    {
                        var counter = 0;
                        // Same summation as ComputeQuestStatisticConditionCounter.
                        for (int i = 0; i < condition.Value.ItemIds.Length; i++)
                            counter += _statsModule.GetStatisticCount(condition.Value.Type, condition.Value.ItemIds[i]);
                        SetQuestStartCounters(quest.QuestId, condition.Key, counter);
                    }
                }
                else
                {
                    foreach (var condition in quest.QuestConditions)
                    {
                        SetQuestStartCounters(quest.QuestId, condition.Key, 0);
                    }
                }
            }
        }

        /// <summary>
        /// int.Parse throws FormatException for non-numeric requirements. Buildings ignores
        /// compareType and only checks that some container has that BuildID. OpenRegion and
        /// SessionCount always return false, so quests requiring them become active only once
        /// taken.
        /// </summary>
        private bool CheckRequiresByType(ActionType conditionType, ConfigUtils.CompareType compareType, string counter)
        {
            switch (conditionType)
            {
                case ActionType.PlayerEnergy:
                    return  ConfigUtils.CompareByType(compareType, _energyModul.GetCurrentEnergy(), int.Parse(counter));
                case ActionType.Buildings:
                    var buildingContainers = _buildModul.GetContainers().ToList();
                    return  buildingContainers.Exists(x => x.BuildID == int.Parse(counter));
                case ActionType.PlayerLevel:
                    return ConfigUtils.CompareByType(compareType, _expModul.GetLvl(), int.Parse(counter));
                case ActionType.OpenRegion:
                    return false;
                case ActionType.SessionCount:
                    return false;
                case ActionType.QuestComplete:
                    // True only when the referenced quest has a record whose reward is taken; a
                    // missing record gives null and thus false.
                    var questiIdHash = counter.ComputeHash();
                    var finishedQuest = State.AllQuests.FirstOrDefault(x => x.QuestId == questiIdHash)?.IsRewardTaken;
                    return finishedQuest != null && finishedQuest.Value;
                default:
                    throw new Exception("Condition Type is not valid!");
            }
        }

        /// <summary>
        /// Rebuilds the runtime list on every call. Enum.Parse throws ArgumentException for an
        /// action or compare type name not in the enum.
        /// </summary>
        private void SetQuests()
        {
            _allQuestConfigs                = Items.Definitions.GetAll<Items.QuestConfig>();
            _allConditionsConfigs           = Items.Definitions.GetAll<Items.QuestConditionsConfig>();
            _allQuestRequiresConfigs        = Items.Definitions.GetAll<Items.QuestRequiresConfig>();

            _allQuests                      = new List<Quest>();
            foreach (var qc in _allQuestConfigs)
            {
                var quest = new Quest
                {
                    QuestId                 = qc.Id,
                    QuestIconName           = qc.QuestIconName,
                    QuestKeyName            = qc.GetNameKey(),
                    QuestDescriptionKey     = qc.GetDescriptionKey(),
                    FromStart               = qc.FromStart,
                    AutoReward              = qc.AutoReward,
                };
                // Restarts for each quest so condition keys line up with the StartCounters keys
                // stored for that quest.
                var counter                 = 0;
                quest.QuestConditions       = new Dictionary<int, QuestConditionObj>();
                foreach (var qcd in _allConditionsConfigs)
                {
                    if(qcd.QuestId != qc.Id) continue;
                    var questCondition = new QuestConditionObj
                    {
                        Type                = (ActionType)Enum.Parse(typeof(ActionType),qcd.ActionType),
                        ActionString        = qcd.ActionString,
                        ConditionHelpInfo   = qcd.ConditionHelpInfo,
                        ConditionInfo       = qcd.ConditionInfo,
                        ItemIds             = qcd.ItemIds,
                        Counter             = qcd.Counter,
                        IconName            = qcd.IconId,
                    };
                    quest.QuestConditions.Add(counter, questCondition);
                    counter++;
                }

                quest.Requires              = new List<RequireCond>();
                foreach (var qr in _allQuestRequiresConfigs)
                {
                    if (qr.QuestId != qc.Id) continue;
                    var requiresCondition = new RequireCond()
                    {
                        RequiresType = (ActionType)Enum.Parse(typeof(ActionType), qr.QuestRequiresType),
                        CompareType  = (ConfigUtils.CompareType)Enum.Parse(typeof(ConfigUtils.CompareType), qr.CompareType),
                        Reqirement   = qr.Requirement,
                    };
                    quest.Requires.Add(requiresCondition);
                }

                quest.QuestRewardExp        = qc.QuestRewardExp;
                quest.QuestRewardMoney      = qc.QuestRewardMoney;
                quest.QuestRewardItem       = qc.QuestRewardItem;

                _allQuests.Add(quest);

                var questiIdHash            = quest.QuestId.ComputeHash();
                // Existing records keep their saved progress. Records with no matching definition
                // are left in state untouched.
                if (!State.AllQuests.Exists(x => x.QuestId == questiIdHash))
                {
                    AddQuest(quest);
                }
            }
        }


        /// <summary>
        /// Fix negative condition counter deltas
        /// </summary>
        private void FixNegativeConditionCountersDelta()
        {
            // Only taken quests with a record are checked. When the statistic sum has dropped
            // below the baseline (baseline 10, current 7, delta -3), the baseline is lowered to 7
            // so the delta becomes 0 instead of staying negative.
            for (var i = 0; i != _allQuests.Count; i++)
            {
                var quest = _allQuests[i];
                var questiIdHash = quest.QuestId.ComputeHash();
                if (!State.AllQuests.Any(x => x.QuestId == questiIdHash)) continue;
                
                if (!GetQuestState(QuestParameterType.IsTaken, quest.QuestId)) continue;
                
                foreach (var conditon in quest.QuestConditions)
                {
                    var conditionCounter = ComputeQuestStatisticConditionCounter(conditon.Value);
                    var questStartCounter =  GetQuestStartCounters(quest.QuestId, conditon.Key);
                    if (conditionCounter - questStartCounter < 0)
                    {
                        ModifyQuestStartCounters(quest.QuestId, conditon.Key, conditionCounter);
                    }
                }
            }
        }

        /// <summary>
        /// Sums statistic counts of the condition's type over all its item ids; an empty ItemIds
        /// gives 0.
        /// </summary>
        private int ComputeQuestStatisticConditionCounter(QuestConditionObj condition)
        {
            var count = 0;
            for (int i = 0; i < condition.ItemIds.Length; i++)
                count += _statsModule.GetStatisticCount(condition.Type, condition.ItemIds[i]);
            return count;
        }
        
        /// <summary>
        /// Starts with no records; AfterSetState then fills them through SetQuests.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new QuestContainer
            {
                AllQuests                   = new List<QuestContainerObj>()
            };
        }

        /// <summary>
        /// SetQuests must run first because the counter fix reads _allQuests and the records it
        /// creates.
        /// </summary>
        protected override void AfterSetState()
        {
            SetQuests();
            FixNegativeConditionCountersDelta();
        }

        /// <summary>
        /// Reads rewards from the quest definition; First throws InvalidOperationException for an
        /// unknown id. A quest that is not completed only logs a warning and grants nothing.
        /// </summary>
        public void CollectReward(string questQuestId)
        {
            var targetQuest = _allQuestConfigs.First(c => c.Id == questQuestId);

            if (!GetQuestState(QuestParameterType.IsCompleted, questQuestId))
            {
                Debug.LogWarning("Try to get reawt from not completed quest");
                return;
            }

            foreach (var reward in targetQuest.QuestRewardItem)
            {
                var count       = reward.Value;
                var added       = SharedLogic.Get<PlayerInventoryModule>().Add(reward.Key, reward.Value);
                // Whatever the inventory does not accept goes to mail; e.g. a reward of 10 with 6
                // added sends 4 to mail.
                if (added < count)
                    SharedLogic.Get<MailStorageModule>().AddItem(reward.Key, count - added, targetQuest.Id, false, 2592000L);
            }

            SharedLogic.Get<ExperienceModule>().AddExp(targetQuest.QuestRewardExp);
            SharedLogic.Get<MoneyModule>().AddMoney((uint)targetQuest.QuestRewardMoney);

            // Marking the reward taken already untracks a tracked quest; the second call clears
            // tracking on every record in all cases.
            SetQuestState(QuestParameterType.IsRewardTaken, questQuestId, true);
            SetQuestState(QuestParameterType.IsTracked, questQuestId, false);
        }
        
    }

    /// <summary>
    /// Serialized with MessagePack by integer keys 0 to 3, so the keys, not the field names, define
    /// the stored layout.
    /// </summary>
    [MessagePackObject]
    public class RaftTravelPositions
    {
        [Key(0)] public string From;
        [Key(1)] public string To;
        [Key(2)] public long   StartTime;
        [Key(3)] public bool   IsFastTravel;
    }

}
