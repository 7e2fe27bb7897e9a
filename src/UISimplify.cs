/*
 * Replaces a decorated child hierarchy with one captured transparent texture, only in play mode.
 * On the first render with simplification on, RenderOverride renders the original child, moves it
 * to layer 8 and photographs it with a temporary orthographic camera. It then hides the original
 * and installs a new UIImage child that shows the texture. Later renders recognise that image by
 * its marker name and only run the base render. Revert, called directly or from OnDisable,
 * destroys the image along with the texture and material it owns, and reactivates the stored
 * original.
 */
using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;

/// <summary>
/// Simplifies the UI by capturing all visuals and replacing them with a single image with transparent alpha support.
/// This can be used to lower the number of draw calls.
/// </summary>
public sealed class UISimplify : UIDecorator
{
    /// <summary>
    /// Original child, kept inactive while the captured image stands in for it; Revert swaps it
    /// back in.
    /// </summary>
    private UIElement unsimplifiedChild;
    #region Class Members

    /// <summary>
    /// When false, RenderOverride takes the base path and never captures. Revert writes this field
    /// directly, without raising a property change notification.
    /// </summary>
    [SerializeField]
    protected bool simplify = true;

    /// <summary>
    /// Set true to revert back to the original hierarchy when this component is disabled.
    /// </summary>
    [SerializeField]
    protected bool revertOnDisable = true;
    #endregion

    #region Class Interface

    /// <summary>
    /// Gets or sets whether to simplify.
    /// </summary>
    public bool Simplify
    {
        get { return this.simplify; }
        set
        {
            if (this.simplify != value)
            {
                this.simplify = value;
                NotifyPropertyChanged("Simplify");
            }
        }
    }
    /// <summary>
    /// Marker name: a child with this name is taken to be the captured image, so RenderOverride
    /// does not capture again and Revert knows there is a capture to undo.
    /// </summary>
    private static string elementName = "Image:Simplified";

    /// <summary>
    /// Gets or sets whether to revert back to the original hierarchy when this component is disabled.
    /// </summary>
    public bool RevertOnDisable
    {
        get { return this.revertOnDisable; }
        set
        {
            if (this.revertOnDisable != value)
            {
                this.revertOnDisable = value;
                NotifyPropertyChanged("RevertOnDisable");
            }
        }
    }
    
    /// <summary>
    /// Revert to the original hierarchy.
    /// </summary>
    /// <param name="nextSimplifyState">If <c>true</c>, next simplification will operate normally, otherwise changes will not be allowed until Revert is called.</param>
    public void Revert(bool nextSimplifyState)
    {
        // Set first, so the flag changes even when there is nothing to undo; passing false keeps
        // RenderOverride on the base path until Simplify is set true again.
        this.simplify = nextSimplifyState;

        // Only a captured image is undone; if the current child is still the original hierarchy,
        // nothing else happens.
        if (this.child && this.child.name == elementName)
        {
            UIImage image = this.child.GetComponent<UIImage>();

            if (image)
            {
                // The texture and material were created with new in RenderOverride, so they are
                // destroyed here explicitly; destroying the GameObject alone would not free them.
                Destroy(image.ImageMaterial.mainTexture);
                Destroy(image.ImageMaterial);
            }

            Destroy(this.child.gameObject);
            // The original was only deactivated, so it comes back with its state intact.
            this.child = this.unsimplifiedChild;
            
            if (this.child) { this.child.gameObject.SetActive(true); }
        }
    }
    #endregion

