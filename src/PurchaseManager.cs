/*
 * Manages in-app purchases: it caches store prices for the agent's consumable products, runs a
 * purchase through server pre-validation and the store, and sends each completed store receipt for
 * server validation. Start builds the cache items and launches CacheStoreData, which fills prices
 * whenever the state machine asks for a refresh. StartReceiptQueues must run before purchase
 * events arrive, because it creates receiptQueue and its coroutine subscribes
 * PurchaseEventHandler. Completed receipts are written to encrypted files, or kept in memory if
 * writing fails. One receipt at a time is then validated, and each is removed only once the
 * server's answer is final.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public sealed class PurchaseManager : MonoSingletonAuto<PurchaseManager>
{
	public delegate void IapCacheRefreshed();

	/// <summary>
	/// One purchasable product: its store id, the tier and quantities set by remote config, and the
	/// localized price filled in by CacheStoreData.
	/// </summary>
	public class IapItem
	{
		public string productId;

		public int priceTier;

		public SmartIAPItem itemInfo;

		public string lm_formatted_price;

		public string lm_currency_symbol;

		public string lm_currency_iso;

		public int quantity;

		public int offerQuantity;
	}

	/// <summary>
	/// Idle waits for IapCacheStartRefresh; FetchFromStore asks the store again; WaitForStore is
	/// the first pass, which waits for store data without issuing a request.
	/// </summary>
	private enum CacheState
	{
		Idle = 0,
		FetchFromStore = 1,
		WaitForStore = 2
	}

	/// <summary>
	/// Pairs a store receipt with the offer UID posted when the purchase event arrived, so the
	/// offer can be credited after validation.
	/// </summary>
	private class SmartIAPReceiptWrapper
	{
		public SmartIAPReceipt receipt;

		public string offerUID;
	}

	public enum PurchaseErrorCodes
	{
		Populate = 0,
		Cache = 1,
		Restricted = 2,
		Network = 3,
		Completed = 4,
		Cancelled = 5,
		PreFailed = 6,
		Failed = 7,
		Invalid = 8,
		InvalidCanRetry = 9,
		None = 10
	}

	public delegate void RequestPurchaseHandler(PurchaseErrorCodes errorCode, string errorText);

	private static readonly string receiptExt;

	private SmartIAPAgent iapAgent;

	private IapItem[] iapCacheItems;

	private bool iapCacheValid;

	private CacheState state;

	private IapCacheRefreshed iapCacheRefreshedHandler;

	/// <summary>
	/// Gate on receipt validation: ProcessReceiptQueues keeps it false until the menu is in
	/// main-menu mode, then validates one receipt per second.
	/// </summary>
	public static bool ProcessReceipts;

	/// <summary>
	/// True from ValidateReceipt until ValidateReceiptHandler runs; it blocks further dequeues and
	/// makes RequestPurchase fail with Cache.
	/// </summary>
	private bool isValidating;

	private List<SmartIAPReceiptWrapper> receiptQueue;

	private string purchaseStoreName;

	private string purchaseIapId;

	private int purchaseGoldQuantity;

	private int purchasePriceTier;

	private float purchaseTotalPricePaid;

	private string purchaseCurrencyCode;

	private string purchaseUid;

	private int purchaseOffers;

	private string purchaseOfferUID;

	private bool purchaseOffer;

	private RequestPurchaseHandler requestPurchaseCompletedHandler;

	private IapItem requestPurchaseItem;

	/// <summary>
	/// The file and memory fields identify the receipt under validation; at most one of them is
	/// set, and DeleteReceiptFromQueue uses it to remove that receipt.
	/// </summary>
	private string lastReceiptFilename;

	private SmartIAPReceiptWrapper lastMemoryReceipt;

	/// <summary>
	/// dataArr0 is filled by InitData from dataArr1 before every save or load, and it is passed
	/// with dataArr2 to the AES helpers.
	/// </summary>
	private static byte[] dataArr0 = new byte[32];

	private static readonly byte[] dataArr1;

	private static readonly byte[] dataArr2;

	public IapCacheRefreshed IapCacheRefreshedHandler
	{
		get
		{
			return iapCacheRefreshedHandler;
		}
		set
		{
			iapCacheRefreshedHandler = value;
		}
	}

	public bool IapCacheValid
	{
		get
		{
			return iapCacheValid;
		}
	}

	public IapItem[] IapCacheItems
	{
		get
		{
			return iapCacheItems;
		}
	}

	public bool ProcessingReceipts { get; private set; }

	/// <summary>
	/// True only when both singletons exist and the profile manager reports it is safe to send a
	/// request; server calls and the per-profile receipt folder depend on it.
	/// </summary>
	private static bool isProfileAccessible
	{
		get
		{
			bool result = false;
			if (MonoSingletonAuto<ProfileManager>.ValidInstance() && MonoSingletonAuto<ServerDataManager>.ValidInstance())
			{
				result = MonoSingletonAuto<ProfileManager>.Instance.SafeToRequest();
			}
			return result;
		}
	}

	public static bool isPurchasingEnabled
	{
		get
		{
			return true;
		}
	}

	public string PurchaseStoreName
	{
		get
		{
			return purchaseStoreName;
		}
	}

	public string PurchaseIapId
	{
		get
		{
			return purchaseIapId;
		}
	}

	public int PurchaseGoldQuantity
	{
		get
		{
			return purchaseGoldQuantity;
		}
	}

	public int PurchasePriceTier
	{
		get
		{
			return purchasePriceTier;
		}
	}

	public float PurchaseTotalPricePaid
	{
		get
		{
			return purchaseTotalPricePaid;
		}
	}

	public string PurchaseCurrencyCode
	{
		get
		{
			return purchaseCurrencyCode;
		}
	}

	public string PurchaseUid
	{
		get
		{
			return purchaseUid;
		}
	}

	public int PurchaseOffers
	{
		get
		{
			return purchaseOffers;
		}
	}

	public string PurchaseOfferUID
	{
		get
		{
			return purchaseOfferUID;
		}
	}

	static PurchaseManager()
	{
		receiptExt = ".R3";
		dataArr1 = new byte[32];
		dataArr2 = new byte[16];
	}

	/// <summary>
	/// Default quantities grow by 500 per index, so three SKUs start at 500, 1000 and 1500 until
	/// UpdateIapQuantities overrides them. Without an agent object nothing is cached and
	/// iapCacheItems stays null.
	/// </summary>
	private void Start()
	{
		GameObject gameObject = GameObject.Find("SmartIAPAgent");
		iapAgent = ((!(gameObject != null)) ? null : gameObject.GetComponent<SmartIAPAgent>());
		if ((bool)iapAgent)
		{
			int num = iapAgent.consumableProductSkus.Length;
			iapCacheItems = new IapItem[num];
			for (int i = 0; i < num; i++)
			{
				iapCacheItems[i] = new IapItem
				{
					productId = iapAgent.consumableProductSkus[i],
					quantity = i * 500 + 500,
					lm_formatted_price = string.Empty,
					lm_currency_symbol = string.Empty,
					lm_currency_iso = string.Empty
				};
			}
			StartIapCache();
		}
	}

	private void StartIapCache()
	{
		state = CacheState.WaitForStore;
		StartCoroutine(CacheStoreData());
	}

	/// <summary>
	/// Only acts when idle; a fetch already in progress is not restarted.
	/// </summary>
	public void IapCacheStartRefresh()
	{
		if (state == CacheState.Idle)
		{
			state = CacheState.FetchFromStore;
		}
	}

	public IapItem GetCacheItem(string id)
	{
		for (int i = 0; i < iapCacheItems.Length; i++)
		{
			if (IapCacheItems[i].productId == id)
			{
				return IapCacheItems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Runs for the component's lifetime. Each round waits for a refresh request and polls the
	/// listener until store data arrives, retrying every 10 seconds on a store error. It then
	/// copies every item's info and localized price into the cache.
	/// </summary>
	private IEnumerator CacheStoreData()
	{
		while (true)
		{
			while (state == CacheState.Idle)
			{
				yield return Core.WaitForEndOfFrame;
			}
			while (true)
			{
				if (state == CacheState.FetchFromStore)
				{
					SmartIAPListener.itemDataValid = false;
					SmartIAP.Instance().RefreshItems(iapAgent.consumableProductSkus, iapAgent.nonconsumableProductSkus, iapAgent.subscriptionProductSkus, iapAgent.samsungSkusMap);
				}
				else
				{
					// The first pass comes from WaitForStore and skips RefreshItems; if that data
					// has an error, the next try issues a real request.
					state = CacheState.FetchFromStore;
				}
				while (!SmartIAPListener.itemDataValid)
				{
					yield return Core.WaitForEndOfFrame;
				}
				if (!SmartIAPListener.itemDataError)
				{
					break;
				}
				yield return new WaitForSeconds(10f);
			}
			int numItems = iapCacheItems.Length;
			if (numItems == 0)
			{
				// With no products the cache is never marked valid, and the state is left at
				// FetchFromStore, so another fetch begins.
				continue;
			}
			bool error = false;
			SmartIAPItem[] items = new SmartIAPItem[iapCacheItems.Length];
			for (int i = 0; i < numItems; i++)
			{
				IapItem ici = iapCacheItems[i];
				items[i] = SmartIAP.Instance().GetItemInfo(ici.productId);
				// One missing product discards the whole round and sets FetchFromStore, so partial
				// prices are never published.
				if (items[i] == null)
				{
					error = true;
					break;
				}
			}
			if (!error)
			{
				for (int i = 0; i < numItems; i++)
				{
					IapItem ici = iapCacheItems[i];
					SmartIAPItem it = items[i];
					ici.itemInfo = it;
					ici.lm_formatted_price = MonoSingletonAuto<LanguageManager>.Instance.FormatPrice(it.currency, it.price, it.formattedPrice, out ici.lm_currency_iso, out ici.lm_currency_symbol);
				}
				iapCacheValid = true;
				if (iapCacheRefreshedHandler != null)
				{
					iapCacheRefreshedHandler();
				}
				state = CacheState.Idle;
			}
			else
			{
				state = CacheState.FetchFromStore;
			}
		}
	}

	/// <summary>
	/// Reads the experiment value as "sku=qty|sku=qty" and sets both quantity and offerQuantity of
	/// matching items. It returns how many items were not updated, e.g. 3 items and two valid pairs
	/// give 1. Any exception returns 1.
	/// </summary>
	public int UpdateIapQuantities()
	{
		int num;
		try
		{
			int num2 = iapCacheItems.Length;
			num = num2;
			MetaExperiment experimentValue = MetaExperimentManager.GetExperimentValue("goldPurchase");
			if (experimentValue != null)
			{
				string[] array = experimentValue.Value.Split('|');
				foreach (string text in array)
				{
					string[] array2 = text.Split('=');
					if (array2.Length == 2)
					{
						for (int j = 0; j < num2; j++)
						{
							if (iapCacheItems[j].productId != array2[0])
							{
								continue;
							}
							// A parse failure still lets TryParse write 0 into quantity, but
							// offerQuantity and the count are left alone.
							if (int.TryParse(array2[1], out iapCacheItems[j].quantity))
							{
								iapCacheItems[j].offerQuantity = iapCacheItems[j].quantity;
								num--;
							}
							break;
						}
					}
				}
			}
		}
		catch (Exception)
		{
			num = 1;
		}
		return num;
	}

	/// <summary>
	/// Same scheme as UpdateIapQuantities, applied to priceTier and using comma-separated
	/// "sku=tier" pairs from the meta constants.
	/// </summary>
	public int UpdateIapTiers()
	{
		int num;
		try
		{
			int num2 = iapCacheItems.Length;
			num = num2;
			string goldTiersA = MetaConstsManager.metaConsts.goldTiersA;
			if (!string.IsNullOrEmpty(goldTiersA))
			{
				string[] array = goldTiersA.Split(',');
				foreach (string text in array)
				{
					string[] array2 = text.Split('=');
					if (array2.Length != 2)
					{
						continue;
					}
					for (int j = 0; j < num2; j++)
					{
						if (iapCacheItems[j].productId != array2[0])
						{
							continue;
						}
						if (int.TryParse(array2[1], out iapCacheItems[j].priceTier))
						{
							num--;
						}
						break;
					}
				}
			}
		}
		catch (Exception)
		{
			num = 1;
		}
		return num;
	}

	public void StartReceiptQueues()
	{
		receiptQueue = new List<SmartIAPReceiptWrapper>(4);
		StartCoroutine(ProcessReceiptQueues());
	}

	/// <summary>
	/// The first branch runs once: it waits until prices are cached and the profile is reachable,
	/// applies the remote quantities and tiers, and only then subscribes to purchase events, so
	/// receipts get tier and price data. After that it ticks once per second.
	/// </summary>
	private IEnumerator ProcessReceiptQueues()
	{
		while (true)
		{
			if (!ProcessingReceipts)
			{
				while (!IapCacheValid || !isProfileAccessible)
				{
					yield return new WaitForSeconds(1f / 5f);
				}
				UpdateIapQuantities();
				UpdateIapTiers();
				SmartIAPListener.onPurchaseEvent += PurchaseEventHandler;
				ProcessingReceipts = true;
				continue;
			}
			yield return new WaitForSeconds(1f);
			if (!ProcessReceipts)
			{
				if (MonoSingleton<MenuController>.ValidInstance(false) && MenuController.GetMode() == MenuController.MenuModes.mainMenu)
				{
					ProcessReceipts = true;
				}
			}
			else
			{
				ProcessNextReceipt();
			}
		}
	}

	/// <summary>
	/// Fires for every store purchase event. Null receipt fields become empty strings and a missing
	/// purchase time becomes server time, because SaveReceipt writes every field and formats the
	/// time. Only Completed events queue a receipt; every outcome is logged and reported to the
	/// pending request handler.
	/// </summary>
	private void PurchaseEventHandler(SmartIAPListener.IAPEventStatus eventType, string sku, string libErrorText, SmartIAPReceipt receipt)
	{
		MonoSingletonAuto<AnalyticsDataManager>.Instance.IgnoreSessionEnd(false);
		if (sku == null)
		{
			return;
		}
		if (receipt == null)
		{
			receipt = new SmartIAPReceipt();
		}
		libErrorText = libErrorText ?? string.Empty;
		receipt.sku = receipt.sku ?? string.Empty;
		receipt.purchaseTime = (receipt.purchaseTime.HasValue ? receipt.purchaseTime : MonoSingletonAuto<AnalyticsDataManager>.Instance.GetServerTime());
		receipt.orderId = receipt.orderId ?? string.Empty;
		receipt.purchaseToken = receipt.purchaseToken ?? string.Empty;
		receipt.purchaseState = receipt.purchaseState ?? string.Empty;
		receipt.packageName = receipt.packageName ?? string.Empty;
		receipt.originalJson = receipt.originalJson ?? string.Empty;
		receipt.developerPayload = receipt.developerPayload ?? string.Empty;
		receipt.data = receipt.data ?? string.Empty;
		SmartIAPReceiptWrapper smartIAPReceiptWrapper = new SmartIAPReceiptWrapper();
		smartIAPReceiptWrapper.receipt = receipt;
		// The offer UID is captured now, at event time, so it is saved with the receipt and passed
		// to server validation later.
		smartIAPReceiptWrapper.offerUID = MonoSingletonAuto<OfferManager>.Instance.PostedOfferUID() ?? string.Empty;
		purchaseStoreName = SmartIAPListener.StoreName;
		purchaseIapId = sku;
		IapItem cacheItem = GetCacheItem(sku);
		if (cacheItem != null)
		{
			purchasePriceTier = cacheItem.priceTier;
			purchaseTotalPricePaid = ((cacheItem.itemInfo == null) ? 0f : cacheItem.itemInfo.price);
			purchaseCurrencyCode = cacheItem.lm_currency_iso;
		}
		PurchaseErrorCodes errorCode = PurchaseErrorCodes.None;
		string errorText = string.Empty;
		switch (eventType)
		{
		case SmartIAPListener.IAPEventStatus.Completed:
			EnqueueReceipt(smartIAPReceiptWrapper);
			if (purchaseOffers != 0)
			{
				MonoSingletonAuto<AnalyticsDataManager>.Instance.OfferSucceed(MonoSingletonAuto<OfferManager>.Instance.GetCurrentOfferID());
			}
			errorCode = PurchaseErrorCodes.Completed;
			errorText = libErrorText;
			break;
		case SmartIAPListener.IAPEventStatus.Cancelled:
			errorCode = PurchaseErrorCodes.Cancelled;
			errorText = libErrorText;
			break;
		case SmartIAPListener.IAPEventStatus.Failed:
			errorCode = PurchaseErrorCodes.Failed;
			errorText = libErrorText;
			IapCacheStartRefresh();
			break;
		}
		MonoSingletonAuto<AnalyticsDataManager>.Instance.IapAction("BuyEnd", errorCode, errorText);
		ExecShopPurchaseHandler(errorCode, errorText);
	}

	/// <summary>
	/// Writes the ten fields, each followed by a vertical tab, as UTF-8. These bytes are encrypted
	/// with ServerDataManager.EncryptAes and stored as Base64 in a file named from the data hash.
	/// On any failure the partly written file is deleted, and false sends the receipt to the memory
	/// queue.
	/// </summary>
	private bool SaveReceipt(SmartIAPReceiptWrapper wrapper)
	{
		bool result = false;
		string text = string.Empty;
		try
		{
			SmartIAPReceipt receipt = wrapper.receipt;
			if (receipt != null)
			{
				InitData();
				StringBuilder value = new StringBuilder(3072);
				text = MakeReceiptFilename(receipt);
				FileInfo fileInfo = new FileInfo(text);
				if (fileInfo.Directory != null)
				{
					fileInfo.Directory.Create();
					value.Append(wrapper.receipt.sku).Append('\u000b');
					value.Append(ZALVATIAAnalyticsManager.ToISO8601(wrapper.receipt.purchaseTime.Value)).Append('\u000b');
					value.Append(wrapper.receipt.orderId).Append('\u000b');
					value.Append(wrapper.receipt.purchaseToken).Append('\u000b');
					value.Append(wrapper.receipt.purchaseState).Append('\u000b');
					value.Append(wrapper.receipt.packageName).Append('\u000b');
					value.Append(wrapper.receipt.originalJson).Append('\u000b');
					value.Append(wrapper.receipt.developerPayload).Append('\u000b');
					value.Append(wrapper.receipt.data).Append('\u000b');
					value.Append(wrapper.offerUID).Append('\u000b');
					byte[] bytes = Encoding.UTF8.GetBytes(value.ToString());
					byte[] bytes2 = ServerDataManager.EncryptAes(bytes, dataArr0, dataArr2);
					string contents = Convert.ToBase64String(bytes2);
					File.WriteAllText(fileInfo.FullName, contents);
					result = true;
				}
			}
		}
		catch
		{
		}
		if (!result)
		{
			DeleteFile(text);
		}
		return result;
	}

	/// <summary>
	/// Reverses SaveReceipt. The trailing separator leaves one extra empty element, so a full
	/// record splits into 11. Nine fields are required, and the tenth, the offer UID, stays empty
	/// if absent. Any read, decode or decrypt error returns false and leaves the wrapper partly
	/// filled.
	/// </summary>
	private bool LoadReceipt(string filename, ref SmartIAPReceiptWrapper wrapper)
	{
		bool result = false;
		try
		{
			InitData();
			if (BririTec.IO.File.Exists(filename))
			{
				string text = BririTec.IO.File.ReadAllText(filename);
				byte[] bytes = Convert.FromBase64String(text);
				byte[] bytes2 = ServerDataManager.DecryptAes(bytes, dataArr0, dataArr2);
				string text2 = Encoding.UTF8.GetString(bytes2, 0, bytes2.Length);
				string[] array = text2.Split('\u000b');
				if (array.Length >= 9)
				{
					wrapper.receipt.sku = array[0];
					wrapper.receipt.purchaseTime = ZALVATIAAnalyticsManager.FromISO8601(array[1]);
					wrapper.receipt.orderId = array[2];
					wrapper.receipt.purchaseToken = array[3];
					wrapper.receipt.purchaseState = array[4];
					wrapper.receipt.packageName = array[5];
					wrapper.receipt.originalJson = array[6];
					wrapper.receipt.developerPayload = array[7];
					wrapper.receipt.data = array[8];
					wrapper.offerUID = string.Empty;
					if (array.Length >= 10)
					{
						wrapper.offerUID = array[9];
					}
					result = true;
				}
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Picks a random receipt file from the current profile's folder, or null if there is none.
	/// </summary>
	private static string GetReceiptFile()
	{
		string result = null;
		try
		{
			string value = ReceiptDir();
			if (BririTec.IO.Directory.Exists(value))
			{
				string[] files = BririTec.IO.Directory.GetFiles(value, "*" + receiptExt);
				if (files.Length != 0)
				{
					result = files[UnityEngine.Random.Range(0, files.Length)];
				}
			}
		}
		catch
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// The disk is tried first, so a receipt survives a restart. Only a failed save keeps it in
	/// memory for this session.
	/// </summary>
	private void EnqueueReceipt(SmartIAPReceiptWrapper receiptWrapper)
	{
		if (!SaveReceipt(receiptWrapper))
		{
			lock (receiptQueue)
			{
				receiptQueue.Add(receiptWrapper);
			}
		}
	}

	/// <summary>
	/// Memory receipts are validated before files, each chosen at random. The chosen source is
	/// recorded so the handler deletes that one receipt. A file that fails to load is skipped this
	/// tick and stays on disk.
	/// </summary>
	private void DequeReceipt()
	{
		SmartIAPReceiptWrapper smartIAPReceiptWrapper = null;
		lock (receiptQueue)
		{
			if (receiptQueue.Count != 0)
			{
				smartIAPReceiptWrapper = receiptQueue[UnityEngine.Random.Range(0, receiptQueue.Count)];
			}
		}
		if (smartIAPReceiptWrapper != null)
		{
			lastReceiptFilename = string.Empty;
			lastMemoryReceipt = smartIAPReceiptWrapper;
			ValidateReceipt(smartIAPReceiptWrapper);
			return;
		}
		string receiptFile = GetReceiptFile();
		if (receiptFile != null)
		{
			smartIAPReceiptWrapper = new SmartIAPReceiptWrapper();
			smartIAPReceiptWrapper.receipt = new SmartIAPReceipt();
			smartIAPReceiptWrapper.offerUID = string.Empty;
			if (LoadReceipt(receiptFile, ref smartIAPReceiptWrapper))
			{
				lastReceiptFilename = receiptFile;
				lastMemoryReceipt = null;
				ValidateReceipt(smartIAPReceiptWrapper);
			}
		}
	}

	/// <summary>
	/// For a file receipt this re-reads the file; it must be called before DeleteReceiptFromQueue
	/// removes it.
	/// </summary>
	private SmartIAPReceiptWrapper GetLastReceipt()
	{
		if (lastMemoryReceipt != null)
		{
			return lastMemoryReceipt;
		}
		SmartIAPReceiptWrapper smartIAPReceiptWrapper = new SmartIAPReceiptWrapper();
		smartIAPReceiptWrapper.receipt = new SmartIAPReceipt();
		smartIAPReceiptWrapper.offerUID = string.Empty;
		if (LoadReceipt(lastReceiptFilename, ref smartIAPReceiptWrapper))
		{
			return smartIAPReceiptWrapper;
		}
		return null;
	}

	private void DeleteReceiptFromQueue()
	{
		if (lastMemoryReceipt != null)
		{
			lock (receiptQueue)
			{
				if (receiptQueue.Contains(lastMemoryReceipt))
				{
					receiptQueue.Remove(lastMemoryReceipt);
				}
			}
			lastMemoryReceipt = null;
		}
		else
		{
			DeleteFile(lastReceiptFilename);
			lastReceiptFilename = string.Empty;
		}
	}

	private void ProcessNextReceipt()
	{
		if (!isValidating && isProfileAccessible)
		{
			DequeReceipt();
		}
	}

	/// <summary>
	/// Only the signature and JSON message taken from receipt.data, plus the offer UID, go to the
	/// server.
	/// </summary>
	private void ValidateReceipt(SmartIAPReceiptWrapper receiptWrapper)
	{
		string offerUID = receiptWrapper.offerUID;
		SmartIAPReceipt receipt = receiptWrapper.receipt;
		isValidating = true;
		string sig;
		string msg;
		GetReceiptData(receipt, out sig, out msg);
		MonoSingletonAuto<ProfileManager>.Instance.RequestPurchaseValidateGoogle(sig, msg, offerUID, ValidateReceiptHandler);
	}

	/// <summary>
	/// A success deletes the receipt and credits its offer. On a server error an AppStoreError
	/// still counts as final (Invalid) and deletes the receipt. Any other error keeps it for retry
	/// (InvalidCanRetry) and goes to the general server error handler.
	/// </summary>
	private void ValidateReceiptHandler(bool serverError)
	{
		PurchaseErrorCodes purchaseErrorCodes = PurchaseErrorCodes.Completed;
		string errorText = string.Empty;
		bool flag = true;
		bool flag2 = MonoSingletonAuto<ServerDataManager>.Instance.GetErrorType() == ServerDataManager.ServerErrorType.AppStoreError;
		if (serverError)
		{
			errorText = MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString();
			if (!flag2)
			{
				flag = false;
			}
			purchaseErrorCodes = (flag ? PurchaseErrorCodes.Invalid : PurchaseErrorCodes.InvalidCanRetry);
		}
		MonoSingletonAuto<AnalyticsDataManager>.Instance.IapAction("VerifyEnd", purchaseErrorCodes, errorText);
		// Fetched before the deletion below, because deletion clears lastMemoryReceipt or removes
		// the file.
		SmartIAPReceiptWrapper lastReceipt = GetLastReceipt();
		if (flag)
		{
			DeleteReceiptFromQueue();
		}
		isValidating = false;
		if (serverError && !flag2)
		{
			ServerErrorHandler.ProcessServerError();
		}
		if (!serverError)
		{
			Debug.Log("PURCHASE COMPLETE NO ERRORS");
			if (lastReceipt == null)
			{
				Debug.Log("LAST RECEIPT IS NULL");
			}
			else
			{
				Debug.Log("LAST RECEIPT OK - OFFER UID = " + lastReceipt.offerUID);
			}
			if (lastReceipt != null)
			{
				MonoSingletonAuto<OfferManager>.Instance.OnOfferPurchaseVerified(lastReceipt.offerUID);
			}
		}
	}

	/// <summary>
	/// Clears the purchase details shown to analytics and records whether offers are showing;
	/// RequestPurchase then chooses offerQuantity when showOffers is nonzero.
	/// </summary>
	public void PrepareToPurchase(int showOffers)
	{
		purchaseStoreName = string.Empty;
		purchaseIapId = string.Empty;
		purchaseGoldQuantity = 0;
		purchasePriceTier = 0;
		purchaseTotalPricePaid = 0f;
		purchaseCurrencyCode = string.Empty;
		purchaseUid = string.Empty;
		purchaseOffers = showOffers;
	}

	/// <summary>
	/// Records the purchase details, then checks in order: cache ready and no validation running,
	/// purchasing enabled, profile reachable. The first failed check reports Cache, Restricted or
	/// Network through the handler. Otherwise the server pre-validates and RequestPurchase1
	/// continues.
	/// </summary>
	public void RequestPurchase(IapItem item, bool offerFlag, RequestPurchaseHandler _requestPurchaseCompletedHandler)
	{
		purchaseStoreName = SmartIAPListener.StoreName;
		purchaseIapId = item.productId;
		purchaseGoldQuantity = ((purchaseOffers == 0) ? item.quantity : item.offerQuantity);
		purchasePriceTier = item.priceTier;
		purchaseTotalPricePaid = ((item.itemInfo == null) ? 0f : item.itemInfo.price);
		purchaseCurrencyCode = item.lm_currency_iso;
		// The server time in round-trip "o" format serves as this purchase's UID.
		purchaseUid = MonoSingletonAuto<AnalyticsDataManager>.Instance.GetServerTime().ToString("o");
		purchaseOfferUID = MonoSingletonAuto<OfferManager>.Instance.PostedOfferUID();
		purchaseOffer = offerFlag;
		requestPurchaseItem = item;
		requestPurchaseCompletedHandler = _requestPurchaseCompletedHandler;
		if (!iapCacheValid || isValidating)
		{
			MonoSingletonAuto<AnalyticsDataManager>.Instance.IapAction("PreBuyStart", PurchaseErrorCodes.Cache, string.Empty);
			ExecShopPurchaseHandler(PurchaseErrorCodes.Cache, string.Empty);
		}
		else if (!isPurchasingEnabled)
		{
			MonoSingletonAuto<AnalyticsDataManager>.Instance.IapAction("PreBuyStart", PurchaseErrorCodes.Restricted, string.Empty);
			ExecShopPurchaseHandler(PurchaseErrorCodes.Restricted, string.Empty);
		}
		else if (!isProfileAccessible)
		{
			MonoSingletonAuto<AnalyticsDataManager>.Instance.IapAction("PreBuyStart", PurchaseErrorCodes.Network, string.Empty);
			ExecShopPurchaseHandler(PurchaseErrorCodes.Network, string.Empty);
		}
		else
		{
			UIHelper.ShowServerWaitDialog(-1f);
			MonoSingletonAuto<AnalyticsDataManager>.Instance.IapAction("PreBuyStart", PurchaseErrorCodes.None, string.Empty);
			MonoSingletonAuto<ProfileManager>.Instance.RequestPurchasePreValidate(purchaseIapId, purchaseCurrencyCode, purchaseTotalPricePaid.ToString(), purchaseGoldQuantity, RequestPurchase1);
		}
	}

	/// <summary>
	/// On success it opens the store purchase, and the result later arrives in
	/// PurchaseEventHandler. The posted offer UID is consumed only when this is not an offer
	/// purchase. On failure it reports PreFailed with the server's error text.
	/// </summary>
	private void RequestPurchase1(bool serverError)
	{
		UIHelper.DismissServerWaitDialog();
		if (!serverError)
		{
			MonoSingletonAuto<AnalyticsDataManager>.Instance.IgnoreSessionEnd(true);
			MonoSingletonAuto<AnalyticsDataManager>.Instance.IapAction("PreBuyEnd", PurchaseErrorCodes.None, string.Empty);
			if (!purchaseOffer)
			{
				MonoSingletonAuto<OfferManager>.Instance.ConsumePostedOfferUID();
			}
			SmartIAP.Instance().Purchase(requestPurchaseItem.productId, MonoSingletonAuto<ProfileManager>.Instance.InviteID());
			return;
		}
		PurchaseErrorCodes purchaseErrorCodes = PurchaseErrorCodes.PreFailed;
		string errorString = MonoSingletonAuto<ServerDataManager>.Instance.GetErrorString();
		MonoSingletonAuto<AnalyticsDataManager>.Instance.IapAction("PreBuyEnd", purchaseErrorCodes, errorString);
		ExecShopPurchaseHandler(purchaseErrorCodes, errorString);
		ServerErrorHandler.ProcessServerError();
	}

	/// <summary>
	/// The handler is cleared after one call, so each request gets a single result even if later
	/// events arrive.
	/// </summary>
	private void ExecShopPurchaseHandler(PurchaseErrorCodes errorCode, string errorText)
	{
		if (requestPurchaseCompletedHandler != null)
		{
			requestPurchaseCompletedHandler(errorCode, errorText);
			requestPurchaseCompletedHandler = null;
		}
	}

	/// <summary>
	/// Receipts live in a subfolder named by the invite ID while the profile is reachable, and
	/// otherwise in the bare persistent data path.
	/// </summary>
	private static string ReceiptDir()
	{
		string result = Application.persistentDataPath;
		try
		{
			if (isProfileAccessible)
			{
				result = Path.Combine(Application.persistentDataPath, MonoSingletonAuto<ProfileManager>.Instance.InviteID());
			}
		}
		catch
		{
			result = Application.persistentDataPath;
		}
		return result;
	}

	/// <summary>
	/// The name is the data string's hash in eight hex digits, e.g. a hash of 255 gives
	/// "000000FF.R3". Receipts with equal data map to the same file.
	/// </summary>
	private static string MakeReceiptFilename(SmartIAPReceipt receipt)
	{
		int num = ((receipt == null || receipt.data == null) ? 0 : receipt.data.GetHashCode());
		return Path.Combine(ReceiptDir(), num.ToString("X8") + receiptExt);
	}

	private void DeleteFile(string filename)
	{
		try
		{
			if (!string.IsNullOrEmpty(filename) && BririTec.IO.File.Exists(filename))
			{
				BririTec.IO.File.Delete(filename);
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// sig is the text between the last two double quotes. msg runs from the first '{' after index
	/// 0 to the next '}'. For {"p":{"a":1},"s":"XYZ"} this gives sig XYZ and msg {"a":1}. Data
	/// shorter than 16 characters, or any exception, leaves both empty.
	/// </summary>
	private void GetReceiptData(SmartIAPReceipt receipt, out string sig, out string msg)
	{
		try
		{
			sig = string.Empty;
			msg = string.Empty;
			if (receipt != null && receipt.data != null && receipt.data.Length >= 16)
			{
				int num = receipt.data.LastIndexOf('"');
				if (num > 0)
				{
					int num2 = receipt.data.LastIndexOf('"', num - 1);
					if (num2 >= 0)
					{
						sig = receipt.data.Substring(num2 + 1, num - num2 - 1);
					}
				}
				int num3 = receipt.data.IndexOf('{', 1);
				if (num3 >= 0)
				{
					int num4 = receipt.data.IndexOf('}', num3 + 1);
					if (num4 >= 0)
					{
						msg = receipt.data.Substring(num3, num4 - num3 + 1);
					}
				}
			}
		}
		catch
		{
			sig = string.Empty;
			msg = string.Empty;
		}
	}

	/// <summary>
	/// XORs each byte of dataArr1 with the UTF-8 bytes of the literal, read at index 0 and then
	/// backwards with wraparound. For the 11-byte literal the order is 0, 10, 9, ..., 1, 0, 10
	/// across the 32 bytes.
	/// </summary>
	private void InitData()
	{
		byte[] bytes = Encoding.UTF8.GetBytes("UnityEngine");
		int num = 0;
		int num2 = 0;
		for (; num < dataArr0.Length; num++)
		{
			dataArr0[num] = (byte)(dataArr1[num] ^ bytes[num2]);
			if (--num2 < 0)
			{
				num2 = bytes.Length - 1;
			}
		}
	}
}
