/*
 * Keeps the shop state as a lazily created singleton: store-billed system products, game products
 * paid for in gold, and the set of non-consumable game products already bought. Both product
 * catalogues are downloaded from the server at most once per configured delay, written to their
 * own weak-field cache files, and read back only on first access. After each load, shadowing links
 * are resolved so that an inactive product can hand over to an active one that shadows it. Billing
 * runs through Unity IAP: this class is the store listener, and its callbacks finish the static
 * in-progress flow objects that coroutines wait on.
 */
using BestHTTP;
using ServerSDK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Managers;
using Managers.Serialization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

[ManagerSaveVersion(2)]
public class ShopManager : CloudManager, IStoreListener {
    /// <summary>
    /// Reads the configuration fields; each field is optional, so a field absent from the input
    /// keeps its initializer value (for example downloadProducts stays true). The product
    /// dictionaries here carry no _version wrapper, unlike the weak-field files the properties
    /// read.
    /// </summary>
    public override void Deserialize(Deserializer deserializer) {
        if (deserializer.EnterField("systemProducts")) {
            ManagersHelper.Read(deserializer, out systemProducts);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("gameProducts")) {
            ManagersHelper.Read(deserializer, out gameProducts);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("downloadProducts")) {
            deserializer.Read(out downloadProducts);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("downloadGameProducts")) {
            deserializer.Read(out downloadGameProducts);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("gameProductDownloadDelay")) {
            deserializer.Read(out gameProductDownloadDelay);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("systemProductDownloadDelay")) {
            deserializer.Read(out systemProductDownloadDelay);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("lastServerResponseDelay")) {
            deserializer.Read(out lastServerResponseDelay);
            deserializer.ExitField();
        }
        if (deserializer.EnterField("versionFlags")) {
            deserializer.Read(out versionFlags);
            deserializer.ExitField();
        }
    }

    public override void SerializeData(Serializer serializer) {
        // The version is written first so that DeserializeData can reject data in any other layout
        // before it reads the bought set.
        serializer.WriteStartField("_version");
        serializer.Write(2);
        serializer.WriteEndField();
        if (boughtProducts != null) {
            serializer.WriteStartField("boughtProducts");
            serializer.WriteStartContainer(boughtProducts.Count);
            foreach (var i in boughtProducts) {
                serializer.WriteStartElement();
                serializer.Write(i);
                serializer.WriteEndElement();
            }
            serializer.WriteEndContainer();
            serializer.WriteEndField();
        }
    }

    public override void DeserializeData(Deserializer deserializer) {
        // The default of -1 makes data with no _version field fail the check below in the same way
        // as a wrong version.
        int version = -1;
        if (deserializer.EnterField("_version")) {
            deserializer.Read(out version);
            deserializer.ExitField();
        }
        // Any version other than 2 aborts loading with an IOException, and boughtProducts is left
        // untouched.
        if (version != 2) throw new IOException();
        if (deserializer.EnterField("boughtProducts")) {
            int containerLength = deserializer.EnterContainer();
            // Loading replaces the set instead of merging into it. Duplicate ids collapse, and
            // elements that EnterElement declines are skipped.
            if (boughtProducts == null) {
                boughtProducts = new HashSet<string>();
            } else {
                boughtProducts.Clear();
            }
            for (int i = 0; i < containerLength; ++i) {
                if (deserializer.EnterElement()) {
                    string tempboughtProducts = null;
                    deserializer.Read(out tempboughtProducts);
                    boughtProducts.Add(tempboughtProducts);
                    deserializer.ExitElement();
                }
            }
            deserializer.ExitContainer();
            deserializer.ExitField();
        }
    }

    /// <summary>
    /// Writes the same bought-products layout as SerializeData but without the version field. The
    /// cloud copy is therefore never version-checked.
    /// </summary>
    public override void SerializeCloud(Serializer serializer) {
        if (boughtProducts != null) {
            serializer.WriteStartField("boughtProducts");
            serializer.WriteStartContainer(boughtProducts.Count);
            foreach (var i in boughtProducts) {
                serializer.WriteStartElement();
                serializer.Write(i);
                serializer.WriteEndElement();
            }
            serializer.WriteEndContainer();
            serializer.WriteEndField();
        }
    }

