/*
 * Grants a one-time starter gift: every possible drop of each drop id in the
 * "SpecialOfferStarterPack" offer config is delivered to the mail storage, and a serialized flag
 * blocks later grants.
 */
using MessagePack;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using System.Linq;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject()]
    public class ProVersionState
    {
        [Key(0)]
        public bool StartGiftSended;
    }

    public class ProVersionModule : ModuleBase<ProVersionState>
    {
        public ProVersionModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {

        }

        public bool GetStartGift()
        {
            // Returns false without side effects once the gift was sent.
            if(State.StartGiftSended)
            {
                return false;
            }

            var itemModule = SharedLogic.Get<global::ConcreteSharedLogic.Modules.MailStorageModule>();
            // First throws if no config has this id, which leaves the flag unset.
            SpecialOfferConfig conf = global::ConcreteSharedLogic.src.Items.Definitions.GetAll<SpecialOfferConfig>().First(s => s.Id == "SpecialOfferStarterPack");
            for(int i=0;i< conf.DropId.Length;i++)
            {
                string dropId = conf.DropId[i];
                foreach (var drop in SharedLogic.Get<DropModule>().GetAllPossibleDrop(dropId))
                {
                    itemModule.AddItem(drop.Id, drop.Count, "ProVersionGift");
                }
            }
            
            // Set only after every item is added, so an exception above leaves the gift available
            // to retry.
            State.StartGiftSended = true;
            return true;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new ProVersionState()
            {
                StartGiftSended = false
            };
        }
    }
}
