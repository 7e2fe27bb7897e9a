/*
 * Checks FindInChildren on a root object: it finds a descendant under a deactivated parent by
 * name, by component type with or without a name, and returns null when the name is unknown.
 */
using UnityEngine;
using Xunit;

public class HelperTests : EngineReset
{
	[Fact]
	public void FindInChildrenSearchesInactiveDescendantsByName()
	{
		var root = new GameObject("Dialog");
		var panel = new GameObject("Panel");
		panel.transform.parent = root.transform;
		var button = new GameObject("Button:OK");
		button.transform.parent = panel.transform;
		var collider = button.AddComponent<BoxCollider>();
		panel.SetActive(false);

		Assert.Same(button, root.FindInChildren("Button:OK"));
		Assert.Same(collider, root.FindInChildren<BoxCollider>("Button:OK"));
		Assert.Same(collider, root.FindInChildren<BoxCollider>());
		Assert.Null(root.FindInChildren("Button:Cancel"));
		// "Panel" exists but holds no BoxCollider, so the typed lookup by that name returns null.
		Assert.Null(root.FindInChildren<BoxCollider>("Panel"));
	}
}
