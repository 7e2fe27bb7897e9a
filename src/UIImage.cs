/*
 * Image element: an atlas sprite or a material, tinted, filled and stretched.
 */
using UnityEngine;

/// <summary>
/// Every setter of this class raises NotifyPropertyChanged only on a real change, keyed by the
/// property's name. It has an effect only where a handler was registered for that name and for a
/// type this image is.
/// </summary>
public class UIImage : UIContent
{
	public enum ImageType
	{
		Atlas,
		Material
	}

	/// <summary>
	/// Drawing overrides of the image.
	/// </summary>
	public class DrawInfo
	{
		/// <summary>
		/// Null unless assigned, as a reference field.
		/// </summary>
		public Texture mainTextureOverride;
	}

	public DrawInfo drawInfo = new DrawInfo();

	/// <summary>
	/// Unity serializes these backing fields, and the inspector writes them directly, bypassing the
	/// setters and their notifications.
	/// </summary>
	[SerializeField]
	protected ImageType type = ImageType.Atlas;
	[SerializeField]
	protected UIAtlas atlas;
	[SerializeField]
	protected string atlasSprite = string.Empty;
	[SerializeField]
	protected Material imageMaterial;
	[SerializeField]
	protected Color tintColour = Color.white;
	/// <summary>
	/// Starts at 1; the setter stores any value, with no clamping.
	/// </summary>
	[SerializeField]
	protected float fillAmount = 1.0f;
	/// <summary>
	/// Defaults to Fill, not None.
	/// </summary>
	[SerializeField]
	protected UIContent.Stretch stretch = UIContent.Stretch.Fill;

	public ImageType Type
	{
		get
		{
			return type;
		}
		set
		{
			if (type != value)
			{
				type = value;
				NotifyPropertyChanged("Type");
			}
		}
	}

	public UIAtlas Atlas
	{
		get
		{
			return atlas;
		}
		set
		{
			if (atlas != value)
			{
				atlas = value;
				NotifyPropertyChanged("Atlas");
			}
		}
	}

	public string AtlasSprite
	{
		get
		{
			return atlasSprite;
		}
		set
		{
			if (atlasSprite != value)
			{
				atlasSprite = value;
				NotifyPropertyChanged("AtlasSprite");
			}
		}
	}

	public Material ImageMaterial
	{
		get
		{
			return imageMaterial;
		}
		set
		{
			if (imageMaterial != value)
			{
				imageMaterial = value;
				NotifyPropertyChanged("ImageMaterial");
			}
		}
	}

	public Color TintColour
	{
		get
		{
			return tintColour;
		}
		set
		{
			if (tintColour != value)
			{
				tintColour = value;
				NotifyPropertyChanged("TintColour");
			}
		}
	}

	public float FillAmount
	{
		get
		{
			return fillAmount;
		}
		set
		{
			if (fillAmount != value)
			{
				fillAmount = value;
				NotifyPropertyChanged("FillAmount");
			}
		}
	}

	/// <summary>
	/// Marked new because the name hides the nested enum type Stretch inherited from UIContent; the
	/// property's type is still that enum.
	/// </summary>
	public new UIContent.Stretch Stretch
	{
		get
		{
			return stretch;
		}
		set
		{
			if (stretch != value)
			{
				stretch = value;
				NotifyPropertyChanged("Stretch");
			}
		}
	}
}
