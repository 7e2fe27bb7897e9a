/*
 * After the base render, sets this object's local scale from the render transform's scale, with
 * each axis passed through UIUtility.AdjustForDefinition.
 */
using UnityEngine;

public sealed class UIGameObject : UIDecorator
{
    protected override void RenderOverride()
    {
        base.RenderOverride();

        // Apply adjusted scale to wrapper object
        Vector3 adjust = Vector3.one;
        adjust.x = UIUtility.AdjustForDefinition(renderTransform.scale.x);
        adjust.y = UIUtility.AdjustForDefinition(renderTransform.scale.y);
        // z copies the adjusted x, so renderTransform.scale.z is never used.
        adjust.z = adjust.x;
        transform.localScale = adjust;
    }
}
