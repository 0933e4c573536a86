/*
 * Connects the player object to the shared-logic PlayerStatsModule: health, hunger and thirst are
 * read and changed through the module, and its die, starve and dehydrate callbacks are re-raised
 * as UnityEvents. Module callbacks are subscribed in OnEnable and removed in OnDisable. Death is
 * handled once: Die sets a flag, closes the UI, records the death position, saves, shows the death
 * popup and disables StatsTicker. Each frame it also feeds equipment speed stats into the
 * Animator.
 */
using Anal;
using Core.Environments;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.YesNoDialog;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Core.Stats
{
    using ConcreteSharedLogic.Modules;
    public class SharedLogicPlayerStats: MonoBehaviour, IStatsable
    {

        /// <summary>
        /// Raised from the module callbacks below, so scene listeners react to shared-logic events
        /// without referencing the module.
        /// </summary>
        public UnityEvent OnDie;
        public UnityEvent OnStarved;
        public UnityEvent OnDehydrated;

        private PlayerStatsModule _statsModule;
        private ExperienceModule _expModule;

        private Animator _animator;
        private EquipmentModule _equipmodule;

        private bool _isDied = false;

        [SerializeField] private float _characterMoverCoef=1;
        private float MagicKoeffForSpeed = 20;

        private void Start()
        {
            // _equipmodule is only assigned here, so Update depends on Start having run; Unity
            // calls Start before the first Update.
            _equipmodule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
            
            _animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            // Modules are fetched here rather than in Start because Unity calls OnEnable before
            // Start, and the subscriptions below need them immediately.
            _statsModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>();

            _expModule = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
            _expModule.OnLevelUp += OnLvlUp;
            _statsModule.OnDie += Die;
            _statsModule.OnStarved += Starved;
            _statsModule.OnDehydrated += Dehydrated;
        }

        /// <summary>
        /// Sends the new level and the current money amount to AnalManager each time
        /// ExperienceModule raises OnLevelUp.
        /// </summary>
        private void OnLvlUp()
        {
            AnalManager.PushLvlUp(UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),
                UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModule>()
                    .GetMoneyAmount());
        }

        private void OnDisable()
        {
            _expModule.OnLevelUp -= OnLvlUp;
            _statsModule.OnDie -= Die;
            _statsModule.OnStarved -= Starved;
            _statsModule.OnDehydrated -= Dehydrated;
        }

        [ContextMenu("Die50")]
        private void Damage()
        {
            // Editor context-menu helper that sends 50 damage with a null sender, so no mob lookup
            // or death report is made.
            ProceedDamage(50, null);
        }

        [ContextMenu("Add1000")]
        private void Add1000Exp()
        {
        }


        /// <summary>
        /// Damage reaches the module only while _isDied is false; when the module's ProceedDamage
        /// returns true and the sender is tagged Enemy, AnalManager.PlayerDied gets the level, the
        /// mob id ("Undefined" if the sender has no IslandMob) and the current scene.
        /// </summary>
        public void ProceedDamage(float value, GameObject sender)
        {
            if (_isDied == false &&
                _statsModule.ProceedDamage(value))
            {
                if (sender != null && sender.CompareTag("Enemy"))
                {
                    IslandMob mob = sender.GetComponent<IslandMob>();
                    AnalManager.PlayerDied(
                        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>()
                            .GetLvl(),
                        mob ? mob.GetMobId() : "Undefined",
                        SceneNames.CurrentScene);
                }
            }
        }


        public void AddHunger(float value)
        {
            _statsModule.AddHunger(value);
        }

        public void AddThirst(float value)
        {
             _statsModule.AddThirst(value);
        }

        public void ResetStats()
        {
            _statsModule.Reset();
        }

        public float GetHealth()
        {
            return _statsModule.GetHealth();
        }

        public float GetHunger()
        {
            return _statsModule.GetHunger();
        }

        public float GetThirst()
        {
            return _statsModule.GetThirst();
        }

        public bool IsDied()
        {
            return _isDied;
        }

        private void Die()
        {
            // The flag makes repeated OnDie callbacks from the module run the death sequence only
            // once.
            if (_isDied)
                return;
            
            _isDied = true;
            OnDie.Invoke();

            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.CloseAll();

            UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>()
                .RegisterDeath(SharedVector3.FromVector(transform.position));
            YesNoDialog.DestroyCurrent();
            // Saving after RegisterDeath makes the stored state include the recorded death
            // position.
            UnitySharedLogic.Instance.Save();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<DeadPopUp>().Show();
            // Stops hunger, thirst and starvation ticking after death; GetComponent expects
            // StatsTicker on the same object.
            GetComponent<StatsTicker>().enabled = false;
        }

        private void Dehydrated()
        {
            OnDehydrated.Invoke();
        }

        private void Starved()
        {
            OnStarved.Invoke();
        }

        private void Update()
        {
            // Move speed is the equipment speed stat times _characterMoverCoef divided by 20; with
            // coefficient 1 and a speed stat of 40 the parameter is 2.
            _animator.SetFloat(AnimatorHashes.MoveSpeed, _characterMoverCoef*_equipmodule.GetPlayerSpeedStat()/MagicKoeffForSpeed);
            _animator.SetFloat(AnimatorHashes.AttackSpeed, (_equipmodule.GetAttackSpeedStat()));
        }
    }
}
