/*
 * Registers a handler that UIElement.NotifyPropertyChanged runs for one property on every
 * element of type T: new PropertyChangedSubscriber<T>("Name").Do(x => ...).
 */
using System;

public class PropertyChangedSubscriber<T> where T : UIElement
{
	private readonly string propertyName;

	public PropertyChangedSubscriber(string propertyName)
	{
		this.propertyName = propertyName;
	}

	public void Do(Action<T> handler)
	{
		UIElement.AddPropertyChangedHandler(typeof(T), propertyName, (UIElement x) => handler((T)x));
	}
}