    /// <summary>
    /// A cloud load overwrites the local bought set; it does not merge the two. If the field is
    /// absent, the current set is kept.
    /// </summary>
    public override void DeserializeCloud(Deserializer deserializer) {
        if (deserializer.EnterField("boughtProducts")) {
            int containerLength = deserializer.EnterContainer();
            if (boughtProducts == null) {
                boughtProducts = new HashSet<string>();
            } else {
                boughtProducts.Clear();
            }
            for (int i = 0; i < containerLength; ++i) {
                if (deserializer.EnterElement()) {
                    string tempboughtProducts = null;
                    deserializer.Read(out tempboughtProducts);
                    boughtProducts.Add(tempboughtProducts);
                    deserializer.ExitElement();
                }
            }
            deserializer.ExitContainer();
            deserializer.ExitField();
        }
    }

    public override void WriteDescriptionFields(Serializer serializer) {
    }
    public override void ReadDescriptionFields(Deserializer deserializer) {
    }
    /// <summary>
    /// Returns 0 for any input, since this manager writes no description fields to compare.
    /// </summary>
    public override int CompareDescriptionFields(Deserializer deserializer) {
        return 0;
    }

    /// <summary>
    /// Holds ItemID values (the root of each shadow chain) for non-consumable game products bought
    /// for gold. Consumables are never added.
    /// </summary>
    [ManagerLoadableField, CloudField(madatory: false)]
    private HashSet<string> boughtProducts = new HashSet<string>();

    [HideInInspector, ManagerWeakField(3), ManagerSerializableField]
    private CacheDictionary<string, SystemProduct> systemProducts;
    public CacheDictionary<string, SystemProduct> SystemProducts {
        get {
            // A missing file gives a null deserializer and so an empty dictionary. A stored
            // version other than 3 clears the cache and returns an empty dictionary, skipping
            // shadow resolution.
            if (systemProducts == null) {
                try {
                    using (Deserializer deserializer = CreateWeakFieldDeserializer("systemProducts")) {
                        systemProducts = new CacheDictionary<string, SystemProduct>();
                        if (deserializer != null && deserializer.EnterField("systemProducts")) {
                            int version = -1;
                            if (deserializer.EnterField("_version")) {
                                deserializer.Read(out version);
                                deserializer.ExitField();
                            }
                            if (version != 3) {
                                ClearWeakFieldCache("systemProducts");
                                return systemProducts;
                            }
                            ManagersHelper.Read(deserializer, out systemProducts);
                            deserializer.ExitField();
                            deserializer.Finish();
                        }
                    }
                    OnAfterDeserializeSystemProducts();
                } catch(IOException) {
                    if (RestoreWeakFieldBackup("systemProducts")) {
                        return SystemProducts;
                    }
                    ClearWeakFieldCache("systemProducts");
                    systemProducts = new CacheDictionary<string, SystemProduct>();
                }
            }
            return systemProducts;
        }
        set {
            systemProducts = value;
            // Assigning null only drops the in-memory copy, so the next get reloads it from the
            // file. Any other value is written to the file right away, wrapped with version 3.
            if (value != null) {
                using (Serializer serializer = CreateWeakFieldSerializer("systemProducts")) {
                    serializer.WriteStartField("systemProducts");
                    serializer.WriteStartField("_version");
                    serializer.Write(3);
                    serializer.WriteEndField();
                    ManagersHelper.Write(serializer, systemProducts);
                    serializer.WriteEndField();
                    serializer.Finish();
                }
                FinishWeakFieldSerializer("systemProducts");
            }
        }
    }

