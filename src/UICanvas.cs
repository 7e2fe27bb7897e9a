/*
 * Panel that places its children at absolute offsets.
 */
public class UICanvas : UIPanel
{
}
