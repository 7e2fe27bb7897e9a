/*
 * Loads offer content records from a server JSON file, indexes them by uid and registers each
 * record's images as remote texture assets. LoadData2 requests the file, and its callback parses
 * the list, then runs BuildContentMap and RegisterRemoteContent over the same offerContentList.
 * Asset ids take the form "friendlyID:key" from CreateContentID, so ValidateContentID can later
 * check whether a given offer image was registered.
 */
using System;
using System.Collections.Generic;

public class OfferContentManager : MonoSingletonAuto<OfferContentManager>
{
	[Serializable]
	public class OfferContent
	{
		public string friendlyID;

		public string contentID;

		public string uid;

		public string dialogID;

		public string[] contentImages;

		public string[] textMapping;

		public string languageID;

		/// <summary>
		/// Built from textMapping on the first GetTextKey call and reused after that.
		/// </summary>
		private Dictionary<string, string> resolvedTextMapping;

		/// <summary>
		/// Returns the mapped text key for controlKey, or controlKey itself when no mapping
		/// matches.
		/// </summary>
		public string GetTextKey(string controlKey)
		{
			if (resolvedTextMapping == null)
			{
				resolvedTextMapping = new Dictionary<string, string>();
				string[] array = textMapping;
				foreach (string text in array)
				{
					// Two-part entries map "TextBlock:<name>", and three-part entries add a
					// prefix, e.g. "Hdr:Title:KEY_X" maps "Hdr_TextBlock:Title" to "KEY_X". Any
					// other part count adds nothing, and a later duplicate key replaces an earlier
					// one.
					string[] array2 = text.Split(':');
					if (array2.Length == 2)
					{
						string key = "TextBlock:" + array2[0];
						string value = array2[1];
						resolvedTextMapping[key] = value;
					}
					if (array2.Length == 3)
					{
						string key2 = array2[0] + "_TextBlock:" + array2[1];
						string value2 = array2[2];
						resolvedTextMapping[key2] = value2;
					}
				}
			}
			if (!resolvedTextMapping.ContainsKey(controlKey))
			{
				return controlKey;
			}
			return resolvedTextMapping[controlKey];
		}
	}

	private string[] activeContentIDs;

	private List<OfferContent> offerContentList = new List<OfferContent>();

	private Dictionary<string, OfferContent> offerContentMap = new Dictionary<string, OfferContent>();

	public void LoadData2()
	{
		// The callback returns false when parsing or registration throws; the exception is logged.
		MonoSingletonAuto<ServerDataManager>.Instance.RequestDataFile("OfferContent.JSON", delegate(string data)
		{
			try
			{
				offerContentList = ZalleLix.ToObject<List<OfferContent>>(data, ZalleLix.JsonLib.FastJson);
				BuildContentMap();
				RegisterRemoteContent();
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogError(ex.ToString());
				return false;
			}
			return true;
		});
	}

	private void BuildContentMap()
	{
		// Cleared first so a reload drops uids that are gone; with duplicate uids the last record
		// wins.
		offerContentMap.Clear();
		foreach (OfferContent offerContent in offerContentList)
		{
			offerContentMap[offerContent.uid] = offerContent;
		}
	}

	private void RegisterRemoteContent()
	{
		string offerContentURL = MetaConstsManager.metaConsts.offerContentURL;
		foreach (OfferContent offerContent in offerContentList)
		{
			string[] contentImages = offerContent.contentImages;
			foreach (string text in contentImages)
			{
				// Each image entry is "key:fileName", and the key becomes part of the asset id.
				string[] array = text.Split(':');
				string key = array[0];
				string text2 = array[1];
				string text3 = CreateContentID(offerContent.friendlyID, key);
				if (UIManager.Definition == UIDefinition.HD)
				{
					text2 = text2.Replace(".png", "@2x.png");
					text2 = text2.Replace(".jpg", "@2x.jpg");
				}
				// e.g. base ".../offers", contentID "c1" and file "a.png" give
				// ".../offers/c1/a.png".
				string url = offerContentURL + "/" + offerContent.contentID + "/" + text2;
				MonoSingletonAuto<RemoteContentManager>.Instance.RegisterRemoteAsset(text3, RemoteContentManager.ContentType.texture, string.Empty, url);
			}
		}
	}

	public string CreateContentID(string friendlyID, string key)
	{
		return friendlyID + ":" + key;
	}

	public bool ValidateContentID(string friendlyID, string key)
	{
		string text = CreateContentID(friendlyID, key);
		return MonoSingletonAuto<RemoteContentManager>.Instance.HasRemoteAsset(text);
	}

	public OfferContent GetOfferContentByFriendlyID(string id)
	{
		// Linear search that returns the first match, or null when none matches.
		return offerContentList.Find((OfferContent x) => x.friendlyID == id);
	}
}