    [HideInInspector, ManagerWeakField(3), ManagerSerializableField]
    private CacheDictionary<string, GameProduct> gameProducts;
    public CacheDictionary<string, GameProduct> GameProducts {
        get {
            // Same lazy loading as SystemProducts, and after a successful read it also refreshes
            // continueGameProduct through OnAfterDeserializeGameProducts.
            if (gameProducts == null) {
                try {
                    using (Deserializer deserializer = CreateWeakFieldDeserializer("gameProducts")) {
                        gameProducts = new CacheDictionary<string, GameProduct>();
                        if (deserializer != null && deserializer.EnterField("gameProducts")) {
                            int version = -1;
                            if (deserializer.EnterField("_version")) {
                                deserializer.Read(out version);
                                deserializer.ExitField();
                            }
                            if (version != 3) {
                                ClearWeakFieldCache("gameProducts");
                                return gameProducts;
                            }
                            ManagersHelper.Read(deserializer, out gameProducts);
                            deserializer.ExitField();
                            deserializer.Finish();
                        }
                    }
                    OnAfterDeserializeGameProducts();
                } catch (IOException) {
                    if (RestoreWeakFieldBackup("gameProducts")) {
                        return GameProducts;
                    }
                    ClearWeakFieldCache("gameProducts");
                    gameProducts = new CacheDictionary<string, GameProduct>();
                }
            }
            return gameProducts;
        }
        set {
            gameProducts = value;
            // Like the SystemProducts setter, null leaves the file untouched, while a dictionary
            // is persisted immediately with version 3.
            if (value != null) {
                using (Serializer serializer = CreateWeakFieldSerializer("gameProducts")) {
                    serializer.WriteStartField("gameProducts");
                    serializer.WriteStartField("_version");
                    serializer.Write(3);
                    serializer.WriteEndField();
                    ManagersHelper.Write(serializer, gameProducts);
                    serializer.WriteEndField();
                    serializer.Finish();
                }
                FinishWeakFieldSerializer("gameProducts");
            }
        }
    }
    [ManagerSerializableField]
    private bool downloadProducts = true;
    [ManagerSerializableField]
    private bool downloadGameProducts = true;
    /// <summary>
    /// Delays are in seconds: 12 * 60 * 60 = 43200, so a catalogue is re-downloaded only once its
    /// lastModification is at least 12 hours old.
    /// </summary>
    [ManagerSerializableField]
    [Time]
    private float gameProductDownloadDelay = 12 * 60 * 60;
    [ManagerSerializableField]
    [Time]
    private float systemProductDownloadDelay = 12 * 60 * 60;
    /// <summary>
    /// 60 * 60 = 3600 seconds, which MinServerResponseDelay exposes as a one-hour TimeSpan.
    /// </summary>
    [Time]
    [ManagerSerializableField]
    private float lastServerResponseDelay = 60 * 60;

    [ManagerSerializableField]
    private uint versionFlags;
    /// <summary>
    /// The first active game product whose item is "continue". GetContinueGameProduct never resets
    /// it to null, so an earlier value survives a search that finds nothing.
    /// </summary>
    [HideInInspector]
    public GameProduct continueGameProduct = null;

    /// <summary>
    /// Setting both properties to null frees the in-memory dictionaries without touching their
    /// files. This relies on the setters skipping serialization for null.
    /// </summary>
    public override void ClearWeakFields() {
        SystemProducts = null;
        GameProducts = null;
    }

    public override void ClearWeakFieldsCache() {
        ClearWeakFieldCache("systemProducts");
        ClearWeakFieldCache("gameProducts");
    }

    /// <summary>
    /// Makes sure the cache directory exists, then writes each catalogue currently held in memory
    /// to its file if no cache file exists yet. Finally it drops the in-memory copies so that later
    /// reads go through the lazy getters.
    /// </summary>
    public override void InitializeWeakFields() {
        Directory.CreateDirectory(Path.Combine(SaveFilePath, "ShopManager"));
        if (!IsWeakFieldCached("systemProducts")) SystemProducts = systemProducts;
        if (!IsWeakFieldCached("gameProducts")) GameProducts = gameProducts;
        ClearWeakFields();
    }

    public ShopManager() {
        IsBillingSupported = false;
        shopInitialized = false;
    }

    private static object lockObject = new object();
    private static ShopManager instance = null;
    public static ShopManager Instance {
        get {
            // Double-checked locking builds the instance once. Load and LoadData run before
            // InitializeWeakFields, so that the catalogues it writes out are the ones already
            // loaded.
            if (instance == null) {
                lock (lockObject) {
                    if (instance == null) {
                        instance = new ShopManager();
                        instance.Load();
                        instance.LoadData();
                        instance.InitializeWeakFields();
                    }
                }
            }
            return instance;
        }
    }

    public TimeSpan MinServerResponseDelay {
        get {
            return TimeSpan.FromSeconds(lastServerResponseDelay);
        }
    }

    public bool CanBuy(bool serverIsDown) {
        // While the server is reachable buying is allowed. When it is down, buying depends only on
        // the versionFlags comparison.
        return (!serverIsDown || VersionFlagsCheck());
    }

