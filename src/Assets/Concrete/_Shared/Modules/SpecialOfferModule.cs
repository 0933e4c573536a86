/*
 * Keeps one runtime SpecialOffer entry per SpecialOfferConfig in module state and drives its
 * lifecycle. StartOffer activates an entry and starts its delay, CanShowOffer turns true once the
 * delay has run out, FirstShowOffer marks it shown and restarts the show window, and BuyOffer
 * counts purchases until CanBuyOffer fails and StopOffer resets it. Times are millisecond
 * timestamps from SharedTime while config timers are in seconds, so timers are multiplied by 1000.
 * Every lookup by offer id uses First, which throws InvalidOperationException when no entry or
 * config matches; AfterSetState creates missing entries so configured ids resolve.
 */
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using System.Collections.Generic;
using System.Linq;


namespace ConcreteSharedLogic.Modules
{
    public class SpecialOfferModule : ModuleBase<SpecialOfferObject>
    {
        public SpecialOfferModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        private void AddItem(SpecialOffer offerObj)
        {
            State.SpecialOfferObjets.Add(offerObj);
        }

        public SpecialOffer GetTimerObject(string offerId)
        {
            return State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
        }

        /// <summary>
        /// New entries start with zeroed times and purchase count, and only StartOffer sets
        /// IsActiveOffer to true.
        /// </summary>
        private void AddNewSpecialOffer(SpecialOfferConfig offerConfig)
        {
            var newSpecialOffer = new SpecialOffer()
            {
                OfferId = offerConfig.Id,
                StartTime = 0,
                StartDelayTime = 0,
                BuyCounter = 0,
            };

            AddItem(newSpecialOffer);
        }

        public void StartOffer(string offerId)
        {
            var offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            var specialOfferConfig = Definitions.GetAll<SpecialOfferConfig>().First((x) => { return x.Id == offerId; });

            offerObj.StartDelayTime = SharedTime.GetTimestamp();
            // StartTime here is provisional: it is set to the moment the delay ends, e.g.
            // DelayTimer 60 at time T gives T + 60000, and FirstShowOffer later overwrites it with
            // the actual show time.
            offerObj.StartTime = SharedTime.GetTimestamp() + specialOfferConfig.DelayTimer * 1000;
            offerObj.IsActiveOffer = true;
        }

        public void FirstShowOffer(string offerId)
        {
            var offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            // The show window and the cooldown are measured from this point, not from StartOffer.
            offerObj.StartTime = SharedTime.GetTimestamp();
            offerObj.IsOfferShowed = true;
        }

        public void StopOffer(string offerId)
        {
            var offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            offerObj.BuyCounter = 0;
            offerObj.IsActiveOffer = false;
            offerObj.IsOfferShowed = false;
        }

        public void BuyOffer(string offerId)
        {
            var offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            // The counter rises before the limit check, so the purchase that reaches
            // PossibleBuyCounter is counted and then StopOffer resets it to 0; because CanBuyOffer
            // also needs IsOfferShowed, a purchase made before FirstShowOffer stops the offer at
            // once.
            offerObj.BuyCounter++;

            if (!CanBuyOffer(offerId))
            {
                StopOffer(offerId);
            }
        }

        public int BuyCountLeft(string offerId)
        {
            var offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            var specialOfferConfig = Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);

            return specialOfferConfig.PossibleBuyCounter - offerObj.BuyCounter;
        }

        public bool CanBuyOffer(string offerId)
        {
            var offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            var specialOfferConfig = Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);

            // All three must hold: the offer is active, under its purchase limit, and already
            // shown.
            return IsOfferActive(offerId) && offerObj.BuyCounter < specialOfferConfig.PossibleBuyCounter && offerObj.IsOfferShowed;
        }

        public bool CanShowOffer(string offerId)
        {
            var offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            // Shown offers are excluded, so this is true once per activation until StopOffer
            // clears IsOfferShowed.
            return IsOfferActive(offerId) && GetDelayTimerLeft(offerId) <= 0 && !offerObj.IsOfferShowed;
        }

        public List<string> GetActveOffersIds()
        {
            var list = new List<string>();

            foreach (var specialOffer in State.SpecialOfferObjets)
            {
                // && binds tighter than ||, so an entry with lifeTime -1 is listed even when
                // inactive or out of show time, while any other entry must be active with show
                // time left.
                if (specialOffer.IsActiveOffer && GetShowTimeLeft(specialOffer.OfferId) > 0 || specialOffer.lifeTime == -1)
                {
                    list.Add(specialOffer.OfferId);
                }
            }

            return list;
        }

        public SpecialOffer GetOffer(string offerId)
        {
            return State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
        }

        public bool IsOfferActive(string offerId)
        {
            var offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            return offerObj.IsActiveOffer;
        }

        public long GetCooldownTimeLeft(string offerId)
        {
            SpecialOffer offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            var specialOfferConfig = Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);

            // The cooldown starts where the show window ends (StartTime + Timer seconds) and lasts
            // CooldownTimer seconds.
            return GetTimeLeft(offerObj.StartTime + specialOfferConfig.Timer * 1000, specialOfferConfig.CooldownTimer);
        }

        public long GetShowTimeLeft(string offerId)
        {
            SpecialOffer offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            var specialOfferConfig = Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);

            return GetTimeLeft(offerObj.StartTime, specialOfferConfig.Timer);
        }

        public long GetDelayTimerLeft(string offerId)
        {
            SpecialOffer offerObj = State.SpecialOfferObjets.First((x) => { return x.OfferId == offerId; });
            var specialOfferConfig = Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);

            // A zero DelayTimer means no delay and returns 0 without reading StartDelayTime.
            return specialOfferConfig.DelayTimer == 0 ? 0 : GetTimeLeft(offerObj.StartDelayTime, specialOfferConfig.DelayTimer);
        }

        /// <summary>
        /// Returns whole seconds until startTime (ms) plus timerCounter seconds, or 0 once that
        /// point is reached; e.g. start 10000, timer 30, now 25500 gives an end of 40000 and (40000
        /// - 25500) / 1000 = 14, with the remainder truncated.
        /// </summary>
        private long GetTimeLeft(long startTime, long timerCounter)
        {
            long endTimeStap = startTime + timerCounter * 1000;
            long currentTime = SharedTime.GetTimestamp();

            if (currentTime >= endTimeStap)
                return 0;

            return (endTimeStap - currentTime) / 1000;
        }

        /// <summary>
        /// Adds an entry for each config id not yet in the list, leaving existing entries and their
        /// progress untouched; entries whose config no longer exists are kept.
        /// </summary>
        protected override void AfterSetState()
        {
            var specialOfferConfigs = Definitions.GetAll<SpecialOfferConfig>();

            foreach (var specialOfferConfig in specialOfferConfigs)
            {
                if (State.SpecialOfferObjets.Exists((x) => { return x.OfferId == specialOfferConfig.Id; }))
                {
                    continue;
                }

                AddNewSpecialOffer(specialOfferConfig);
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new SpecialOfferObject()
            {
                SpecialOfferObjets = new List<SpecialOffer>()
            };
        }
    }
}
