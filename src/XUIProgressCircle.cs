/*
 * Radial progress widget: binds to a UI element and shows a value within a range as a circle.
 */
using System;
using UnityEngine;

public class XUIProgressCircle
{
	public XUIProgressCircle()
	{
	}

	public void Bind(UIElement element)
	{
		throw new NotImplementedException();
	}

	public void SetRange(float minimum, float maximum)
	{
		throw new NotImplementedException();
	}

	public void SetValue(float value)
	{
		throw new NotImplementedException();
	}

	public void SetValues(float value, float maximum)
	{
		throw new NotImplementedException();
	}

	public void SetValueBarColour(Color colour)
	{
		throw new NotImplementedException();
	}

	public void ShowText(bool show)
	{
		throw new NotImplementedException();
	}

	public void Update()
	{
		throw new NotImplementedException();
	}

	public void SetActive(bool active)
	{
		throw new NotImplementedException();
	}
}