    /// <summary>
    /// The part of an island's gold unlock price left to pay, for the ratio of the stars earned to
    /// the stars the island needs: all of it with no stars, falling evenly to a fifth as the stars
    /// come near the requirement (a quarter of the stars gives 0.8). A ratio outside 0..1 counts as
    /// its nearest end.
    /// </summary>
    public float IslandUnlockMultiplier(float starsRatio) {
        return Mathf.Lerp(1.0f, MinIslandUnlockMultiplier, Mathf.Clamp01(starsRatio));
    }

    private const float MinIslandUnlockMultiplier = 0.2f;

    /// <summary>
    /// If the product exists but is inactive, its shadowedBy products are searched breadth-first
    /// and the first active one is returned. With no active shadow the inactive product itself is
    /// returned, and an unknown id returns null.
    /// </summary>
    public GameProduct GetGameProduct(string purchaseId) {
        GameProduct product;
        if (GameProducts.TryGetValue(purchaseId, out product)) {
            DateTime currentTime = DateTime.UtcNow;
            if (!product.IsActive(currentTime)) {
                Queue<Purchases.BasePurchase> q = new Queue<Purchases.BasePurchase>(product.shadowedBy);
                while (q.Count > 0) {
                    var shadow = q.Dequeue();
                    if (shadow.IsActive(currentTime)) {
                        return shadow as GameProduct;
                    }
                    foreach (var s in shadow.shadowedBy) q.Enqueue(s);
                }
            }
        }
        return product;
    }

    public IEnumerator LoadSystemProducts() {
        // Captured before anything runs, so billing setup is retried whenever it was unsupported
        // at the start of this load.
        bool reloadBilling = !IsBillingSupported;
        DateTime updateTime = DateTime.UtcNow;
        if (downloadProducts) {
            TimeSpan timeSinceUpdate = updateTime - SystemProducts.lastModification;
            // With the default delay, a catalogue updated 10 hours ago (36000 s) is kept, while
            // one updated 13 hours ago (46800 s) is fetched again.
            if (timeSinceUpdate.TotalSeconds >= systemProductDownloadDelay) {
                HTTPRequest request = Purchases.GetSystemPurchases(response => {
                    if (response.baseResponse.errorCode == 0) {
                        var systemProducts = new CacheDictionary<string, SystemProduct>();
                        foreach (Purchases.SystemPurchase sp in response.purchases.Values) {
                            SystemProduct product = new SystemProduct();
                            product.CopyFrom(sp);
                            systemProducts.Add(product.id, product);
                        }
                        // The whole catalogue is replaced: the setter persists it, shadowing is
                        // resolved on the new field, and SaveData stores the rest of the state.
                        SystemProducts = systemProducts;
                        OnAfterDeserializeSystemProducts();
                        SaveData();
                    } else Debug.LogErrorFormat("Downloading system purchases failed with error {0}", response.ErrorCode);
                });
                while (request.MoveNext()) yield return null;
            }
        }
        // An empty catalogue after the download step triggers a rebuild: the in-memory copy and
        // cache file are dropped, the manager is reloaded, and the weak fields are rewritten from
        // the reloaded values. Failures are only logged.
        if (SystemProducts.Count == 0) {
            SystemProducts = null;
            try {
                ClearWeakFieldCache("systemProducts");
                Load();
                InitializeWeakFields();
            } catch (Exception e) {
                Debug.LogErrorFormat("Exception thrown during systemProducts reset: {0}\n{1}", e.Message, e.StackTrace);
            }
        }
        // The billing setup flow runs to completion here, finished by OnInitialized or
        // OnInitializeFailed.
        if (reloadBilling || !shopInitialized) {
            var reloadAction = new AsyncBillingSetupResult();
            while (reloadAction.MoveNext()) {
                yield return null;
            }
        }
    }

