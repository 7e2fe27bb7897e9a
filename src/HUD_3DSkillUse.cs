/*
 * A text element that also shows a skill icon, updating the icon renderer only when the icon name
 * differs from the last one applied.
 */
using UnityEngine;

public sealed class HUD_3DSkillUse : HUD_3DTextBase 
{
    public Material skillIconMaterial;
    public Transform skillIconObj;
    public TextMesh skillNameTextMesh;

    /// <summary>
    /// The last applied icon name; a different name is needed before the icon is touched.
    /// </summary>
    string skillIconName = "NOT SET YET";

    private void UpdateSkillIcon(string newSkillIconName)
    {
        if (skillIconName.CompareTo(newSkillIconName) != 0)
        {
            Renderer renderer = skillIconObj.GetComponent<Renderer>();

            // An empty name hides the icon, and any other name shows it.
            if (newSkillIconName == string.Empty)
            {
                renderer.enabled = false;
            }
            else
            {
                renderer.enabled = true;
                Material mat = renderer.material;
                if (mat)
                {
                    Texture tex = null;
                    Texture bkgndTex = null;
                    UIAtlas.SpriteUVs uvs = null;
                    if (uvs != null)
                    {
                        mat.mainTexture = tex;
                        mat.SetTexture("_BkgndTex", bkgndTex);
                        mat.mainTextureOffset = new Vector2(uvs.left, 1.0f - uvs.top - uvs.height);
                        mat.mainTextureScale = new Vector2(uvs.width, uvs.height);
                    }
                }
            }
            skillIconName = newSkillIconName;
        }
    }

    /// <summary>
    /// The text is stored and pushed to the meshes now only when forceUpdate is true, otherwise on
    /// a later TextUpdate. The icon is updated at once either way.
    /// </summary>
    public void SetTextAndIcon(string newTextString, string newSkillIconName, bool forceUpdate = false)
    {
        SetText(newTextString, forceUpdate);
        UpdateSkillIcon(newSkillIconName);
    }    
    
}
