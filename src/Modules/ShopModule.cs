/*
 * Tracks purchase counts and refresh timers for shop resources. Each ShopElement is keyed by the
 * hash of its ShopResource id. AfterSetState adds an element for every ShopResource definition,
 * and the later lookups by Find expect that element to exist. A purchase increments PurchaseTimes,
 * and an ad watch also stamps StartRefresh; both write the element back through the PurchaseItem
 * command and raise OnPurchaseElement. Availability combines the buy limit, where -1 means
 * unlimited, with the time left on the refresh timer.
 */
using System;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class ShopElement
    {
        [Key(0)]
        public long StartRefresh;

        [Key(1)]
        public int PurchaseTimes;

        [Key(2)]
        public int Id;
    }

    [MessagePackObject]
    public class AllShopElements
    {
        [Key(0)]
        public List<ShopElement> AllElements;
    }

    public class ShopModule : ModuleBase<AllShopElements>
    {
        public event Action<ShopResource> OnPurchaseElement = res => {};

        public ShopModule(SharedLogicCore sharedLogic) : base(sharedLogic) {}

        /// <summary>
        /// Adds a zeroed element for the resource's id hash. An id that is already present is
        /// ignored, so repeated seeding does not duplicate entries.
        /// </summary>
        [SharedLogicCommand]
        void SetShopElement(ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();

            if(State.AllElements.Exists(x => x.Id == hashItemId))
                return;
            State.AllElements.Add(new ShopElement { Id = hashItemId, PurchaseTimes = 0, StartRefresh = 0 });
        }

        /// <summary>
        /// Replaces every list entry whose Id matches with the given element.
        /// </summary>
        [SharedLogicCommand]
        void PurchaseItem(ShopElement element)
        {
            for (int i = 0; i < State.AllElements.Count; i++)
            {
                if(State.AllElements[i].Id == element.Id)
                {
                    State.AllElements[i] = element;
                }
            }
        }

        public void SetElement(ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();

            if(State.AllElements.Exists(x => x.Id == hashItemId))
                return;
            // Because of the check above, the command runs only for ids that are not yet tracked.
            SetShopElement(resource);
        }

        /// <summary>
        /// Runs once state is set, so definitions added since the save was written gain an element.
        /// </summary>
        protected override void AfterSetState() => UpdateItems();

        internal void UpdateItems()
        {
            var items = Definitions.GetAll<ShopResource>();

            foreach (var item in items)
            {
                SetElement(item);
            }
        }


        public void WatchAdElement(ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();

            var element = State.AllElements.Find(x => x.Id == hashItemId);

            // Watching an ad restarts the refresh timer from the current time, and GetTimeLeft
            // then counts it down.
            element.StartRefresh = SharedTime.GetTimestamp(true);
            element.PurchaseTimes++;

            PurchaseItem(element);

            OnPurchaseElement(resource);

        }

        public void PurchaseElement(ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();

            var element = State.AllElements.Find(x => x.Id == hashItemId);
            element.PurchaseTimes++;

            PurchaseItem(element);

            OnPurchaseElement(resource);

        }

        public void PurchaseElement(string resourceId)
        {
        }

        public bool CanBuyCounter(ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();

            var element = State.AllElements.Find(x => x.Id == hashItemId);

            // A limit of -1 means unlimited. Otherwise buying is allowed while PurchaseTimes is
            // below the limit.
            return element.PurchaseTimes < resource.PossibleBuyCounter ||
                    resource.PossibleBuyCounter == -1;
        }

        public int BuyCounterLeft(ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();

            if (resource.PossibleBuyCounter == -1)
                return -1;

            var element = State.AllElements.Find(x => x.Id == hashItemId);

            // With a limit of 3 and 1 purchase this returns 2. Any limit below -1 falls through to
            // -1.
            if (resource.PossibleBuyCounter > -1)
                return resource.PossibleBuyCounter - element.PurchaseTimes;

            return -1;
        }

        #region Ads logic
        public int GetAvailableCount(IEnumerable<ShopResource> definitions)
        {
            int counter = 0;
            foreach (var res in definitions)
            {
                if (IsAvailable(res))
                    ++counter;
            }
            return counter;
        }


        public bool IsAvailable(ShopResource resource)
        {
            // An item is available only when its buy limit is not reached and its refresh timer
            // has run out.
            return CanBuyCounter(resource)
                && GetTimeLeft(resource) <= 0;
        }

        public int GetAvailableAdsCount(string shopType)
        {
            var resources = Definitions.GetAll<ShopResource>().Where(res => res.ShopType == shopType && res.Ads && res.Enabled);
            return GetAvailableCount(resources);
        }

        public int GetAvailableAdsCount()
        {
            var resources = Definitions.GetAll<ShopResource>().Where(res => res.Ads && res.Enabled);
            return GetAvailableCount(resources);
        }

        public long GetTimeLeft(ShopResource resource)
        {
            int hashItemId = resource.id.ComputeHash();

            var element = State.AllElements.Find(x => x.Id == hashItemId);

            return GetTimeLeft(element.StartRefresh, resource.RefreshTimer);
        }

        public long GetTimeLeft(long startTime, long itemDurationSec)
        {
            // Timestamps are treated as milliseconds and the duration as seconds. A start of 10000
            // and a duration of 5 give an end of 15000, and at a current time of 12500 the result
            // is 2, because integer division drops the fraction.
            long endTime = startTime + itemDurationSec * 1000;

            long currentTime = SharedTime.GetTimestamp(true);

            if (currentTime >= endTime)
            {
                return 0;
            }
            long secsLeft = (endTime - currentTime) / 1000;

            return secsLeft;
        }

        #endregion

        protected override void MakeDefaultStateProtected()
        {
            // Starts empty, and UpdateItems adds the elements.
            State = new AllShopElements() { AllElements = new List<ShopElement>() };
        }

    }

}