    public IEnumerator LoadGameProducts() {
        DateTime updateTime = DateTime.UtcNow;
        if (downloadGameProducts) {
            TimeSpan timeSinceUpdate = updateTime - GameProducts.lastModification;
            if (timeSinceUpdate.TotalSeconds >= gameProductDownloadDelay) {
                HTTPRequest request = Purchases.GetApplicationPurchases(response => {
                    if (response.baseResponse.errorCode == 0) {
                        var gameProducts = new CacheDictionary<string, GameProduct>();
                        foreach (Purchases.ApplicationPurchase ap in response.purchases.Values) {
                            GameProduct product = new GameProduct();
                            product.CopyFrom(ap);
                            gameProducts.Add(product.id, product);
                        }
                        GameProducts = gameProducts;
                        OnAfterDeserializeGameProducts();
                        SaveData();
                    } else Debug.LogErrorFormat("Downloading game purchases failed with error {0}", response.ErrorCode);
                });
                while (request.MoveNext()) yield return null;
            }
        }
        // Refreshed even when nothing was downloaded, since the catalogue may have changed
        // activity with the current time.
        GetContinueGameProduct();
        // A missing continue product counts as a broken catalogue, just like an empty one, and
        // triggers the same reload. Here any exception is silently ignored.
        if (GameProducts.Count == 0 || continueGameProduct == null) {
            try {
                GameProducts = null;
                ClearWeakFieldCache("gameProducts");
                Load();
                InitializeWeakFields();
            } catch {
            }
        }
    }

    private void GetContinueGameProduct() {
        var currentTime = DateTime.UtcNow;
        CacheDictionary<string, GameProduct> t = GameProducts;
        foreach (GameProduct v in t.Values) {
            if ((v.item == "continue") && v.IsActive(currentTime)) {
                continueGameProduct = v;
                break;
            }
        }
    }

    /// <summary>
    /// Each product gets the whole dictionary so its ResolveShadowing can link it to other entries.
    /// GetGameProduct and ItemID later follow these shadowedBy and shadows links.
    /// </summary>
    private static void ResolveShadowing<T>(IDictionary<string, T> products) where T : ServerSDK.Purchases.BasePurchase {
        foreach (T product in products.Values) {
            product.ResolveShadowing(products);
        }
    }

    public void OnAfterDeserializeSystemProducts() {
        // Uses the backing field directly, so it must only be called once systemProducts is
        // non-null, for example right after a load or assignment.
        ResolveShadowing(systemProducts.data);
    }

    public void OnAfterDeserializeGameProducts() {
        ResolveShadowing(gameProducts.data);
        GetContinueGameProduct();
    }

    /// <summary>
    /// Lazily yields the current game product for each bought id. Ids with no matching product in
    /// the current catalogue are skipped.
    /// </summary>
    public IEnumerable<GameProduct> GetBoughtProducts() {
        CacheDictionary<string, GameProduct> gameProducts = GameProducts;
        foreach (string bought in boughtProducts) {
            GameProduct product;
            if (gameProducts.TryGetValue(bought, out product)) {
                yield return product;
            }
        }
    }
    public class SystemProduct : Purchases.SystemPurchase {
        public SystemProduct() { }
        public SystemProduct(Purchases.SystemPurchase purchase) {
            CopyFrom(purchase);
        }
        public string storePrice;
        public string currencyCode = "USD";
        /// <summary>
        /// Stays -1 until OnInitialized copies the store's localized price into it.
        /// </summary>
        public float storePriceValue = -1;
        public AsyncBuyResult Buy() {
            return new AsyncBuyResult(this);
        }
        public bool IsBought() {
            // Consumables never count as bought. Non-consumables count once the store reported a
            // receipt for their sku in OnInitialized.
            return !consumable && Instance.IsBought(this);
        }
        public bool IsValid() {
            return item == "gold" && quantity > 0;
        }
    }
    public class GameProduct : Purchases.ApplicationPurchase {
        public GameProduct() { }
        public GameProduct(Purchases.ApplicationPurchase purchase) {
            CopyFrom(purchase);
        }
        /// <summary>
        /// Checks run in order: activity first, then ownership, then the gold payment. A successful
        /// non-consumable purchase is recorded under ItemID and saved at once, so every product in
        /// the same shadow chain then reads as bought.
        /// </summary>
        public GameProduct.BuyResult Buy() {
            if (!IsActive(DateTime.UtcNow)) return BuyResult.ErrorProductInactive;
            if (IsBought()) return BuyResult.ErrorAlreadyBought;
            if (!PlayerManager.Instance.BuyForGold(price)) return BuyResult.ErrorNotEnoughGold;
            if (!consumable) {
                Instance.boughtProducts.Add(ItemID);
                Instance.SaveData();
            }
            return BuyResult.Succeed;
        }
        public bool CanBuy() {
            // Does not check IsBought, so for an owned non-consumable this can be true while Buy
            // returns ErrorAlreadyBought.
            return PlayerManager.Instance.GetGold() >= this.price && IsActive(DateTime.UtcNow);
        }
        public bool IsBought() {
            return !consumable && Instance.boughtProducts.Contains(ItemID);
        }
        /// <summary>
        /// Follows the shadows links in the loaded gameProducts field up to a product that shadows
        /// nothing, and returns that id. For example, if A shadows B and B shadows nothing, A's
        /// ItemID is B's id.
        /// </summary>
        public string ItemID {
            get {
                string productId = id;
                GameProduct product = this;
                while (!String.IsNullOrEmpty(product.shadows)) {
                    productId = product.shadows;
                    product = Instance.gameProducts[productId];
                }
                return productId;
            }
        }

