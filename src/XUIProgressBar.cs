/*
 * Progress bar widget: binds to a UI element and shows a value within a range as a bar.
 */
using UnityEngine;

public class XUIProgressBar
{
	private UIElement uiElement;
	private UIElement uiElementValue;
	private UIBorder uiBorderValue;
	private UITextBlock uiTextBlock;
	private float minimum;
	private float maximum = 1f;
	private float value;

	public XUIProgressBar()
	{
	}

	// The bar's child "Value" is sized to the value's share of the bar; its "Border" carries the colour.
	public void Bind(UIElement element)
	{
		uiElement = element;
		uiElementValue = Helper.FindInChildren<UIElement>(element.gameObject, "Value");
		uiBorderValue = (uiElementValue != null) ? Helper.FindInChildren<UIBorder>(uiElementValue.gameObject, "Border") : null;
		uiTextBlock = Helper.FindInChildren<UITextBlock>(element.gameObject);
	}

	public void SetRange(float minimum, float maximum)
	{
		this.minimum = minimum;
		this.maximum = maximum;
	}

	public void SetValue(float value)
	{
		this.value = value;
	}

	public void SetValues(float value, float maximum)
	{
		this.value = value;
		this.maximum = maximum;
	}

	public void SetValueBarColour(Color colour)
	{
		if (uiBorderValue != null)
		{
			uiBorderValue.Colour = colour;
		}
	}

	public void ShowText(bool show)
	{
		if (uiTextBlock != null)
		{
			uiTextBlock.Visibility = show ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden;
		}
	}

	public void Update()
	{
		float fraction = Mathf.InverseLerp(minimum, maximum, value);
		if (uiElementValue != null)
		{
			uiElementValue.Width = fraction * uiElement.RenderSize.width;
		}
		if (uiTextBlock != null)
		{
			uiTextBlock.Text = string.Format("{0}%", Mathf.FloorToInt(fraction * 100f));
		}
	}
}
