/*
 * Renders a string as a textured quad: UISystemFont draws the text into a native texture keyed by
 * textureID, and the element maps that texture onto a four-vertex mesh. Property setters raise
 * change notifications, and Awake registers subscribers that turn them into mesh, measure and
 * arrange invalidations. Layout runs MeasureOverride and then ArrangeOverride. Each queues the
 * texture with the available size and reads back the text and texture dimensions, and measure also
 * picks calculatedScale for single-line scale-to-fit. BuildMesh then turns textSize, textureSize
 * and calculatedScale into UVs, builds a plain or clipped quad, and flushes the queued texture.
 * Localized text flows from TextManager through the optional format event into Text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZALVATIA;

public sealed class UISystemText : UIElement
{
    /// <summary>
    /// The value is validated before the comparison, so the stored string is always the validated
    /// form and a value that validates to the current text raises no notification.
    /// </summary>
    public string Text { get { return text; } set { UIFont.ValidateString(ref value); if (text != value) { text = value; NotifyPropertyChanged("Text"); } } }
    public string TextManagerMessage { get { return textManagerMessage; } set { if (textManagerMessage != value) { textManagerMessage = value; NotifyPropertyChanged("TextManagerMessage"); } } }
    public Shader FontShader { get { return fontShader; } set { if (fontShader != value) { fontShader = value; NotifyPropertyChanged("FontShader"); } } }
    public bool SingleLine { get { return singleLine; } set { if (singleLine != value) { singleLine = value; NotifyPropertyChanged("SingleLine"); } } }
    public ScaleToFitType ScaleToFit { get { return scaleToFit; } set { if (scaleToFit != value) { scaleToFit = value; NotifyPropertyChanged("ScaleToFit"); } } }
    public TextHorizontalAlignmentType TextHorizontalAlignment { get { return textHorizontalAlignment; } set { if (textHorizontalAlignment != value) { textHorizontalAlignment = value; NotifyPropertyChanged("TextHorizontalAlignment"); } } }
    public int FontSize { get { return fontSize; } set { if (fontSize != value) { fontSize = value; NotifyPropertyChanged("FontSize"); } } }
    public Color FontColour { get { return fontColour; } set { if (fontColour != value) { fontColour = value; NotifyPropertyChanged("FontColour"); } } }
    public FontSchemeType FontScheme { get { return fontScheme; } set { if (fontScheme != value) { fontScheme = value; NotifyPropertyChanged("FontScheme"); } } }
    public bool Outline { get { return outline; } set { if (outline != value) { outline = value; NotifyPropertyChanged("Outline"); } } }
    public bool Bold { get { return bold; } set { if (bold != value) { bold = value; NotifyPropertyChanged("Bold"); } } }
    public bool Italic { get { return italic; } set { if (italic != value) { italic = value; NotifyPropertyChanged("Italic"); } } }
    public bool CastShadows { get { return castShadows; } set { if (castShadows != value) { castShadows = value; NotifyPropertyChanged("CastShadows"); } } }
    public bool ReceiveShadows { get { return receiveShadows; } set { if (receiveShadows != value) { receiveShadows = value; NotifyPropertyChanged("ReceiveShadows"); } } }
    /// <summary>
    /// Elements whose scheme is Default read this whenever they measure or arrange; changing it
    /// raises no notification, so existing elements pick it up only on their next layout pass.
    /// </summary>
    public static FontSchemeType DefaultFontScheme { get { return defaultFontScheme; } set { defaultFontScheme = value; } }

    /// <summary>
    /// Handlers receive the message key and the localized string and return the text to show; with
    /// several handlers, the delegate call returns the last handler's result.
    /// </summary>
    public event Func<string, string, string> onFormatTextEvent;

    [SerializeField] protected string text = string.Empty;
    [SerializeField] protected string textManagerMessage = string.Empty;
    [SerializeField] protected TextHorizontalAlignmentType textHorizontalAlignment;
    [SerializeField] protected Shader fontShader;
    [SerializeField] protected bool singleLine;
    [SerializeField] protected ScaleToFitType scaleToFit;
    [SerializeField] protected int fontSize = 16;
    [SerializeField] protected Color fontColour = Color.white;
    [SerializeField] protected FontSchemeType fontScheme;
    [SerializeField] protected bool outline = false;
    [SerializeField] protected bool bold = false;
    [SerializeField] protected bool italic = false;
    [SerializeField] protected bool castShadows = false;
    [SerializeField] protected bool receiveShadows = false;
    private Mesh mesh;
    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;
    private Material material;
    private Texture2D texture;
    /// <summary>
    /// Key for every UISystemFont call on this element; zero means the native texture is not yet
    /// available, and Update keeps retrying until it is.
    /// </summary>
    private int textureID;
    /// <summary>
    /// Full size of the rendered texture from the last arrange, which can be larger than the text
    /// inside it; BuildMesh divides by it to get UVs.
    /// </summary>
    private Size textureSize = new Size();
    private IntPtr nativeTexture = new IntPtr();
    /// <summary>
    /// Text dimensions after calculatedScale has been applied; this is what measure and arrange
    /// return.
    /// </summary>
    private Size textSize = new Size();
    /// <summary>
    /// Set by MeasureOverride and reused by ArrangeOverride and BuildMesh, so arrange and mesh
    /// building depend on a measure having run first.
    /// </summary>
    private float calculatedScale = 1.0f;
    private Vector3[] meshVertices = new Vector3[4];
    protected static FontSchemeType defaultFontScheme = FontSchemeType.Light;
    /// <summary>
    /// Two triangles over the unclipped quad's vertex order (bottom-left, bottom-right, top-left,
    /// top-right); the array is shared by every instance.
    /// </summary>
    private static int[] meshTriangles = new int[] { 0, 1, 2, 3, 2, 1 };

    protected override void Awake()
    {
        base.Awake();

        // Subscribers are registered per type rather than per instance, so this static flag makes
        // the first Awake register them once, and each lambda acts on whichever element raised the
        // change.
        if ((UIElement.propertyChangedSubscriberFlags & UIElement.PropertyChangedSubscriberFlags.UISystemText) == 0)
        {
            new PropertyChangedSubscriber<UISystemText>("Text").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("TextManagerMessage").Do(x => { x.UpdateTextFromManager(); });
            new PropertyChangedSubscriber<UISystemText>("SingleLine").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("FontShader").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("ScaleToFit").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("TextHorizontalAlignment").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("FontSize").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            // Colour and scheme do not change the text size, so measure is skipped, but arrange
            // still re-queues the texture so a scheme change reaches the dark-font flag.
            new PropertyChangedSubscriber<UISystemText>("FontColour").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("FontScheme").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("Outline").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("Bold").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            new PropertyChangedSubscriber<UISystemText>("Italic").Do(x => { x.Invalidate(UIElement.InvalidateFlags.NeedsMesh | UIElement.InvalidateFlags.NeedsMeasure | InvalidateFlags.NeedsArrange); });
            // Shadow flags call their own handlers instead of invalidating layout; BuildMesh also
            // copies both flags onto the MeshRenderer each time it runs.
            new PropertyChangedSubscriber<UISystemText>("CastShadows").Do(x => { x.OnCastShadowsChanged(x.CastShadows); });
            new PropertyChangedSubscriber<UISystemText>("ReceiveShadows").Do(x => { x.OnReceiveShadowsChanged(x.ReceiveShadows); });

            UIElement.propertyChangedSubscriberFlags |= UIElement.PropertyChangedSubscriberFlags.UISystemText;
        }

        if (mesh == null)
        {
            mesh = new Mesh();
            // Marked dynamic because every BuildMesh rewrites the vertices, UVs and triangles.
            mesh.MarkDynamic();
        }

        meshFilter = Helper.GetOrAddComponent<MeshFilter>(this.gameObject);
        meshRenderer = Helper.GetOrAddComponent<MeshRenderer>(this.gameObject);

        if (material == null)
        {
            // Turning off the vertex-colour keyword and turning on its counterpart means the tint
            // comes only from material.color, which BuildMesh sets from FontColour.
            material = new Material(Shader.Find("SysFont/Unlit Transparent"));

            List<String> keywords = new List<String>(material.shaderKeywords);
            keywords.Remove("VERTEX_COLOUR_ON");
            keywords.AddUnique("VERTEX_COLOUR_OFF");
            material.shaderKeywords = keywords.ToArray();
        }

        if (texture == null && texture == null)
        {
            // A 1x1 Alpha8 texture only provides a native texture ID for UISystemFont to render
            // into; Apply(false, true) uploads it and drops the readable CPU copy.
            texture = new Texture2D(1, 1, TextureFormat.Alpha8, false);
            if ((bool)texture)
            {
                texture.filterMode = FilterMode.Bilinear;
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.Apply(false, true);

                // This can return zero if the GPU texture does not exist yet; Update handles that
                // case.
                textureID = texture.GetNativeTextureID();
            }
        }

        // Resolves the message key at startup, so an element serialized with only a key still
        // shows its localized text.
        UpdateTextFromManager();
    }

    protected override void Update()
    {
        base.Update();

        // Polls each frame while the ID is zero; once a real ID appears, the mesh is rebuilt so
        // the queued texture is flushed under that ID.
        if ((bool)texture && textureID == 0)
        {
            textureID = texture.GetNativeTextureID();

            if (textureID != 0)
            {
                InvalidateMesh();
            }
        }
    }

    protected override void OnDestroy()
    {
        if ((bool)mesh)
        {
            UnityEngine.Object.Destroy(mesh);
        }

        if ((bool)material)
        {
            UnityEngine.Object.Destroy(material);
        }
        
        if (nativeTexture != System.IntPtr.Zero)
        {
            UISystemFont.DestroyNativeTexture(nativeTexture);
        }

        if ((bool)texture)
        {
            // The Texture2D is pointed at no external texture before it is dequeued from
            // UISystemFont and destroyed.
            texture.UpdateExternalTexture(System.IntPtr.Zero);
            UISystemFont.DequeueTexture(textureID);
            UnityEngine.Object.Destroy(texture);
        }

        base.OnDestroy();
    }

    protected override Size MeasureOverride(Size constraintSize)
    {
        // Both axes are capped at 2048, so an unbounded constraint becomes 2048, and the int cast
        // truncates (300.7 becomes 300).
        int maxWidth = (int)Mathf.Min(2048f, constraintSize.width);
        int maxHeight = (int)Mathf.Min(2048f, constraintSize.height);
        // Default resolves to the static scheme; for example, Default with a static Dark scheme
        // gives darkFont true.
        FontSchemeType fontScheme = (this.fontScheme == FontSchemeType.Default) ? defaultFontScheme : this.fontScheme;
        bool darkFont = fontScheme == FontSchemeType.Dark;

        try
        {
            // Wrapping is enabled only for multi-line text. The sizes are read back straight after
            // this call, so the code relies on queuing to measure the text immediately.
            UISystemFont.QueueTexture(text, string.Empty, UIUtility.AdjustForDefinition(AdjustFontSize(fontSize)), bold, italic, outline, darkFont, textHorizontalAlignment, !singleLine, maxWidth, maxHeight, textureID);
        }        
        catch
        {
            // If the string contains characters that the font doesn't contain, queuing can throw,
            // so fall back to a placeholder string and queue that instead.
            text = "?";
            // The placeholder is written to the field, not to Text, so it raises no notification
            // and stays until Text is set again; if this second call also throws, the exception
            // leaves the measure pass.
            UISystemFont.QueueTexture(text, string.Empty, UIUtility.AdjustForDefinition(AdjustFontSize(fontSize)), bold, italic, outline, darkFont, textHorizontalAlignment, !singleLine, maxWidth, maxHeight, textureID);
        }

        textSize.width = UISystemFont.GetTextWidth(textureID);
        textSize.height = UISystemFont.GetTextHeight(textureID);

        // Reset on every measure so the scale does not compound across layout passes.
        calculatedScale = 1.0f;

        // Scaling is considered only for single lines; multi-line text wraps to the width instead.
        if (singleLine && scaleToFit != ScaleToFitType.None)
        {
            bool scale = false;

            switch (scaleToFit)
            {
                case ScaleToFitType.Both:
                    scale = true;
                    break;

                case ScaleToFitType.Down:
                    // Down scales only when the text overflows either axis.
                    if (textSize.width > maxWidth || textSize.height > maxHeight)
                    {
                        scale = true;
                    }
                    break;

                case ScaleToFitType.Up:
                    // Up scales only when the text is smaller on both axes.
                    if (textSize.width < maxWidth && textSize.height < maxHeight)
                    {
                        scale = true;
                    }
                    break;
            }

            if (scale)
            {
                // The smaller ratio is used so both axes fit. For example, 400x20 text in a 200x40
                // box gives 0.5 and 2, picks 0.5, and yields 200x10; 100x20 text under Up gives 2
                // and 2, takes the else branch, and yields 200x40.
                float widthScale = (float)maxWidth / textSize.width;
                float heightScale = (float)maxHeight / textSize.height;

                if (widthScale < heightScale)
                {
                    calculatedScale *= widthScale;
                    textSize.width *= widthScale;
                    textSize.height *= widthScale;
                }
                else
                {
                    calculatedScale *= heightScale;
                    textSize.width *= heightScale;
                    textSize.height *= heightScale;
                }
            }
        }

        return textSize;
    }

    protected override Size ArrangeOverride(Size arrangeSize)
    {
        // Arrange re-queues with the arranged size, which can differ from the measure constraint,
        // so the texture matches the final layout.
        int maxWidth = (int)Mathf.Min(2048f, arrangeSize.width);
        int maxHeight = (int)Mathf.Min(2048f, arrangeSize.height);
        System.IntPtr newNativeTexture = System.IntPtr.Zero;
        FontSchemeType fontScheme = (this.fontScheme == FontSchemeType.Default) ? defaultFontScheme : this.fontScheme;
        bool darkFont = fontScheme == FontSchemeType.Dark;

        try
        {
            UISystemFont.QueueTexture(text, string.Empty, UIUtility.AdjustForDefinition(AdjustFontSize(fontSize)), bold, italic, outline, darkFont, textHorizontalAlignment, !singleLine, maxWidth, maxHeight, textureID);
        }
        catch
        {
            // If the string contains characters that the font doesn't contain, queuing can throw,
            // so fall back to a placeholder string and queue that instead.
            text = "?";
            UISystemFont.QueueTexture(text, string.Empty, UIUtility.AdjustForDefinition(AdjustFontSize(fontSize)), bold, italic, outline, darkFont, textHorizontalAlignment, !singleLine, maxWidth, maxHeight, textureID);
        }

        Size tempSize;
        tempSize = new Size();
        tempSize.width = UISystemFont.GetTextureWidth(textureID);
        tempSize.height = UISystemFont.GetTextureHeight(textureID);
        textureSize.width = tempSize.width;
        textureSize.height = tempSize.height;

        // The measure-time scale is reapplied here rather than recomputed, so this result agrees
        // with what MeasureOverride reported.
        textSize.width = UISystemFont.GetTextWidth(textureID) * calculatedScale;
        textSize.height = UISystemFont.GetTextHeight(textureID) * calculatedScale;

        return textSize;
    }

    protected override void BuildMesh(UIClipper.ClipStatus clipStatus)
    {
        if (mesh == null)
        {
            return;
        }

        if (fontShader != null)
        {
            material.shader = fontShader;
        }
        else
        {
            material.shader = Shader.Find("SysFont/Unlit Transparent");
        }

        if ((bool)meshRenderer)
        {
            meshRenderer.castShadows = castShadows;
            meshRenderer.receiveShadows = receiveShadows;
        }

        // Fully clipped or hidden elements get an empty mesh, and this path never calls
        // UpdateQueuedTexture.
        if (clipStatus == UIClipper.ClipStatus.Total || !GetIsVisibleInHierarchy())
        {
            mesh.Clear();
        }
        else
        {
            Vector2[] uvs = new Vector2[4];

            // Dividing out calculatedScale recovers the text's pixel size inside the texture. For
            // example, textSize 50x10 at scale 0.5 gives 100x20, which in a 128x32 texture gives
            // UVs of 0.78125 and 0.625.
            float uv_maxX = (textSize.width / calculatedScale) / textureSize.width;
            float uv_maxY = (textSize.height / calculatedScale) / textureSize.height;

            // V runs down from 1 at the texture's top edge, so the text occupies the region from
            // the top-left corner of the texture.
            uvs[0] = new Vector2(0.0f, 1f);
            uvs[1] = new Vector2(uv_maxX, 1f);
            uvs[2] = new Vector2(0.0f, 1 - uv_maxY);
            uvs[3] = new Vector2(uv_maxX, 1 - uv_maxY);

            // The quad spans the render size around the pivot; for example, pivot 0.5 with width
            // 200 gives left -100 and right 100.
            float left = -renderTransform.pivot.x * _renderSize.width;
            float bottom = -renderTransform.pivot.y * _renderSize.height;
            float right = left + _renderSize.width;
            float top = bottom + _renderSize.height;

            mesh.Clear();

            if (clipStatus == UIClipper.ClipStatus.Partial)
            {
                Vector2[] clipPolygon_ClipSpace = UIClipper.ConvertClipPolygonToClipSpace(this, UIManager.GetClipPolygon());

                Vector2[] vertices = new Vector2[4];
                Vector2[] uvs_remap = new Vector2[4];
                Vector3[] newVertices_remap = null;
                Vector2[] newTexCoords_remap = null;
                int[] newTriangles_remap = null;

                // The clipper takes corners in the order bottom-left, bottom-right, top-right,
                // top-left, so uvs[2] and uvs[3] are swapped to keep each UV on its corner.
                vertices[0].Set(left, bottom);
                vertices[1].Set(right, bottom);
                vertices[2].Set(right, top);
                vertices[3].Set(left, top);
                uvs_remap[0] = uvs[0];
                uvs_remap[1] = uvs[1];
                uvs_remap[2] = uvs[3];
                uvs_remap[3] = uvs[2];

                UIClipper.ClipVertices(vertices, uvs_remap, clipPolygon_ClipSpace, out newVertices_remap, out newTexCoords_remap, out newTriangles_remap, false, false);

                // If the clipper returns no vertices, the mesh stays cleared.
                if (newVertices_remap != null)
                {
                    mesh.vertices = newVertices_remap;
                    mesh.uv = newTexCoords_remap;
                    mesh.triangles = newTriangles_remap;
                }
            }
            else
            {
                // The unclipped path negates y and flips v together, so the image keeps its
                // orientation. With pivot 0.5 and height 40, vertex 0 lands at y 20 with v 0, and
                // vertex 2 lands at y -20 with v uv_maxY.
                bottom = -bottom;
                top = -top;

                uvs[0].y = 1.0f - uvs[0].y;
                uvs[1].y = 1.0f - uvs[1].y;
                uvs[2].y = 1.0f - uvs[2].y;
                uvs[3].y = 1.0f - uvs[3].y;

                meshVertices[0] = new Vector3(left, bottom, 0);
                meshVertices[1] = new Vector3(right, bottom, 0);
                meshVertices[2] = new Vector3(left, top, 0);
                meshVertices[3] = new Vector3(right, top, 0);

                mesh.vertices = meshVertices;
                mesh.uv = uvs;
                mesh.triangles = meshTriangles;
            }

            meshFilter.mesh = mesh;

            if ((bool)material)
            {
                if ((bool)texture)
                {
                    // The native ID is read again so the flush below uses the current ID.
                    textureID = texture.GetNativeTextureID();
                }

                material.mainTexture = texture;
                material.color = fontColour;
            }

            // Flushes the texture that measure and arrange queued under this ID.
            UISystemFont.UpdateQueuedTexture(textureID);

            meshRenderer.sharedMaterial = material;
        }
    }

    /// <summary>
    /// An empty key, or an empty localized string, leaves Text unchanged.
    /// </summary>
    private void UpdateTextFromManager()
    {
        if (textManagerMessage != string.Empty)
        {
            string textManagerString = TextManager.Msg(textManagerMessage);

            if (textManagerString != string.Empty)
            {
                UIFont.ValidateString(ref textManagerString);

                if (onFormatTextEvent != null)
                {
                    // Assigning through Text validates the formatted result again and fires the
                    // Text subscriber, which invalidates mesh, measure and arrange.
                    Text = onFormatTextEvent(textManagerMessage, textManagerString);
                }
                else
                {
                    Text = textManagerString;
                }
            }
        }
    }

    /// <summary>
    /// Returns the fontSize field; every caller here passes fontSize, so the result always equals
    /// the argument.
    /// </summary>
    private int AdjustFontSize(int pointSize)
    {
        return fontSize;
    }

    public enum TextHorizontalAlignmentType
    {
        Left,
        Center,
        Right,
        Justify
    }

    /// <summary>
    /// None disables scaling, and Both scales to fit whether the text is too large or too small.
    /// </summary>
    public enum ScaleToFitType
    {
        None,
        Down,
        Up,
        Both
    }

    public enum FontSchemeType{
        /// <summary>
        /// Zero is the value of an unset field, so a serialized element with no scheme chosen
        /// follows the static default.
        /// </summary>
        Default = 0,
        Light = 1,
        Dark = 2
    };
}