        /// <summary>
        /// Every error value contains the Error bit, so (result &amp; Error) != 0 detects any
        /// failure. For example, ErrorNotEnoughGold is 1 | 4 = 5.
        /// </summary>
        [Flags]
        public enum BuyResult {
            Succeed = 0,
            Error = 1 << 0,
            ErrorProductInactive = Error | (1 << 1),
            ErrorNotEnoughGold = Error | (1 << 2),
            ErrorAlreadyBought = Error | (1 << 3)
        }
    }
    public abstract class AsyncPurchaseFlow<T> : IEnumerator where T : AsyncPurchaseFlow<T> {

        /// <summary>
        /// Static per closed generic type, so each flow kind (buying or billing setup) has its own
        /// single in-progress slot. Store callbacks find the flow to finish through CurrentAction.
        /// </summary>
        protected static T currentActionInProgress = null;

        public static T CurrentAction {
            get { return currentActionInProgress; }
        }

        protected int errorCode;
        protected string error = null;
        protected bool finished = false;
        /// <summary>
        /// Success is tracked only by error being null, so it also reads true before the flow has
        /// finished.
        /// </summary>
        public bool IsSuccess {
            get { return error == null; }
        }
        public string Error {
            get { return error; }
        }
        public int ErrorCode {
            get { return errorCode; }
        }
        public bool Finished {
            get { return finished; }
        }
        public void SetError(int errorCode, string error) {
            this.errorCode = errorCode;
            this.error = error;
            this.finished = true;
        }
        public void SetSuccess() {
            this.errorCode = 0;
            this.error = null;
            this.finished = true;
        }
        protected abstract void StartAsyncFlow();
        public object Current {
            get {
                return null;
            }
        }
        /// <summary>
        /// Meant to be pumped by a coroutine. A flow claims the free slot and starts; a second flow
        /// of the same kind keeps returning true without starting until the first one's MoveNext
        /// sees it finished and frees the slot. An exception thrown while starting finishes the
        /// flow with error code -1.
        /// </summary>
        public bool MoveNext() {
            if (finished) {
                if (currentActionInProgress == this) currentActionInProgress = null;
                return false;
            }
            if (currentActionInProgress == null) {
                currentActionInProgress = (this as T);
                try {
                    StartAsyncFlow();
                } catch (Exception e) {
                    SetError(-1, e.Message);
                    Debug.LogErrorFormat("Exception thrown during purchase flow {0}. Message: {1}\nStacktrace:\n {2}", GetType().Name, e.Message, e.StackTrace);
                }
            }
            return true;
        }
        public void Reset() {
            throw new NotSupportedException();
        }
    }
    public abstract class AsyncPurchaseFlowWithData<T, D> : AsyncPurchaseFlow<T> where T : AsyncPurchaseFlowWithData<T, D> {
        protected D data;
        public AsyncPurchaseFlowWithData(D data) {
            this.data = data;
        }

        public D Data {
            get { return data; }
        }
    }