    #region Unity Interface

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// This function is called when the object becomes disabled.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        // Captures exist only in play mode; passing true lets the hierarchy be captured again on
        // the first render after re-enabling.
        if (Application.isPlaying && this.revertOnDisable) { this.Revert(true); }
    }
    #endregion

    #region Template Interface

    /// <summary>
    /// Render the specified availableSize and sets the RenderSize value.
    /// </summary>
    protected override void RenderOverride()
    {
        if (Application.isPlaying && this.simplify)
        {
            if (this.child)
            {
                // Capture happens once: after the swap, the child carries the marker name and goes
                // to the base render.
                if (this.child.name != elementName)
                {
                    /* We need to account for any clipping that was pushed on the stack from the parent */
                    Stack<Vector2[]> clipArrayCache = new Stack<Vector2[]>();
                    // Every clip region is popped into a local stack so the child renders
                    // unclipped; pushing them back from that stack reverses the order a second
                    // time, which restores the original order.
                    while (UIManager.ClippingStack.Count > 0) { clipArrayCache.Push(UIManager.ClippingStack.Pop()); }

                    /* Invalidate and render the original hierarchy */
                    this.child.Invalidate(UIElement.InvalidateFlags.RenderRecursive);
                    // The recursive invalidation forces the whole subtree to render again, so the
                    // camera sees current meshes.
                    this.child.Render(false);

                    /* Put the clip region back on the stack */
                    while (clipArrayCache.Count > 0) { UIManager.ClippingStack.Push(clipArrayCache.Pop()); }

                    /* Temporarily put the unsimplified hierarchy on layer 8 so the capture camera only sees it.
                       This layer gets restored afterwards. */
                    Hierarchy.TraverseApplyFunctor(this.child.gameObject, delegate(GameObject x) { x.layer = 8; return true; });

                    /* Pixel-perfect height and width */

                    Vector2 renderPositionMin = new Vector2();
                    // Local rectangle around the pivot: with pivot (0.5, 0.5) and RenderSize 200 x
                    // 100, min is (-100, -50) and max is (100, 50).
                    Vector2 renderPositionMax = new Vector2();
                    renderPositionMin.x = -this.RenderTransform.pivot.x * this.RenderSize.width;
                    renderPositionMax.x = renderPositionMin.x + this.RenderSize.width;
                    renderPositionMin.y = -this.RenderTransform.pivot.y * this.RenderSize.height;
                    renderPositionMax.y = renderPositionMin.y + this.RenderSize.height;

                    // The (int) casts below truncate these sizes, so an element 200.7 units wide
                    // gives a 200-pixel texture.
                    float width = Mathf.Abs(renderPositionMax.x - renderPositionMin.x);
                    float height = Mathf.Abs(renderPositionMax.y - renderPositionMin.y); 

                    /* Create the capture camera */
                    RenderTexture renderTexture = RenderTexture.GetTemporary((int)width, (int)height, 16);
                    GameObject captureCameraObject = new GameObject("CaptureCamera");
                    Camera captureCamera = captureCameraObject.AddComponent<Camera>();
                    captureCamera.transform.parent = this.transform;
                    // Centred on the rectangle and pulled back 100 units along z so the subtree
                    // lies in front of the camera.
                    captureCamera.transform.localPosition = new Vector3(renderPositionMin.x + ((renderPositionMax.x - renderPositionMin.x) / 2f), renderPositionMin.y + ((renderPositionMax.y - renderPositionMin.y) / 2f), -100.0f);
                    captureCamera.orthographic = true;
                    // Orthographic size is half the visible height, so with aspect width/height
                    // the view covers exactly the element's rectangle.
                    captureCamera.orthographicSize = height * 0.5f;
                    captureCamera.aspect = width / height;
                    // Only layer 8 is visible, which is where the subtree was moved, so nothing
                    // else in the scene is captured.
                    captureCamera.cullingMask = 1 << 8;
                    captureCamera.clearFlags = CameraClearFlags.SolidColor;
                    // Clearing to fully transparent black leaves uncovered pixels at alpha 0.
                    captureCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    captureCamera.targetTexture = renderTexture;

                    /* Capture image */
                    RenderTexture.active = renderTexture;
                    // ReadPixels copies from the active render texture, so RenderTexture.active
                    // must point at the capture target until Apply has uploaded the pixels.
                    captureCamera.Render();
                    Texture2D tex = new Texture2D((int)width, (int)height, TextureFormat.ARGB32, false);
                    tex.ReadPixels(new Rect(0, 0, (int)width, (int)height), 0, 0, false);
                    tex.Apply();
                    RenderTexture.active = null;

                    /* Cleanup */
                    RenderTexture.ReleaseTemporary(renderTexture);
                    Destroy(captureCameraObject);

                    /* Restore the EPSUI layer */
                    int uiLayer = LayerMask.NameToLayer("EPSUI");
                    // Every object in the subtree is set to the EPSUI layer, whatever layer it had
                    // before the capture.
                    Hierarchy.TraverseApplyFunctor(this.child.gameObject, delegate(GameObject x) { x.layer = uiLayer; return true; });

                    /* Create the element that displays the captured image */
                    GameObject captureMeshObject = new GameObject(elementName);
                    UIImage captureMesh = captureMeshObject.AddComponent<UIImage>();
                    Material imageMaterial = new Material(Shader.Find("ZALVATIA/GUI/Transparent"));
                    imageMaterial.mainTexture = tex;
                    captureMesh.gameObject.layer = LayerMask.NameToLayer("EPSUI");
                    captureMesh.Width = width;
                    captureMesh.Height = height;
                    captureMesh.Type = UIImage.ImageType.Material;
                    captureMesh.Stretch = UIContent.Stretch.None;
                    captureMesh.ImageMaterial = imageMaterial;

                    /* Hide the original */
                    this.unsimplifiedChild = this.child;
                    this.child.gameObject.SetActive(false);

                    /* Simplification */
                    this.child = null;
                    // With child cleared, AddChild installs the image as the decorated child.
                    this.AddChild(captureMesh);
                }
                else
                {
                    base.RenderOverride();
                }
            }
        }
        else
        {
            base.RenderOverride();
        }
    }
    #endregion
}
