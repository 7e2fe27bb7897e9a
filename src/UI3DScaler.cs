/*
 * Adapts a 3D object inside the UI to the current definition scalar, and shows or hides its meshes
 * along with the nearest UI element. Start captures the base depth, or the base local position,
 * and applies the scale once. Update can reapply it every frame. On each change in that element's
 * visibility, Update switches every MeshRenderer under the element.
 */
using UnityEngine;

public sealed class UI3DScaler : MonoBehaviour
{	
	public bool			constantUpdate;
	private UIElement	element;
	private UIElement	parentElement;
	
	/// <summary>
	/// Nullable so that the first Update always counts as a change and sets the renderers,
	/// whichever visibility it finds.
	/// </summary>
	private bool?		previousVisibility;
	
	private float		scale		= 1;
	
	private int			baseDepth;
	private Vector3		basePosition;
	
	
	private void DoScale()
	{
		float scalar = UIManager.DefinitionScalar;

		if ( element )
		{
			int depth = baseDepth;
			// Depth is always scaled from the value captured in Start, not from the current
			// ZIndex, so repeated calls don't compound. For example, depth 10 at scalar 2 gives 20
			// every time.
			element.ZIndex = ( int )( depth * scalar );
		}
		else
		{
			Vector3 position = base.transform.localPosition;
			// Only x and y are scaled from the captured base; z keeps its current value.
			position.x = basePosition.x * scalar;
			position.y = basePosition.y * scalar;
			
			base.transform.localPosition = position;
		}
	}

	private void Start()
	{
		scale = UIManager.DefinitionScalar;

		element = base.GetComponent<UIElement>();

		baseDepth = element ? element.ZIndex : 0;
		basePosition = base.transform.localPosition;

		DoScale();

		//	if we don't have our own UI element, scale our children, which in turn scale text (because their depth is stacked above the 3d object)
		//	this does not, however, address the buttons themselves!
		if ( !element )
		{
			// localScale is multiplied only here, once, with the scalar captured in Start. DoScale
			// leaves it alone, so constantUpdate cannot compound it.
			base.transform.localScale = new Vector3( scale * base.transform.localScale.x, scale * base.transform.localScale.y, scale * base.transform.localScale.z );
			
			// Walks up from the parent and stops at the first ancestor with a UIElement. If there
			// is none, parentElement stays null and Update never switches renderers.
			for ( Transform thisTrans = base.transform.parent; thisTrans; thisTrans = thisTrans.parent )
			{
				parentElement = thisTrans.GetComponent<UIElement>();
				if ( parentElement )
				{
					break;
				}
			}
		}
		else
		{
			parentElement = element;
		}
	}
	
	private void Update()
	{
		if ( constantUpdate )
		{
			DoScale();
		}
		
		if ( parentElement )
		{
			bool currentVisibility = parentElement.GetIsVisibleInHierarchy();
			if ( currentVisibility != previousVisibility )
			{
				if ( currentVisibility == true )
				{
					SetRenderers( true );
				}
				else
				{
					SetRenderers( false );
				}

				previousVisibility = currentVisibility;
			}
		}
	}

	private void SetRenderers( bool state )
	{
		// Renderers are gathered from the element's whole subtree, so other meshes under the same
		// element are switched as well.
		MeshRenderer[] renderers = parentElement.GetComponentsInChildren<MeshRenderer>();
		if ( renderers != null )
		{
			for ( int i = 0; i < renderers.Length; ++i )
			{
				renderers[i].enabled = state;
			}
		}
	}
	
	private void OnDestroy()
	{
		element = null;
	}
}
