/*
 * Clickable control.
 */
public class UIButton : UIControl
{
}
