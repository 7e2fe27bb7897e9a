/*
 * Stores a state index on a GameObject in a UIPlotProperties component obtained with
 * GetOrAddComponent.
 */
using UnityEngine;

public class UIPlotProperties : MonoBehaviour
{
    public int stateID;

    public static void AddPlotProperties(GameObject go, int stateIndex)
    {
        UIPlotProperties pp = go.GetOrAddComponent<UIPlotProperties>();
        pp.stateID = stateIndex;
    }
}
