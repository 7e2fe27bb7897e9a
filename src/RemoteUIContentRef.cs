using UnityEngine;
using P31RestKit;

/// This object placed in Unity's hierarchy gives a reference to the actual remote content,
/// to be reloaded from web as necessary.
///
public class RemoteUIContentRef : MonoBehaviour
{
	public string contentID;				// id/key that identifies where the content comes from in web
	public string contentTarget;			// e.g., in what prefab to look for elements defined by the remote content

	public bool HasValidContent()
	{
		return !string.IsNullOrEmpty(contentID);
	}

}
