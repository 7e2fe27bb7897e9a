/*
 * Downloads registered remote images into Texture2D objects and caches them by id. A caller
 * registers an id with a URL through RegisterRemoteAsset and starts a load with LoadRemoteTexture,
 * which runs a coroutine on this singleton. Once the callback fires, GetRemoteTexture reads the
 * cached result, and ReleaseRemoteTexture destroys a cached texture and forgets it. The callback's
 * bool is true only when the id is unregistered or the download reports an error; a cached hit and
 * a fresh load both report false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemoteContentManager : MonoSingletonAuto<RemoteContentManager>
{
	private class RemoteContentInfo
	{
		public string id;
		public ContentType type;
		public string srcAsset;
		public string url;

		public RemoteContentInfo(string _id, ContentType _type, string _srcAsset, string _url)
		{
			this.id = _id;
			this.type = _type;
			this.srcAsset = _srcAsset;
			this.url = _url;
		}
	};

	public enum ContentType
	{
		texture = 0,
	};

	// member
	private Dictionary<string, RemoteContentInfo> remoteContentMap = new Dictionary<string, RemoteContentInfo>();
	private Dictionary<string, Texture2D> remoteTextureMap = new Dictionary<string, Texture2D>();

	// method
	public void RegisterRemoteAsset(string id, ContentType type, string srcAsset, string url)
	{
		this.remoteContentMap[id] = new RemoteContentInfo(id, type, srcAsset, url);
	}

	public bool HasRemoteAsset(string id)
	{
		return this.remoteContentMap.ContainsKey(id);
	}

	public void LoadRemoteTexture(string id, Action<bool> del)
	{
		StartCoroutine(LoadRemoteTexture_Async(id, del));
	}

	public Texture2D GetRemoteTexture(string id)
	{
		if(!this.remoteTextureMap.ContainsKey(id)) return null;
		return this.remoteTextureMap[id];
	}

	public void ReleaseRemoteTexture(string id)
	{
		if(!this.remoteTextureMap.ContainsKey(id)) return;

		Texture2D tex = this.remoteTextureMap[id];
		// The texture is destroyed before its map entry is removed, so GetRemoteTexture returns
		// null for this id afterwards.
		Destroy(tex);

		this.remoteTextureMap.Remove(id);
	}

	private IEnumerator LoadRemoteTexture_Async(string id, Action<bool> del)
	{
		if(!this.remoteContentMap.ContainsKey(id))
		{
			del(true);
			yield break;
		}
		if(this.remoteTextureMap.ContainsKey(id))
		{
			del(false);
			yield break;
		}

		RemoteContentInfo info = this.remoteContentMap[id];
		using(WWW www = new WWW(info.url))
		{
			while(!www.isDone)
			{
				yield return null;
			}

			if(string.IsNullOrEmpty(www.error))
			{
				// Another load of the same id may have stored a texture while this download ran,
				// so that texture is kept and these bytes are dropped.
				if(this.remoteTextureMap.ContainsKey(id))
				{
					del(false);
					yield break;
				}
				// LoadImage replaces the 8x8 size with the dimensions of the decoded image.
				Texture2D tex = new Texture2D(8, 8);
				tex.LoadImage(www.bytes);
				tex.wrapMode = TextureWrapMode.Clamp;
				tex.name = id;

				this.remoteTextureMap[id] = tex;

				del(false);
				yield break;
			}
			else
			{
				Debug.LogError("WWW ERROR : " + www.error + " [URL:" + info.url + "]");
				del(true);
			}
		}
	}
}