    public class AsyncBuyResult : AsyncPurchaseFlowWithData<AsyncBuyResult, SystemProduct> {
        public Product purchase;
        /// <summary>
        /// With continuePurchase set, no purchase is started; the flow only waits in the slot for
        /// ProcessPurchase or OnPurchaseFailed to finish it.
        /// </summary>
        public AsyncBuyResult(SystemProduct product, bool continuePurchase = false) : base(product) { this.continuePurchase = continuePurchase; }
        private bool continuePurchase;
        protected override void StartAsyncFlow() {
            // mController is only assigned in OnInitialized, so billing must be initialized before
            // a buy flow starts.
            if (!continuePurchase) Instance.mController.InitiatePurchase(data.sku, data.id);
        }
    }
    public class AsyncBillingSetupResult : ShopManager.AsyncPurchaseFlow<ShopManager.AsyncBillingSetupResult> {
        protected override void StartAsyncFlow() {
            Instance.InitializeSystemPurchases();
        }
    }
    
    /// <summary>
    /// Maps a store product id (the sku) to the server product id, filled by MapSKUs and used by
    /// every store callback to find the SystemProduct.
    /// </summary>
    private Dictionary<string, string> skuToID = new Dictionary<string, string>();
    /// <summary>
    /// Skus for which the store reported a receipt at initialization; SystemProduct.IsBought reads
    /// it.
    /// </summary>
    private HashSet<string> purchases = new HashSet<string>();
    private HashSet<string> verfiedTransactions = new HashSet<string>();
    public bool IsBillingSupported { get; private set; }

