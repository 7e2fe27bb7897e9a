/*
 * Layout element that shows content (an image) stretched into its arranged size.
 */
public abstract class UIContent : UIElement
{
	public enum Stretch
	{
		None,
		Fill,
		Uniform,
		UniformToFill
	}
}
