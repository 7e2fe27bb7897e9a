/*
 * Panel that flows its children in lines, wrapping at its width.
 */
public class UIWrapPanel : UIPanel
{
}