    /// <summary>
    /// Only products active now are registered with the store. Each is registered under its bare
    /// sku for Google Play, and under the bundle identifier, a dot and the sku for the Apple App
    /// Store.
    /// </summary>
    public void MapSKUs(ConfigurationBuilder builder) {
        Debug.Log("Map SKU");
        DateTime currentTime = DateTime.UtcNow;
        foreach (SystemProduct product in SystemProducts.Values) {
            if (!product.IsActive(currentTime)) continue;
            Debug.LogFormat("Mapping sku: {0}", product.sku);
            skuToID[product.sku] = product.id;
            builder.AddProduct(product.sku, product.consumable ? ProductType.Consumable : ProductType.NonConsumable, new IDs() {
                { product.sku, GooglePlay.Name },
                { Application.bundleIdentifier + "." + product.sku, AppleAppStore.Name }
            });
        }
    }
    /// <summary>
    /// Does nothing once the shop is initialized. Otherwise it builds the store configuration with
    /// the Google Play public key and mapped products, and starts Unity IAP initialization, which
    /// reports back through OnInitialized or OnInitializeFailed.
    /// </summary>
    private void InitializeSystemPurchases() {
        if (shopInitialized) return;
        var _ = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(_);
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(GooglePlayDownloader.PublicKey);
        MapSKUs(builder);
        UnityPurchasing.Initialize(this, builder);
    }
    private bool IsBought(SystemProduct systemProduct) {
        return purchases.Contains(systemProduct.sku);
    }
    /// <summary>
    /// Two lookups: store id to server id, then server id to product. A miss at either step returns
    /// null.
    /// </summary>
    private SystemProduct GetSystemProduct(Product product) {
        SystemProduct sP = null;
        string ID;
        if (skuToID.TryGetValue(product.definition.id, out ID)
            && SystemProducts.TryGetValue(ID, out sP)) {
            return sP;
        }
        return null;
    }
    private bool shopInitialized = false;
    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        shopInitialized = true;
        mController = controller;
        mAppleExtensions = extensions.GetExtension<IAppleExtensions>();
        // This local copy hides the field of the same name. After the store prices are copied onto
        // its products, it is assigned back so the setter writes the prices to the cache file.
        CacheDictionary<string, SystemProduct> systemProducts = SystemProducts;
        foreach (Product p in controller.products.all) {
            if (p.hasReceipt) {
                purchases.Add(p.definition.id);
            }
            if (p.availableToPurchase) {
                string ID; SystemProduct systemProduct;
                if (skuToID.TryGetValue(p.definition.id, out ID)
                && systemProducts.TryGetValue(ID, out systemProduct)) {
                    systemProduct.storePrice = p.metadata.localizedPriceString;
                    systemProduct.currencyCode = p.metadata.isoCurrencyCode;
                    systemProduct.storePriceValue = (float)p.metadata.localizedPrice;
                    Debug.LogFormat("Product {0} loaded! Store price: {1}, Currency code: {2}, Price Value: {3}", systemProduct.sku, systemProduct.storePrice, systemProduct.currencyCode, systemProduct.storePriceValue);
                } else {
                    Debug.LogFormat("Unknown product sku: {0}", p.definition.id);
                }
            }
        }
        SystemProducts = systemProducts;
        IsBillingSupported = true;
        // Finishes the billing setup flow that LoadSystemProducts is waiting on.
        var action = AsyncBillingSetupResult.CurrentAction;
        if (action != null) {
            action.SetSuccess();
        } else {
            Debug.LogError("There is no initialization flow in action!");
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("Billing failed to initialize!");
        switch (error) {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
            default:
                Debug.Log("Unknown error!");
                break;
        }
        IsBillingSupported = true;
        // Finishes the waiting setup flow with error code -1 and the failure reason as its
        // message.
        var action = AsyncBillingSetupResult.CurrentAction;
        if (action != null) {
            action.SetError(-1, error.ToString());
        } else {
            Debug.LogError("There is no initialization flow in action!");
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        Product product = e.purchasedProduct;
        string savedID;
        SystemProduct systemProduct;
        // Purchases whose sku maps to no known system product are only logged.
        if (skuToID.TryGetValue(product.definition.id, out savedID) && SystemProducts.TryGetValue(savedID, out systemProduct)) {
            var currentBuyAction = AsyncPurchaseFlow<AsyncBuyResult>.CurrentAction;
            // The pending buy flow is finished only when it was started for this same sku. Any
            // other purchase (such as one delivered outside a buy flow) is processed with no flow
            // to report to.
            if (currentBuyAction != null && currentBuyAction.Data.sku != systemProduct.sku)
                currentBuyAction = null;
            // Verification runs asynchronously. Gold is credited only for consumable gold
            // products, and the pending store purchase is confirmed only after a passing response.
            Transaction.VerifyTransaction(systemProduct, e.purchasedProduct, response => {
                if (response.TransactionStatus == 0 || VersionFlagsCheck(response)) {
                    if (systemProduct.consumable && systemProduct.item == "gold") {
                        PlayerManager.Instance.AddGold(systemProduct.quantity);
                    }
                    mController.ConfirmPendingPurchase(product);
                    if (currentBuyAction != null) {
                        currentBuyAction.purchase = product;
                        currentBuyAction.SetSuccess();
                    }
                    CloudSaveManager.Instance.SaveCloudIfSafe();
                }
                else if (Errors.IsNetworkError(response.ErrorCode) 
                    && !SDK.IsServerDown && VersionFlagsCheck()) {
                    SDK.Ping(pingResp => {
                        ProcessPurchase(e);
                    });
                }
                else if (currentBuyAction != null) {
                    currentBuyAction.purchase = product;
                    currentBuyAction.SetError(-1, "Error");
                }
            });
        } else {
            Debug.LogErrorFormat("Invalid product: {0}!", product.definition.id);
        }
        // Complete is returned at once, before verification has answered, whatever its outcome
        // turns out to be.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Passes only when the SDK reports the server down, the device has some network reachability,
    /// and the versionFlags comparison succeeds.
    /// </summary>
    private bool VersionFlagsCheck(Transaction.VerifyTransactionResponse response) {
        if (SDK.IsServerDown && Application.internetReachability != NetworkReachability.NotReachable) {
            return VersionFlagsCheck();
        }
        return false;
    }

    /// <summary>
    /// Compares the configured versionFlags with a fixed constant. Both CanBuy and purchase
    /// verification depend on this result.
    /// </summary>
    private bool VersionFlagsCheck() {
        return versionFlags == 1097099553u;
    }

    /// <summary>
    /// Finishes only a pending buy flow for the same sku, with error code 1 and the failure reason
    /// as its message. Failures for unknown products are dropped without a log.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason error) {
        SystemProduct systemProduct = GetSystemProduct(product);
        if (systemProduct != null) {
            var currentBuyAction = AsyncPurchaseFlow<AsyncBuyResult>.CurrentAction;
            if (currentBuyAction != null && currentBuyAction.Data.sku == systemProduct.sku) {
                currentBuyAction.SetError(1, error.ToString());
            }
        }
    }
    #endregion

    #region FIELDS
    /// <summary>
    /// Set in OnInitialized and null before then. AsyncBuyResult and ProcessPurchase use it to
    /// start and confirm purchases.
    /// </summary>
    private IStoreController mController;
    private IAppleExtensions mAppleExtensions;
    #endregion
}
