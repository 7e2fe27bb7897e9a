/*
 * Wraps a UIButton and restyles its child borders, images and text for three looks: default,
 * pressed and disabled. Bind finds the child elements, records their starting colours and atlas
 * sprites, and looks up optional pressed and disabled sprites in each atlas. InstallEventHandlers
 * routes the control's events to OnClick, OnHold and OnLeave, which play a sound, call the stored
 * delegates and reskin. The StateType chosen at bind time decides whether the looks swap border
 * sprites, scale border colours or scale image brightness, while RestoreToOriginal writes back
 * what Bind recorded. Bind must run before any method that touches uiButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fabric;

public sealed class XUIButton : UnityEngine.Object
{
	/// <summary>
	/// Sound posted through the Fabric EventManager by OnClick; None matches no case there, so no
	/// event is posted.
	/// </summary>
	public enum SFX
	{
		None,
		Select,
		Spend,
		InsufficientFunds
	}

	/// <summary>
	/// Selects the branch taken in SkinAsDefault, SkinAsPressed and SkinAsDisabled. Unknown matches
	/// no case, so only the steps after each switch run. The two-argument Bind uses
	/// AnimateGraphics.
	/// </summary>
	public enum StateType
	{
		Unknown,
		AnimateGraphics,
		AnimateBorderColours,
		AnimateImageBrightness
	}

	/// <summary>
	/// An atlas and a sprite name inside it; InstallImage and the AnimateGraphics branches skip a
	/// pair whose atlas is null.
	/// </summary>
	private sealed class AtlasPair
	{
		public UIAtlas atlas;

		public string sprite = string.Empty;
	}

	/// <summary>
	/// Per-border state. color is the working colour for AnimateBorderColours; the three atlas
	/// pairs are filled only for NineSlice borders; the _Original fields are the snapshot used by
	/// RestoreToOriginal.
	/// </summary>
	private sealed class BorderItem
	{
		public UIBorder uiBorder;

		public Color color = Color.black;

		public XUIButton.AtlasPair atlasDefault = new XUIButton.AtlasPair();

		public XUIButton.AtlasPair atlasPressed = new XUIButton.AtlasPair();

		public XUIButton.AtlasPair atlasDisabled = new XUIButton.AtlasPair();

		public Color color_Original = Color.black;

		public XUIButton.AtlasPair atlas_Original = new XUIButton.AtlasPair();
	}

	/// <summary>
	/// Dark-border state, colour only; these borders never change sprite.
	/// </summary>
	private sealed class BorderDarkItem
	{
		public UIBorder uiBorder;

		public Color color = Color.black;

		public Color color_Original = Color.black;
	}

	/// <summary>
	/// Null until Bind runs.
	/// </summary>
	private UIButton uiButton;

	private XUIButton.StateType stateType;

	/// <summary>
	/// The UIField members are filled by UIFieldAttribute.BindGroupElements in Bind under the
	/// "Button" group; every use apart from the getters checks for null.
	/// </summary>
	[UIField("Button", "Border: Line")]
	private UIBorder uiBorderLine;

	[UIField("Button", "Border: Disabled Overlay")]
	private UIBorder uiBorderDisabledOverlay;

	[UIField("Button", "Border:Glow")]
	private UIBorder uiBorderGlow;

	[UIField("Button", "TextBlock")]
	private UITextBlock uiTextBlock;

	[UIField("Button", "SystemText")]
	private UISystemText uiSystemText;

	[UIField("Button", "Image")]
	private UIImage uiImage;

	[UIField("Button", "Image2")]
	private UIImage uiImage2;

	/// <summary>
	/// Found by name in Bind; made visible by the default skin and hidden by the disabled skin.
	/// </summary>
	private UIImage uiImageHighlight;

	/// <summary>
	/// Sprite shown on uiImage in the default and disabled skins.
	/// </summary>
	private XUIButton.AtlasPair imageDefault = new XUIButton.AtlasPair();

	/// <summary>
	/// Same as imageDefault unless Bind found a " down" variant in the atlas.
	/// </summary>
	private XUIButton.AtlasPair imagePressed = new XUIButton.AtlasPair();

	/// <summary>
	/// Suffix tried on a border's sprite name when looking for its pressed sprite.
	/// </summary>
	private static readonly string pressedBorderSpriteSuffix = " down";

	private static readonly string pressedImageSpriteSuffix = " down";

	/// <summary>
	/// Used as the disabled border sprite only when the border's atlas contains a sprite of this
	/// name.
	/// </summary>
	private static readonly string disabledBorderSprite = "Basic button";

	private XUIButton.AtlasPair image_Original = new XUIButton.AtlasPair();

	/// <summary>
	/// Gates all three event handlers and decides which skin SetColours and SetBorderColour
	/// reapply.
	/// </summary>
	private bool isEnabled = true;

	private Action<UIControl> onClickDelegate;

	private Action<UIControl> onHoldDelegate;

	private XUIButton.SFX clickSFX = XUIButton.SFX.Select;

	private List<XUIButton.BorderItem> borderList = new List<XUIButton.BorderItem>();

	private List<XUIButton.BorderDarkItem> borderDarkList = new List<XUIButton.BorderDarkItem>();

	/// <summary>
	/// When set, the default and pressed skins tint text and images with the highlight colours
	/// instead of the recorded ones.
	/// </summary>
	private bool isHighlighted;

	/// <summary>
	/// True from OnHold until the next OnClick or OnLeave.
	/// </summary>
	private bool isHeld;

	/// <summary>
	/// Working glow colour, doubled when pressed and halved when disabled.
	/// </summary>
	private Color colorBorderGlow = Color.black;

	private Color colorBorderGlow_Original = Color.black;

	/// <summary>
	/// Shared by uiTextBlock and uiSystemText; if both exist, Bind keeps the system text colour
	/// because it reads it second.
	/// </summary>
	private Color colorTextBlock = Color.black;

	private Color colorTextBlock_Original = Color.black;

	private Color colorImage = Color.black;

	private Color colorImage_Original = Color.black;

	private Color colorImage2 = Color.black;

	private Color colorImage2_Original = Color.black;

	/// <summary>
	/// Used only by the AnimateBorderColours disabled skin.
	/// </summary>
	private Color32 colorBorderDisabled = new Color32(20, 20, 20, 255);

	private Color32 colorBorderDarkDisabled = new Color32(20, 20, 20, 255);

	private Color32 colorTextDisabled = new Color32(69, 71, 75, 255);

	/// <summary>
	/// Black until SetHighlightColours is called.
	/// </summary>
	private Color colorHighlightImage = Color.black;

	private Color colorHighlightText = Color.black;

	/// <summary>
	/// Leaves the wrapper unbound; Bind must be called before use.
	/// </summary>
	public XUIButton()
	{
	}

	public XUIButton(UIButton uiButton, Action<UIControl> onClick)
	{
		Bind(uiButton, onClick);
	}

	public XUIButton(UIButton uiButton, Action<UIControl> onClick, XUIButton.StateType stateType)
	{
		Bind(uiButton, onClick, stateType, false);
	}

	public XUIButton(UIButton uiButton, Action<UIControl> onClick, XUIButton.StateType stateType, bool hasMultipleBorders)
	{
		Bind(uiButton, onClick, stateType, hasMultipleBorders);
	}

	public void Bind(UIButton uiButton, Action<UIControl> onClick)
	{
		this.Bind(uiButton, onClick, XUIButton.StateType.AnimateGraphics);
	}

	public void Bind(UIButton uiButton, Action<UIControl> onClick, XUIButton.StateType stateType)
	{
		this.Bind(uiButton, onClick, stateType, false);
	}

	public void Bind(UIButton uiButton, Action<UIControl> onClick, XUIButton.StateType stateType, bool hasMultipleBorders)
	{
		this.uiButton = uiButton;
		this.stateType = stateType;
		// Fills the UIField members from the button's children before the borders are searched.
		UIFieldAttribute.BindGroupElements("Button", this.uiButton.gameObject, this);
		// Clearing first keeps a second Bind from stacking borders; without hasMultipleBorders
		// only the first border found is kept.
		this.borderList.Clear();
		UIBorder[] array = Helper.FindAllInChildren<UIBorder>(this.uiButton.gameObject, "Border");
		foreach (UIBorder uiBorder in array)
		{
			this.AddBorder(uiBorder);
			if (!hasMultipleBorders)
			{
				break;
			}
		}
		this.borderDarkList.Clear();
		UIBorder[] array2 = Helper.FindAllInChildren<UIBorder>(this.uiButton.gameObject, "Border:Dark");
		foreach (UIBorder uiBorder2 in array2)
		{
			this.AddDarkBorder(uiBorder2);
			if (!hasMultipleBorders)
			{
				break;
			}
		}
		// Stays null if no child has this name; every later use checks for null.
		this.uiImageHighlight = Helper.FindInChildren<UIImage>(this.uiButton.gameObject, "Image:Highlight");
		if (this.uiBorderGlow != null)
		{
			this.colorBorderGlow = this.uiBorderGlow.Colour;
			this.colorBorderGlow_Original = this.uiBorderGlow.Colour;
		}
		// Atlas sprites are recorded only for atlas-type images; otherwise imageDefault stays
		// empty and InstallImage does nothing.
		if (this.uiImage != null && this.uiImage.Type == UIImage.ImageType.Atlas)
		{
			this.imageDefault.atlas = (this.imagePressed.atlas = this.uiImage.Atlas);
			this.imageDefault.sprite = (this.imagePressed.sprite = this.uiImage.AtlasSprite);
			this.image_Original.atlas = this.uiImage.Atlas;
			this.image_Original.sprite = this.uiImage.AtlasSprite;
			// For a sprite "Play", the pressed sprite becomes "Play down" only if the atlas holds
			// that name; otherwise pressed and default match.
			if (this.imagePressed.atlas != null && this.imagePressed.atlas.GetSpriteIndex(this.imagePressed.sprite + XUIButton.pressedImageSpriteSuffix) >= 0)
			{
				this.imagePressed.sprite += XUIButton.pressedImageSpriteSuffix;
			}
		}
		if (this.uiTextBlock != null)
		{
			this.colorTextBlock = this.uiTextBlock.FontColour;
			this.colorTextBlock_Original = this.uiTextBlock.FontColour;
		}
		if (this.uiSystemText != null)
		{
			this.colorTextBlock = this.uiSystemText.FontColour;
			this.colorTextBlock_Original = this.uiSystemText.FontColour;
		}
		if (this.uiImage != null)
		{
			this.colorImage = this.uiImage.TintColour;
			this.colorImage_Original = this.uiImage.TintColour;
		}
		if (this.uiImage2 != null)
		{
			this.colorImage2 = this.uiImage2.TintColour;
			this.colorImage2_Original = this.uiImage2.TintColour;
		}
		// Only stores the click delegate; InstallEventHandlers must still be called to receive
		// events.
		this.SetEventHandler(onClick);
	}

	public void AddBorder(UIBorder uiBorder)
	{
		// Null borders are ignored, so a missing child adds nothing.
		if (uiBorder == null)
		{
			return;
		}
		this.borderList.Add(new XUIButton.BorderItem
		{
			uiBorder = uiBorder,
			color = uiBorder.Colour,
			color_Original = uiBorder.Colour
		});
		// Takes the item just added so its atlas pairs can be filled.
		XUIButton.BorderItem borderItem = this.borderList[this.borderList.Count - 1];
		// Other border types keep null atlases, so the AnimateGraphics branches leave them alone.
		if (uiBorder.Type == UIBorder.BorderType.NineSlice)
		{
			borderItem.atlasDefault.atlas = borderItem.atlasPressed.atlas = (borderItem.atlasDisabled.atlas = uiBorder.Atlas);
			borderItem.atlasDefault.sprite = borderItem.atlasPressed.sprite = (borderItem.atlasDisabled.sprite = uiBorder.AtlasSprite);
			borderItem.atlas_Original.atlas = uiBorder.Atlas;
			borderItem.atlas_Original.sprite = uiBorder.AtlasSprite;
			if (borderItem.atlasPressed.atlas != null && borderItem.atlasPressed.atlas.GetSpriteIndex(borderItem.atlasPressed.sprite + XUIButton.pressedBorderSpriteSuffix) >= 0)
			{
				borderItem.atlasPressed.sprite += XUIButton.pressedBorderSpriteSuffix;
			}
			// If the atlas lacks the fixed disabled sprite, the disabled look reuses the default
			// sprite.
			if (borderItem.atlasDisabled.atlas != null && borderItem.atlasDisabled.atlas.GetSpriteIndex(XUIButton.disabledBorderSprite) >= 0)
			{
				borderItem.atlasDisabled.sprite = XUIButton.disabledBorderSprite;
			}
		}
	}

	public void AddDarkBorder(UIBorder uiBorder)
	{
		if (uiBorder == null)
		{
			return;
		}
		this.borderDarkList.Add(new XUIButton.BorderDarkItem
		{
			uiBorder = uiBorder,
			color = uiBorder.Colour,
			color_Original = uiBorder.Colour
		});
	}

	public void SetBorder(UIBorder uiBorder)
	{
		// Passing null leaves the list empty.
		this.borderList.Clear();
		this.AddBorder(uiBorder);
	}

	public void SetDarkBorder(UIBorder uiBorder)
	{
		this.borderDarkList.Clear();
		this.AddDarkBorder(uiBorder);
	}

	/// <summary>
	/// Writes back the snapshot from Bind or AddBorder but leaves the working colours and isEnabled
	/// alone, so the next skin call reapplies the working values.
	/// </summary>
	public void RestoreToOriginal()
	{
		foreach (XUIButton.BorderItem borderItem in this.borderList)
		{
			borderItem.uiBorder.Colour = borderItem.color_Original;
			if (borderItem.uiBorder.Type == UIBorder.BorderType.NineSlice)
			{
				borderItem.uiBorder.Atlas = borderItem.atlas_Original.atlas;
				borderItem.uiBorder.AtlasSprite = borderItem.atlas_Original.sprite;
			}
		}
		foreach (XUIButton.BorderDarkItem borderDarkItem in this.borderDarkList)
		{
			borderDarkItem.uiBorder.Colour = borderDarkItem.color_Original;
		}
		if (this.uiBorderGlow != null)
		{
			this.uiBorderGlow.Colour = this.colorBorderGlow_Original;
		}
		if (this.uiImage != null && this.uiImage.Type == UIImage.ImageType.Atlas)
		{
			this.uiImage.Atlas = this.image_Original.atlas;
			this.uiImage.AtlasSprite = this.image_Original.sprite;
		}
		if (this.uiTextBlock != null)
		{
			this.uiTextBlock.FontColour = this.colorTextBlock_Original;
		}
		if (this.uiSystemText != null)
		{
			this.uiSystemText.FontColour = this.colorTextBlock_Original;
		}
		if (this.uiImage != null)
		{
			this.uiImage.TintColour = this.colorImage_Original;
		}
		if (this.uiImage2 != null)
		{
			this.uiImage2.TintColour = this.colorImage2_Original;
		}
	}

	public void SetEventHandler(Action<UIControl> onClick)
	{
		this.onClickDelegate = onClick;
	}

	public void SetHoldEventHandler(Action<UIControl> onHold)
	{
		this.onHoldDelegate = onHold;
	}

	public void InstallEventHandlers()
	{
		// Clearing first stops repeated calls from stacking handlers. Release fires OnClick, the
		// control's click event fires OnHold, and leave fires OnLeave.
		this.uiButton.ResetAllEvents();
		this.uiButton.onReleaseEvent += this.OnClick;
		this.uiButton.onClickEvent += this.OnHold;
		this.uiButton.onLeaveEvent += this.OnLeave;
	}

	public void RemoveEventHandlers()
	{
		this.uiButton.ResetAllEvents();
	}

	public void SetText(string text)
	{
		if (this.uiTextBlock != null)
		{
			// Empties TextManagerMessage before writing Text to both text elements.
			this.uiTextBlock.TextManagerMessage = string.Empty;
			this.uiTextBlock.Text = text;
		}
		if (this.uiSystemText != null)
		{
			this.uiSystemText.TextManagerMessage = string.Empty;
			this.uiSystemText.Text = text;
		}
	}

	public void SetManagedText(string managedText)
	{
		if (this.uiTextBlock != null)
		{
			this.uiTextBlock.TextManagerMessage = managedText;
		}
		if (this.uiSystemText != null)
		{
			this.uiSystemText.TextManagerMessage = managedText;
		}
	}

	public void SetTextHorizontalAlignment(UIElement.HorizontalAlignmentType type)
	{
		if (this.uiTextBlock != null)
		{
			this.uiTextBlock.HorizontalAlignment = type;
		}
		if (this.uiSystemText != null)
		{
			this.uiSystemText.HorizontalAlignment = type;
		}
	}

	public void SetTextVerticalAlignment(UIElement.VerticalAlignmentType type)
	{
		if (this.uiTextBlock != null)
		{
			this.uiTextBlock.VerticalAlignment = type;
		}
		if (this.uiSystemText != null)
		{
			this.uiSystemText.VerticalAlignment = type;
		}
	}

	/// <summary>
	/// Keeps the current RGB; colorImage is not updated, so the next skin call restores its alpha.
	/// </summary>
	public void SetImageAlpha(float alpha)
	{
		if (this.uiImage != null)
		{
			this.uiImage.TintColour = new Color(this.uiImage.TintColour.r, this.uiImage.TintColour.g, this.uiImage.TintColour.b, alpha);
		}
	}

	public void SetImageColour(Color c)
	{
		if (this.uiImage != null)
		{
			this.uiImage.TintColour = c;
		}
	}

	/// <summary>
	/// Sets working colours, then reapplies the current skin. Only the AnimateBorderColours default
	/// skin shows them; when disabled, fixed colours are used until the button is enabled.
	/// </summary>
	public void SetColours(Color c1, Color c2)
	{
		if (this.borderList != null)
		{
			foreach (XUIButton.BorderItem borderItem in this.borderList)
			{
				borderItem.color = c1;
			}
		}
		if (this.borderDarkList != null)
		{
			foreach (XUIButton.BorderDarkItem borderDarkItem in this.borderDarkList)
			{
				borderDarkItem.color = c2;
			}
		}
		if (this.isEnabled)
		{
			this.SkinAsDefault();
		}
		else
		{
			this.SkinAsDisabled();
		}
	}

	public void SetDisabledBorderColour(Color c)
	{
		// Takes effect at the next SkinAsDisabled call.
		this.colorBorderDisabled = c;
	}

	/// <summary>
	/// Sets both default and pressed to the same sprite, dropping any " down" variant;
	/// image_Original is unchanged. On a non-atlas image InstallImage still skips, because the
	/// atlas stays null.
	/// </summary>
	public void SetImageAtlasSprite(string sprite)
	{
		if (this.uiImage != null)
		{
			this.imageDefault.sprite = sprite;
			this.imagePressed.sprite = sprite;
			this.uiImage.AtlasSprite = sprite;
		}
	}

	public void SetImageScale(float scaleX, float scaleY)
	{
		if (this.uiImage != null)
		{
			this.uiImage.Scale = new Vector2(scaleX, scaleY);
		}
	}

	public void SetClickSFX(XUIButton.SFX sfx)
	{
		this.clickSFX = sfx;
	}

	public void SetActive(bool isActive)
	{
		this.uiButton.gameObject.SetActive(isActive);
	}

	public UIElement.VisibilityType GetVisibility()
	{
		return this.uiButton.Visibility;
	}

	public void SetVisibility(UIElement.VisibilityType visibility)
	{
		this.uiButton.Visibility = visibility;
	}

	/// <summary>
	/// Reskins only when the state actually changes, as both helpers check isEnabled first.
	/// </summary>
	public void EnableButton(bool enableButton)
	{
		if (enableButton)
		{
			this.EnableButton();
		}
		else
		{
			this.DisableButton();
		}
	}

	public bool IsEnabled()
	{
		return this.isEnabled;
	}

	public void EnableButton()
	{
		if (!this.isEnabled)
		{
			this.isEnabled = true;
			this.SkinAsDefault();
		}
	}

	public void DisableButton()
	{
		if (this.isEnabled)
		{
			this.isEnabled = false;
			this.SkinAsDisabled();
		}
	}

	/// <summary>
	/// Copies the colours currently shown into the working colours. Under AnimateBorderColours
	/// while pressed, a border shown at 0.6 grey from a working 0.3 becomes 0.6, and the next press
	/// shows 1.2.
	/// </summary>
	public void RefreshBorderColour()
	{
		foreach (XUIButton.BorderItem borderItem in this.borderList)
		{
			borderItem.color = borderItem.uiBorder.Colour;
		}
		foreach (XUIButton.BorderDarkItem borderDarkItem in this.borderDarkList)
		{
			borderDarkItem.color = borderDarkItem.uiBorder.Colour;
		}
	}

	/// <summary>
	/// Changes only the main borders; dark borders and glow keep their colours.
	/// </summary>
	public void SetBorderColour(Color border)
	{
		foreach (XUIButton.BorderItem borderItem in this.borderList)
		{
			borderItem.color = border;
		}
		if (this.isEnabled)
		{
			this.SkinAsDefault();
		}
		else
		{
			this.SkinAsDisabled();
		}
	}

	public void SetHighlightColours(Color highlightImage, Color highlightText)
	{
		this.colorHighlightImage = highlightImage;
		this.colorHighlightText = highlightText;
	}

	/// <summary>
	/// A disabled button records the flag but is not reskinned until it is enabled.
	/// </summary>
	public void HighlightButton(bool highlightButton)
	{
		if (this.isHighlighted != highlightButton)
		{
			this.isHighlighted = highlightButton;
			if (this.isEnabled)
			{
				this.SkinAsDefault();
			}
		}
	}

	public UIButton GetUIButton()
	{
		return this.uiButton;
	}

	/// <summary>
	/// First border found by Bind or added later, or null if none.
	/// </summary>
	public UIBorder GetUIBorder()
	{
		if (this.borderList.Count > 0)
		{
			return this.borderList[0].uiBorder;
		}
		return null;
	}

	public UIBorder GetUIBorderLine()
	{
		return this.uiBorderLine;
	}

	public UITextBlock GetUITextBlock()
	{
		return this.uiTextBlock;
	}

	public UISystemText GetUISystemText()
	{
		return this.uiSystemText;
	}

	/// <summary>
	/// Ignored while disabled. Plays the chosen sound and resets to the default skin before the
	/// delegate runs, so the delegate can change the look again, for instance by disabling the
	/// button.
	/// </summary>
	public void OnClick(UIControl uiControl)
	{
		if (!this.isEnabled)
		{
			return;
		}
		this.isHeld = false;
		switch (this.clickSFX)
		{
		case XUIButton.SFX.Select:
			EventManager.Instance.PostEvent("Hud/Select");
			break;
		case XUIButton.SFX.Spend:
			EventManager.Instance.PostEvent("Hud/Spend");
			break;
		case XUIButton.SFX.InsufficientFunds:
			EventManager.Instance.PostEvent("Hud/InsufficientFunds");
			break;
		}
		this.SkinAsDefault();
		if (this.onClickDelegate != null)
		{
			this.onClickDelegate(uiControl);
		}
	}

	public bool IsHeld()
	{
		return this.isHeld;
	}

	/// <summary>
	/// Ignored while disabled. The hold delegate runs before the pressed skin is applied.
	/// </summary>
	public void OnHold(UIControl uiControl)
	{
		if (!this.isEnabled)
		{
			return;
		}
		this.isHeld = true;
		if (this.onHoldDelegate != null)
		{
			this.onHoldDelegate(uiControl);
		}
		this.SkinAsPressed();
	}

	/// <summary>
	/// Returns to the default skin and clears isHeld; ignored while disabled.
	/// </summary>
	public void OnLeave(UIControl uiControl)
	{
		if (!this.isEnabled)
		{
			return;
		}
		this.isHeld = false;
		this.SkinAsDefault();
	}

	/// <summary>
	/// Skips when there is no image or the pair has no atlas.
	/// </summary>
	private void InstallImage(XUIButton.AtlasPair atlasPair)
	{
		if (this.uiImage != null && atlasPair.atlas != null)
		{
			this.uiImage.Atlas = atlasPair.atlas;
			this.uiImage.AtlasSprite = atlasPair.sprite;
		}
	}

	private void SkinAsDefault()
	{
		// AnimateImageBrightness has no case here; its default look comes from the tint step
		// below.
		switch (this.stateType)
		{
		case XUIButton.StateType.AnimateGraphics:
			foreach (XUIButton.BorderItem borderItem in this.borderList)
			{
				if (borderItem.atlasDefault.atlas != null)
				{
					borderItem.uiBorder.Atlas = borderItem.atlasDefault.atlas;
					borderItem.uiBorder.AtlasSprite = borderItem.atlasDefault.sprite;
				}
			}
			break;
		case XUIButton.StateType.AnimateBorderColours:
			foreach (XUIButton.BorderItem borderItem2 in this.borderList)
			{
				borderItem2.uiBorder.Colour = borderItem2.color;
			}
			foreach (XUIButton.BorderDarkItem borderDarkItem in this.borderDarkList)
			{
				borderDarkItem.uiBorder.Colour = borderDarkItem.color;
			}
			if (this.uiBorderGlow != null)
			{
				this.uiBorderGlow.Colour = this.colorBorderGlow;
			}
			break;
		}
		if (this.uiBorderDisabledOverlay != null)
		{
			this.uiBorderDisabledOverlay.gameObject.SetActive(false);
		}
		if (this.uiImageHighlight != null)
		{
			this.uiImageHighlight.Visibility = UIElement.VisibilityType.Visible;
		}
		// Clears the pressed material that the pressed and disabled skins set.
		foreach (XUIButton.BorderItem borderItem3 in this.borderList)
		{
			borderItem3.uiBorder.SetMaterialPressed(false);
		}
		foreach (XUIButton.BorderDarkItem borderDarkItem2 in this.borderDarkList)
		{
			borderDarkItem2.uiBorder.SetMaterialPressed(false);
		}
		this.InstallImage(this.imageDefault);
		if (this.uiTextBlock != null)
		{
			// Text uses the highlight colour while highlighted, else the recorded colour.
			this.uiTextBlock.FontColour = ((!this.isHighlighted) ? this.colorTextBlock : this.colorHighlightText);
		}
		if (this.uiSystemText != null)
		{
			this.uiSystemText.FontColour = ((!this.isHighlighted) ? this.colorTextBlock : this.colorHighlightText);
		}
		if (this.uiImage != null)
		{
			this.uiImage.TintColour = ((!this.isHighlighted) ? this.colorImage : this.colorHighlightImage);
		}
		if (this.uiImage2 != null)
		{
			this.uiImage2.TintColour = ((!this.isHighlighted) ? this.colorImage2 : this.colorHighlightImage);
		}
	}

	private void SkinAsPressed()
	{
		switch (this.stateType)
		{
		case XUIButton.StateType.AnimateGraphics:
			foreach (XUIButton.BorderItem borderItem in this.borderList)
			{
				if (borderItem.atlasPressed.atlas != null)
				{
					borderItem.uiBorder.Atlas = borderItem.atlasPressed.atlas;
					borderItem.uiBorder.AtlasSprite = borderItem.atlasPressed.sprite;
				}
			}
			break;
		case XUIButton.StateType.AnimateBorderColours:
			foreach (XUIButton.BorderItem borderItem2 in this.borderList)
			{
				// Unity's Color times a float scales all four channels, alpha included: (0.4, 0.2,
				// 0.1, 0.5) becomes (0.8, 0.4, 0.2, 1.0).
				borderItem2.uiBorder.Colour = borderItem2.color * 2f;
			}
			foreach (XUIButton.BorderDarkItem borderDarkItem in this.borderDarkList)
			{
				borderDarkItem.uiBorder.Colour = borderDarkItem.color * 2f;
			}
			if (this.uiBorderGlow != null)
			{
				this.uiBorderGlow.Colour = this.colorBorderGlow * 2f;
			}
			break;
		case XUIButton.StateType.AnimateImageBrightness:
			if (this.uiImage != null)
			{
				// Doubles RGB only and keeps colorImage's alpha, unlike the border branch.
				this.uiImage.TintColour = new Color(this.colorImage.r * 2f, this.colorImage.g * 2f, this.colorImage.b * 2f, this.colorImage.a);
			}
			break;
		}
		if (this.uiBorderDisabledOverlay != null)
		{
			this.uiBorderDisabledOverlay.gameObject.SetActive(false);
		}
		foreach (XUIButton.BorderItem borderItem3 in this.borderList)
		{
			borderItem3.uiBorder.SetMaterialPressed(true);
		}
		foreach (XUIButton.BorderDarkItem borderDarkItem2 in this.borderDarkList)
		{
			borderDarkItem2.uiBorder.SetMaterialPressed(true);
		}
		this.InstallImage(this.imagePressed);
		if (this.uiTextBlock != null)
		{
			this.uiTextBlock.FontColour = ((!this.isHighlighted) ? this.colorTextBlock : this.colorHighlightText);
		}
		if (this.uiSystemText != null)
		{
			this.uiSystemText.FontColour = ((!this.isHighlighted) ? this.colorTextBlock : this.colorHighlightText);
		}
		// Skipped for AnimateImageBrightness so the doubled tint set above is not overwritten.
		if (this.uiImage != null && this.stateType != XUIButton.StateType.AnimateImageBrightness)
		{
			this.uiImage.TintColour = ((!this.isHighlighted) ? this.colorImage : this.colorHighlightImage);
		}
		if (this.uiImage2 != null)
		{
			this.uiImage2.TintColour = ((!this.isHighlighted) ? this.colorImage2 : this.colorHighlightImage);
		}
	}

	private void SkinAsDisabled()
	{
		switch (this.stateType)
		{
		case XUIButton.StateType.AnimateGraphics:
			foreach (XUIButton.BorderItem borderItem in this.borderList)
			{
				if (borderItem.atlasDisabled.atlas != null)
				{
					borderItem.uiBorder.Atlas = borderItem.atlasDisabled.atlas;
					borderItem.uiBorder.AtlasSprite = borderItem.atlasDisabled.sprite;
				}
			}
			break;
		case XUIButton.StateType.AnimateBorderColours:
			foreach (XUIButton.BorderItem borderItem2 in this.borderList)
			{
				borderItem2.uiBorder.Colour = this.colorBorderDisabled;
			}
			foreach (XUIButton.BorderDarkItem borderDarkItem in this.borderDarkList)
			{
				borderDarkItem.uiBorder.Colour = this.colorBorderDarkDisabled;
			}
			if (this.uiBorderGlow != null)
			{
				// Halving the glow halves its alpha too, since the whole Color is scaled.
				this.uiBorderGlow.Colour = this.colorBorderGlow * 0.5f;
			}
			if (this.uiTextBlock != null)
			{
				// Only this branch sets the disabled text colour; in the other modes uiTextBlock
				// keeps its last colour.
				this.uiTextBlock.FontColour = this.colorTextDisabled;
			}
			if (this.uiImage != null)
			{
				this.uiImage.TintColour = new Color(this.colorImage.r * 0.5f, this.colorImage.g * 0.5f, this.colorImage.b * 0.5f, this.colorImage.a);
			}
			if (this.uiImage2 != null)
			{
				this.uiImage2.TintColour = new Color(this.colorImage2.r * 0.5f, this.colorImage2.g * 0.5f, this.colorImage2.b * 0.5f, this.colorImage2.a);
			}
			break;
		case XUIButton.StateType.AnimateImageBrightness:
			if (this.uiImage != null)
			{
				this.uiImage.TintColour = new Color(this.colorImage.r * 0.5f, this.colorImage.g * 0.5f, this.colorImage.b * 0.5f, this.colorImage.a);
			}
			break;
		}
		if (this.uiBorderDisabledOverlay != null)
		{
			this.uiBorderDisabledOverlay.gameObject.SetActive(true);
		}
		if (this.uiImageHighlight != null)
		{
			this.uiImageHighlight.Visibility = UIElement.VisibilityType.Hidden;
		}
		// Disabled borders use the pressed material as well.
		foreach (XUIButton.BorderItem borderItem3 in this.borderList)
		{
			borderItem3.uiBorder.SetMaterialPressed(true);
		}
		foreach (XUIButton.BorderDarkItem borderDarkItem2 in this.borderDarkList)
		{
			borderDarkItem2.uiBorder.SetMaterialPressed(true);
		}
		// The disabled look shows the default image sprite; uiSystemText is reset to its recorded
		// colour in every mode.
		this.InstallImage(this.imageDefault);
		if (this.uiSystemText != null)
		{
			this.uiSystemText.FontColour = this.colorTextBlock;
		}
	}
}
