/*
 * Manages in-app purchases by building a product list from game definitions and granting rewards
 * through shared-logic modules. On awake it collects the inapp IDs used by shop resources, special
 * offers and lootboxes into a deduplicated list of consumable products, leaving out ad-flagged IDs
 * when ads are unavailable. Purchases and restores are sent as static calls on the Android
 * UnityPlayer Java class. Purchase results arrive through the public OnPurchaseSuccess and
 * OnRestorePurchase entry points, which commit through IAPHelper. The IStoreListener callbacks
 * parse and verify receipts, then raise OnPurchaseComplete or onPurchaseFailed; prices come from a
 * fixed table that is built on the first lookup.
 */
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DevToDev;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Newtonsoft.Json;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace Store
{
    /// <summary>
    /// The singleton base gives the app a single purchase handler, and IStoreListener lets Unity
    /// Purchasing deliver its initialization and purchase callbacks here.
    /// </summary>
    public class StoreManager : SingletonMonoBehaviour<StoreManager>, IStoreListener
    {
        /// <summary>
        /// Assigned only in OnInitialized, so it stays null until initialization succeeds.
        /// </summary>
        public IStoreController StoreController;
        /// <summary>
        /// Both delegates start as empty lambdas so they can be invoked without null checks.
        /// OnPurchaseSuccess invokes this one with null, so subscribers must accept a null
        /// argument.
        /// </summary>
        public System.Action<PurchaseEventArgs> OnPurchaseComplete = e => { };
        /// <summary>
        /// Receives the product id of a purchase that failed, threw while its receipt was parsed,
        /// or did not pass verification.
        /// </summary>
        public System.Action<string> onPurchaseFailed = s => { };

        /// <summary>
        /// Key passed to receipt verification; Constants.IsProVersion chooses which of the two
        /// configured values is used.
        /// </summary>
        private string _appLicKey
        {
            get
            {
                if (Constants.IsProVersion)
                {
                    return "YOUR_PRO_APP_LICENSE_KEY";
                }

                return
                    "YOUR_APP_LICENSE_KEY";
            }
        }

        /// <summary>
        /// Filled by OnAwake with one consumable product per distinct inapp id; each id is
        /// lowercased.
        /// </summary>
        public List<Product> allProducts;
        /// <summary>
        /// Set by RestorePurchase so the native restore request goes out at most once per instance.
        /// </summary>
        public bool restored;

        protected override void OnAwake()
        {
            allProducts = new List<Product>();

            // Contains checks keep this list free of duplicates and in first-seen order across all
            // three definition types.
            List<string> inappIds = new List<string>();
            // Holds ids flagged Ads in their original case; it is only used for membership tests,
            // so duplicates do no harm.
            List<string> adsIAPs = new List<string>();
            ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            
            var itemsToSale = Definitions.GetAll<ShopResource>();
            foreach (var element in itemsToSale)
            {
                if (!inappIds.Contains(element.InappID))
                {
                    inappIds.Add(element.InappID);
                }

                if (element.Ads)
                {
                    Debug.Log("#####ADS IAP: " + element.InappID.ToLower());
                    adsIAPs.Add(element.InappID);
                }
            }
            
            var offers = Definitions.GetAll<SpecialOfferConfig>();
            foreach (var element in offers)
            {
                if (!inappIds.Contains(element.InappID))
                {
                    inappIds.Add(element.InappID);
                }
            }

            var lootboxes = Definitions.GetAll<LootboxConfig>();
            foreach (var element in lootboxes)
            {
                if (!inappIds.Contains(element.InappID))
                {
                    inappIds.Add(element.InappID);
                }
            }
            
            // Read once. For example, with ids [a, b] where b is ad-flagged and ads are
            // unavailable, allProducts ends up holding only a. Both lists keep the original case,
            // so the Contains test matches before lowercasing.
            bool adsAvaliable = MyAdsManager.Instance.IsAdsAvailable();
            for (int i = 0; i < inappIds.Count; i++)
            {
                if (!adsAvaliable && adsIAPs.Contains(inappIds[i]))
                {
                    continue;
                }
                
                // Metadata is default-constructed, so displayed prices come from GetProductPrice
                // instead.
                Product product = new Product(new ProductDefinition(inappIds[i].ToLower(), ProductType.Consumable), new ProductMetadata());
                allProducts.Add(product);
            }
        }

        /// <summary>
        /// Leaves IsInitialized false and StoreController null.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        /// <summary>
        /// Expects a JSON receipt whose "Payload" value is itself a JSON string containing "json"
        /// and "signature". Bad JSON or a missing key throws into the catch, which reports the
        /// product id as failed. Complete is returned on every path, before AfterVerify receives
        /// the asynchronous verification result.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log($"Processing purchase{e}{System.Environment.NewLine}{e.purchasedProduct.receipt}");
            try
            {
                Dictionary<string, string> receipt = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.purchasedProduct.receipt);

                Dictionary<string, string> payloadString = JsonConvert.DeserializeObject<Dictionary<string, string>>(receipt["Payload"]);

                var evnts = e;
                // The lambda carries the same event args into AfterVerify when verification calls
                // back.
                AntiCheat.VerifyReceipt(payloadString["json"], payloadString["signature"], _appLicKey, status => AfterVerify(status, evnts));
            }
            catch (System.Exception ex)
            {
                onPurchaseFailed(e.purchasedProduct.definition.id);
                Debug.LogError(ex);
                return PurchaseProcessingResult.Complete;
            }

            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Verified and TestVerification both count as success and raise OnPurchaseComplete. Only
        /// Verified records a real payment, with the transaction id, localized price, product id
        /// and currency code. Every other status reports failure.
        /// </summary>
        private void AfterVerify(ReceiptVerificationStatus status, PurchaseEventArgs evnts)
        {
            Debug.Log("Verifiying " + status);
            if (status == ReceiptVerificationStatus.Verified || status == ReceiptVerificationStatus.TestVerification)
            {
                OnPurchaseComplete(evnts);
                if (status != ReceiptVerificationStatus.TestVerification)
                {
                    Anal.AnalManager.RealPayment(evnts.purchasedProduct.transactionID,
                        evnts.purchasedProduct.metadata.localizedPrice, evnts.purchasedProduct.definition.id,
                        evnts.purchasedProduct.metadata.isoCurrencyCode);
                }
            }
            else
            {
                onPurchaseFailed(evnts.purchasedProduct.definition.id);
            }
        }


        /// <summary>
        /// Unity Purchasing callback: forwards the product id to onPurchaseFailed, then logs the
        /// reason.
        /// </summary>
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            onPurchaseFailed(i.definition.id);
            Debug.Log("Puchase failed " + i + " " + p);
        }

        /// <summary>
        /// Bypasses StoreController and does nothing when IAPHelper disallows IAP. Otherwise it
        /// passes the id to the static Java method purchaseProduct; the using block releases the
        /// Java class reference after the call.
        /// </summary>
        public void Purchase(string id)
        {
            if (!IAPHelper.inst.AllowIAP)
                return;
            
            Debug.Log("####################BuyProduct: " + id + ", " + this.gameObject.name);
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jc.CallStatic("purchaseProduct", id);
            }
        }

        /// <summary>
        /// Polls IsInitialized once per second and then starts the purchase through the Unity
        /// Purchasing controller. It keeps waiting for as long as initialization never completes.
        /// </summary>
        private IEnumerator WaitForInitialize(string id)
        {
            while (!IsInitialized)
            {
                Debug.Log("Wait for init");
                yield return new WaitForSeconds(1);
            }

            StoreController.InitiatePurchase(id);
        }


        /// <summary>
        /// Becomes true only in OnInitialized.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Stores the controller before raising the flag, so anyone who sees IsInitialized true
        /// also sees a non-null StoreController.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            StoreController = controller;
            IsInitialized = true;
            Debug.Log("Initialized products:");
            foreach (var product in controller.products.all)
            {
                Debug.Log(product.definition.id);
            }
        }

        /// <summary>
        /// Null until the first GetProductPrice call. If it is assigned from outside before then,
        /// that map is used and the built-in table is never created.
        /// </summary>
        public Dictionary<string, float> priceMap;
        
        /// <summary>
        /// Builds the table once, then looks up the id case-sensitively, so ids must be lowercase.
        /// For example, shopcoins250 returns 28 and an unknown id returns -1. The keys are
        /// distinct, so the Add calls do not throw on a duplicate key.
        /// </summary>
        public float GetProductPrice(string productId)
        {
            if (priceMap == null)
            {
                priceMap = new Dictionary<string, float>();
                priceMap.Add("com.raft.shopcoins50", 6);
                priceMap.Add("com.raft.shopcoins250", 28);
                priceMap.Add("com.raft.shopcoins500", 50);
                priceMap.Add("com.raft.shopcoins1000", 98);
                priceMap.Add("com.raft.shopcoins2500", 168);
                priceMap.Add("com.raft.shopcoins5000", 298);
                
                priceMap.Add("com.raft.shopexp2000", 10);
                priceMap.Add("com.raft.shopexp10000", 30);
                
                priceMap.Add("com.raft.shopbuildingpack2", 30);
                priceMap.Add("com.raft.shopbuildingpack3", 68);
                
                priceMap.Add("com.raft.shopreswood", 3);
                priceMap.Add("com.raft.shopresstone", 3);
                priceMap.Add("com.raft.shopresrope", 3);
                priceMap.Add("com.raft.shoprescloth", 3);

                priceMap.Add("com.raft.shopcavewarriorpack", 6);
                priceMap.Add("com.raft.shophunterpack", 18);
                priceMap.Add("com.raft.shophoplitpack", 30);
                priceMap.Add("com.raft.shopknightpack", 68);
                
                priceMap.Add("com.raft.shoplootboxweapon1", 6);
                priceMap.Add("com.raft.shoplootboxweapon5", 30);
                priceMap.Add("com.raft.shoplootboxweapon10", 50);
                
                priceMap.Add("com.raft.shoplootboxarmor1", 6);
                priceMap.Add("com.raft.shoplootboxarmor5", 30);
                priceMap.Add("com.raft.shoplootboxarmor10", 50);
                
                priceMap.Add("com.raft.shopsurvivorpack", 10);

                priceMap.Add("com.raft.specialofferbagmedium", 10);
                priceMap.Add("com.raft.specialofferbagmediumsecond", 18);
                priceMap.Add("com.raft.specialofferbagmediumthird", 30);
                priceMap.Add("com.raft.specialoffercaptainsaber", 30);
                
                priceMap.Add("com.raft.specialofferlootboxweapon3", 6);
                priceMap.Add("com.raft.shoplootboxarmor3", 6);
                
                
                priceMap.Add("com.raft.blackmark1", 3);
                priceMap.Add("com.raft.blackmark3", 6);
                priceMap.Add("com.raft.blackmark5", 9);
                
                priceMap.Add("com.raft.blackmark10", 15);
                priceMap.Add("com.raft.blackmark20", 25);
                
                priceMap.Add("com.raft.shopresbandage", 3);
                priceMap.Add("com.raft.shopresfirstaidkit", 6);
            }
            
            if (priceMap.ContainsKey(productId))
            {
                return priceMap[productId];
            }

            // -1 is the "no price" value that GetLocalizedPriceString checks for.
            return -1;
        }

        /// <summary>
        /// A negative price yields a fixed label. Otherwise the price gets a ￥ sign and two
        /// decimals, so 28 becomes "￥28.00".
        /// </summary>
        public string GetLocalizedPriceString(string productId)
        {
            float price = GetProductPrice(productId);
            if (price < 0)
            {
                return "未开放";
            }

            return string.Format("￥{0:F2}", price);
        }

        /// <summary>
        /// Commits the purchase through IAPHelper first, then signals the Java side through
        /// purchaseNotifiedCallback. OnPurchaseComplete receives null because this route has no
        /// PurchaseEventArgs.
        /// </summary>
        public void OnPurchaseSuccess(string productId)
        {
            IAPHelper.inst.Request_CommitIAP(productId);
            
            Debug.Log("####################OnPurchaseSuccess: " + productId);
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jc.CallStatic("purchaseNotifiedCallback");
            }

            OnPurchaseComplete(null);
        }

        /// <summary>
        /// Looks up the ShopResource whose lowercased InappID equals productId, and returns quietly
        /// before any commit if there is none. Enum.Parse throws if ShopType names no ShopType
        /// member. After committing, the branches are tested in order: Gold, BlackMark, Experience,
        /// special offer, Resource or Equipment, and finally lootbox.
        /// </summary>
        public void OnRestorePurchase(string productId)
        {
            var shopResource =
                Definitions.GetAll<ShopResource>().Find(r => r.InappID.ToLower() == productId);
            if (shopResource == null)
            {
                return;
            }

            var type = (ShopManagerUI.ShopType) System.Enum.Parse(typeof(ShopManagerUI.ShopType), shopResource.ShopType);

            Debug.Log("####################OnRestorePurchase: " + productId + ", " + type);
            
            IAPHelper.inst.Request_CommitIAP(productId);
            
            if (type == ShopManagerUI.ShopType.Gold)
            {
                Debug.Log("#RestoreGold");
                // Adds up every possible drop of the first drop id; for example, counts of 50 and
                // 10 give AddMoney(60). An empty DropId array throws IndexOutOfRangeException.
                int money = 0;
                var drops = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>()
                    .GetAllPossibleDrop(shopResource.DropId[0]);
                foreach (DropModule.DropObject dropObject in drops)
                {
                    money += dropObject.Count;
                }

                // This branch is the only one of the first three that also records the shop
                // purchase through PurchaseElement.
                UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().AddMoney((uint)money);
                UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>()
                    .PurchaseElement(shopResource);
                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                    .StoreStatitic(ActionType.ItemBought, shopResource.id, 1);

                return;
            }

            if (type == ShopManagerUI.ShopType.BlackMark)
            {
                Debug.Log("#BlackMark");
                BlackMarkModule blackmarkModule = UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>();
                int blackmarks = 0;
                var drops = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>()
                    .GetAllPossibleDrop(shopResource.DropId[0]);
                foreach (DropModule.DropObject dropObject in drops)
                {
                    blackmarks += dropObject.Count;
                }

                // The byte cast keeps only the low eight bits in an unchecked context, so a total
                // of 300 adds 44.
                blackmarkModule.AddMark((byte)blackmarks);
                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                    .StoreStatitic(ActionType.ItemBought, shopResource.id, 1);

                return;
            }

            // This branch records neither PurchaseElement nor statistics.
            if (type == ShopManagerUI.ShopType.Experience)
            {
                Debug.Log("#Experience");
                int exp = 0;
                var drops = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>()
                    .GetAllPossibleDrop(shopResource.DropId[0]);
                foreach (DropModule.DropObject dropObject in drops)
                {
                    exp += dropObject.Count;
                }

                UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().AddExp(exp);
                
                return;
            }

            // Matches InappID with its exact case, unlike the lowercased comparison used to find
            // shopResource. It is reached only for types not handled above.
            SpecialOfferConfig specialOffer = Definitions.GetAll<SpecialOfferConfig>()
                .Find(x => x.InappID == productId);
            if (specialOffer != null)
            {
                Debug.Log("#specialOffer");
                ConcreteSharedLogic.Modules.MailStorageModule mailStorage =
                    UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.MailStorageModule>();
                List<DropModule.DropObject> drops = new List<DropModule.DropObject>();
                // The branch depends on the shop resource's IsLootbox flag. The non-lootbox path
                // mails every possible drop from all of the offer's drop ids. The lootbox path
                // uses the LootboxConfig whose Id equals the offer's Id.
                if (!shopResource.IsLootbox)
                {
                    foreach (var id in specialOffer.DropId)
                    {
                        drops.AddRange(UnitySharedLogic.Instance.SharedLogic.Get<DropModule>()
                            .GetAllPossibleDrop(id));
                    }

                    foreach (var drop in drops)
                    {
                        mailStorage.AddItem(drop.Id, drop.Count, specialOffer.Id, false, -1);
                    }
                }
                else
                {
                    var lootboxConfig =
                        Definitions.GetAll<LootboxConfig>().Find(x => x.Id == specialOffer.Id);
                    mailStorage.AddLootbox(lootboxConfig.ResID, lootboxConfig.Counter, "LootboxFromShop", true, -1);
                }

                // Marks the offer as bought and then stops it, so it is no longer on offer.
                UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().BuyOffer(specialOffer.Id);
                UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().StopOffer(specialOffer.Id);
                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                    .StoreStatitic(ActionType.ItemBought, specialOffer.Id, 1);

                return;
            }

            if (type == ShopManagerUI.ShopType.Resource ||
                type == ShopManagerUI.ShopType.Equipment)
            {
                // An empty DropId array or an empty drop list grants nothing, and the method still
                // returns.
                if (shopResource.DropId.Length > 0)
                {
                    Debug.Log("#Resource");
                    ConcreteSharedLogic.Modules.MailStorageModule mailStorage =
                        UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.MailStorageModule>();
                    List<DropModule.DropObject> drops = UnitySharedLogic.Instance.SharedLogic
                        .Get<DropModule>().GetAllPossibleDrop(shopResource.DropId[0]);
                    if (drops.Count > 0)
                    {
                        Debug.Log("#Resource1");
                        // Only the first drop is mailed: with drops (wood, 10) and (stone, 5),
                        // just wood 10 is granted.
                        mailStorage.AddItem(drops[0].Id, drops[0].Count, shopResource.id, false, -1);
                        UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>()
                            .PurchaseElement(shopResource);
                        // The shop UI refreshes only once the remaining buy count reaches zero or
                        // less, so a sold-out item updates.
                        if (UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>()
                            .BuyCounterLeft(shopResource) <= 0)
                        {
                            ShopManagerUI.Instance.UpdateShop();
                        }

                        UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(
                            ActionType.ItemBought,
                            shopResource.id, 1);
                    }
                }

                return;
            }


            // Logs every lootbox id with its inapp id for diagnostics.
            var lootboxConfigs = Definitions.GetAll<LootboxConfig>();
            for (int x = 0; x < lootboxConfigs.Count; x++)
            {
                Debug.Log("####: " + lootboxConfigs[x].Id + ", " + lootboxConfigs[x].InappID);
            }

            Debug.Log("#Others");
            // Matches on the config Id equal to the shop resource id rather than on inapp id; when
            // nothing matches, nothing is granted.
            var lootbox = Definitions.GetAll<LootboxConfig>().Find(x => x.Id == shopResource.id);
            if (lootbox != null)
            {
                Debug.Log("#Others1");
                UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.MailStorageModule>().AddLootbox(
                    lootbox.ResID, lootbox.Counter,
                    "LootboxFromShop", true, -1);
                UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>()
                    .PurchaseElement(shopResource);
                if (UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>()
                    .BuyCounterLeft(shopResource) <= 0)
                {
                    ShopManagerUI.Instance.UpdateShop();
                }

                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(
                    ActionType.ItemBought,
                    shopResource.id, 1);
            }

            Debug.Log("#RESTORE PURCHASE FAILED");
        }

        /// <summary>
        /// The flag is set before the Java call, so restorePurchase is requested at most once, even
        /// if that call throws.
        /// </summary>
        public void RestorePurchase()
        {
            if (restored)
            {
                return;
            }

            restored = true;
            Debug.Log("####################RestorePurchase");
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                jc.CallStatic("restorePurchase");
            }
        }
    }
}
