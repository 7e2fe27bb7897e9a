/*
 * Radial progress widget: binds to a UI element and shows a value within a range as a circle.
 */
using UnityEngine;

public class XUIProgressCircle
{
	private UIElement uiElement;
	private UIImage uiImageValue;
	private UITextBlock uiTextBlock;
	private float minimum;
	private float maximum = 1f;
	private float value;

	public XUIProgressCircle()
	{
	}

	// The circle is the element's image "Value", filled radially to the value's share of the range.
	public void Bind(UIElement element)
	{
		uiElement = element;
		uiImageValue = Helper.FindInChildren<UIImage>(element.gameObject, "Value");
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
		if (uiImageValue != null)
		{
			uiImageValue.TintColour = colour;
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
		if (uiImageValue != null)
		{
			uiImageValue.FillAmount = fraction;
		}
		if (uiTextBlock != null)
		{
			uiTextBlock.Text = string.Format("{0}%", Mathf.FloorToInt(fraction * 100f));
		}
	}

	public void SetActive(bool active)
	{
		uiElement.gameObject.SetActive(active);
	}
}
