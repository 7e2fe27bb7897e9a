/*
 * Runs the additively loaded "LoadingScreen" scene. Load stores the target level and loads the
 * scene. Start binds the UI fields, picks the next background material from a rotating list built
 * from meta consts, chooses a hint, and places the activity spinner. Each frame, Update plays a
 * camera shake once the title timeline passes 0.77. After RunTitleAnimation sees the shake end,
 * Update eases the title toward a screen-relative spot and drives the image's _Interp value. The
 * map, hint list, shuffle bag and image index are static, so they are built once and persist
 * across loads; Unload releases the asset before unloading the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVATIA;

public sealed class LoadingScreen : MonoSingleton<LoadingScreen>
{
	/// <summary>
	/// Spinner positions in the units ActivityIndicatorView takes; ShowHints picks the first when a
	/// hint is visible and the second when none is.
	/// </summary>
	public Vector2 spinnerPositionHints;
	public Vector2 spinnerPositionNoHints;

	
	/// <summary>
	/// Records the position last passed to ShowSpinner.
	/// </summary>
	public Vector2 spinnerPosition;
	public GameObject titleAnimation;
	public GameObject uiCamera;
	public GameObject titleCamera;
	/// <summary>
	/// Base camera positions captured in Start. Each frame the shake offset is added to these, so
	/// offsets never accumulate.
	/// </summary>
	private Vector3 uiCameraPos;
	private Vector3 titleCameraPos;
	private CamShake shakeController = new CamShake();
	private Vector3 shakeVector = Vector3.zero;
	/// <summary>
	/// Starting equal to shakeDuration gives progress 1 and amplitude 0, so there is no shake until
	/// ShakeCamera resets the time.
	/// </summary>
	private float shakeTime = 1.0f;
	private float shakeDuration = 1.0f;
	/// <summary>
	/// Inspector values passed to ShakeCamera when the title timeline triggers the shake.
	/// </summary>
	public float cameraShakeDuration = 1.0f;
	public float cameraShakeMagnitude = 1.0f;

	/// <summary>
	/// Start values for the ease-out; they are captured in Start only when titleAnimation is
	/// assigned.
	/// </summary>
	private Vector3 titleStartingPosition;
	private Vector3 titleStartingScale;
	public bool debugTriggerShake = false;
	
	//public
	public Vector2 titleFinalPosition;
	/// <summary>
	/// Target scale for the ease. titleFinalPosition above is normalised, and the ease multiplies
	/// it by Screen.width and Screen.height.
	/// </summary>
	public Vector3 titleFinalScale;	
	public float easeOutTitleDuration = 0.5f;
	/// <summary>
	/// If this changes at runtime, UpdateEaseOutTitleAnim rebuilds easeOutAnim on the next frame.
	/// </summary>
	public ZALVATIA.EasingFunctions.EaseType easingType = ZALVATIA.EasingFunctions.EaseType.BackEaseOut;
	
	//private
	private bool easeOutTitleTriggered = false;
	/// <summary>
	/// Time since the ease-out started, clamped to easeOutTitleDuration.
	/// </summary>
	private float easeOutTitleTime;
	private ZALVATIA.EaseValue easeOutAnim;
	private ZALVATIA.EaseValue easeOutImage;
	
	public bool debugResetEaseOut;
	public bool debugShowSpinnerPosition;

	#region Static Methods

	/// <summary>
	/// Maps a meta-const name to a material asset path; it is built lazily on the first Start.
	/// </summary>
	static Dictionary<string, string> loadingScreenMap = null;
	static List<string> hintKeys = null;
	static string loadingLevel = string.Empty;
	
	private static ShuffleBag<string> hintShuffleBag = new ShuffleBag<string>();
	/// <summary>
	/// Index into the map's values; it wraps to 0, so successive loads cycle through the images.
	/// </summary>
	private static int							loadingScreenIndex	= 0;

	/// <summary>
	/// Stores levelName for ShowHints, where "FrontEnd" selects the UI hint rules.
	/// </summary>
	public static IEnumerator Load(string levelName)
	{
		loadingLevel = levelName;
		yield return MonoSingleton<GameFlowController>.Instance.StartCoroutine(SceneHelper.LoadSceneAdditive("LoadingScreen"));
	}
	
	/// <summary>
	/// With no live instance, only the scene is unloaded and the asset reference is left alone.
	/// </summary>
	public static void Unload()
	{
		if(MonoSingleton<LoadingScreen>.Instance) {
			MonoSingleton<LoadingScreen>.Instance.UnloadLoadingScreen();
		} else { 
		}
		SceneHelper.UnloadScene("LoadingScreen");
	}
	#endregion

	#region Private Methods

	void Start()
	{
		// Both must run before the image and hint code below, which read the map, the hint list
		// and the shuffle bag.
		InitLoadingScreenMap();
		InitHintKeys();

		bool showVersion = true;
		bool showTimer = true;
		bool showSpinner = true;

		// APP-6510 - Disable Test Version:~XX:XXXm on ALL builds for launch.
		showVersion = false;

		// APP-9653 - Disable Test Version:~XX:XXXm on ALL builds for release.
		showTimer = false;
		showSpinner = false;
		
		showTimer = false;
		showSpinner = false;
		
		// Fills the [UIFieldAttribute("LS")] fields from this object, so every ui* field used
		// below depends on this call.
		UIFieldAttribute.BindGroupElements("LS", this.gameObject, this);

		uiBorder_versionNumber.gameObject.SetActive(showVersion);
		// APP-19743 SPRINT H  New UI : Release Scripting
		uiBorder_versionNumber.gameObject.SetActive(false);
		
		uiElement_consoleDebug.gameObject.SetActive(showSpinner);
		uiElement_consoleTime.gameObject.SetActive(showTimer);
		
		uiTextBlock_versionNumber.Text = "Version : " + GlobalVersion.Version;
		
		// Load the loading screen image
		StartCoroutine(LoadLoadingScreen(uiImage_loadingScreen));
		
		// Display random loading screen hint
		ShowHints(uiGrid_hints, uiTextBlock_hints);

		uiImage_loadingScreen.Root.ZIndex = 4;
		uiImage_loadingScreen.Root.ForceUpdate();
		
		// Captured only when assigned; the shake code checks the same references before moving the
		// cameras.
		if(uiCamera != null) { 
			uiCameraPos = this.uiCamera.transform.position;
		}
		if(titleCamera != null) { 
			titleCameraPos = this.titleCamera.transform.position;
		}
		
		if(titleAnimation != null) { 
			titleStartingPosition = titleAnimation.transform.position;
			titleStartingScale = titleAnimation.transform.localScale;
		}
	}
	
	
	void Update()
	{
		// The shake runs first; the ease-out starts only after the shake ends.
		UpdateCameraShake();
		UpdateEaseOutTitleAnim();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		// Stops the activity indicator so it does not stay on screen after the scene is gone.
		HideSpinner();
	}

	#endregion

	#region Helper Methods

	/// <summary>
	/// Inits the loading screen map from the meta consts file.
	/// </summary>
	void InitLoadingScreenMap()
	{
		// Entries must split into exactly two parts on ':'. For example, "a:b" maps a to the path
		// for b, "a:b:c" is dropped, and a repeated key overwrites the earlier entry.
		if (loadingScreenMap == null)
		{
			loadingScreenMap = new Dictionary<string, string>();
			
			if (MetaConstsManager.metaConsts != null)
			{
				foreach (string screen in MetaConstsManager.metaConsts.loadingScreens)
				{
					string[] splitList = screen.Split(new char[] {':'});
					if (splitList.Length == 2)
					{
						loadingScreenMap[splitList[0]] = LoadingScreenPath(splitList[1]);
					}
				}
			}
		}
	}

	void InitHintKeys()
	{
		if(hintKeys == null)
		{
			hintKeys = new List<string>();

			// Probes HINT_POOL_1, HINT_POOL_2 and so on until a message is missing. If 1, 2 and 4
			// exist, only 1 and 2 are collected.
			for(int i = 1;; i++)
			{
				string hintKey = "HINT_POOL_" + i;
				if(! TextManager.GetHasMessage(hintKey))
				{
					break;
				}
				hintKeys.Add(hintKey);
				hintShuffleBag.Add(hintKey, 1);
			}
		}
	}

	/// <summary>
	/// Given a UIImage, creates a Unity image and assigns it to the UIImage
	/// </summary>
	IEnumerator LoadLoadingScreen(UIImage uiImage)
	{	
		// With an empty map, nothing loads and assetRef stays null.
		if(loadingScreenMap.Count == 0)
		{
			yield break;
		}

		var fileName = loadingScreenMap.Values.ToArray()[loadingScreenIndex];
		// With 3 entries: 0→1, 1→2, and 2 wraps to 0 because 2+1 equals Count.
		loadingScreenIndex = loadingScreenIndex + 1 == loadingScreenMap.Count ? 0 : ++loadingScreenIndex;
		
		assetRef = AssetManager.LoadAsset(fileName);
		
		// Polls once per frame until the asset is loaded, then waits two more frame ends before
		// reading it.
		while (!assetRef.Loaded)
			yield return null;
		yield return Core.WaitForEndOfFrame;
		yield return Core.WaitForEndOfFrame;
		
		Material lsMaterial = assetRef.Asset as Material;
		
		Texture lsTexture = lsMaterial.GetTexture("_MainTex");
		
		// apply to mesh.
		MeshRenderer meshRenderer = uiImage.GetComponent<MeshRenderer>();
		// The texture goes into the _MainTex2 slot of the image's shared material. Because it is
		// sharedMaterial, every renderer using that material sees the change.
		meshRenderer.sharedMaterial.SetTexture("_MainTex2", lsTexture);
	}
	
	void UnloadLoadingScreen() 
	{ 
		// A second call finds assetRef null and does nothing.
		if (assetRef != null)
		{
			assetRef.UnloadAsset();
			assetRef = null;
		}
	}
	
	/// <summary>
	/// Given a UIGrid and a UITextBlock, assigns a random internationalization
	/// key to the the the textBlock. If the message has a key assigned,
	/// all child elements of the grid are de-activated so that default key is not shown.
	/// Otherwise, all child elements are activated.
	/// </summary>
	void ShowHints(UIElement root, UITextBlock textBlock)
	{
		// With no active mission the key stays empty, which hides the hint grid below.
		string textKey = string.Empty;
		
		// The front end tries HINT_UI_<uid> and falls back to the shuffle bag. In game it tries
		// HINT_<uid>, then MDESC_LOAD_<stage>, then MDESC_<stage> without checking that last key.
		bool isUI = loadingLevel == "FrontEnd";
		
		if (MissionManager.ActiveMissionInstance != null)
		{
			string hintPrefix = isUI ? "HINT_UI_" : "HINT_";

			string hintKey = hintPrefix + MissionManager.ActiveMissionInstance.missionUID;
			string defaultKey = "MDESC_" + MissionManager.ActiveMissionInstance.stageTypeName;
			string loadKey = "MDESC_LOAD_" + MissionManager.ActiveMissionInstance.stageTypeName;

			if (isUI)
			{
				if (TextManager.GetHasMessage(hintKey))
				{
					textKey = hintKey;
				}
				else
				{
					textKey = hintShuffleBag.NextItem();
				}
			}
			else
			{
				if(TextManager.GetHasMessage(hintKey))
				{
					textKey = hintKey;
				}
				else if(TextManager.GetHasMessage(loadKey))
				{
					textKey = loadKey;
				}
				else
				{
					textKey = defaultKey;
				}
			}	
		}
		
		textBlock.Text = TextManager.TokenisedMsg(textKey);

		// False while the key is empty; the spinner then moves to the no-hint position and the
		// no-hint grid is shown.
		bool display = textKey != string.Empty;

		root.gameObject.SetActive(display);

		if (display)
		{
			ShowSpinner(spinnerPositionHints.x, spinnerPositionHints.y);
		}
		else
		{
			ShowSpinner(spinnerPositionNoHints.x, spinnerPositionNoHints.y);
		}

		uiGrid_spinnerNoHint.gameObject.SetActive(! display);
	}
	
	
	
	string LoadingScreenPath(string fileName)
	{
		// hiRes is false here, so "intro" becomes ".../Materials/SD/intro.mat" with no "@2x"
		// suffix.
		bool hiRes = false;
		string scale = hiRes ? "@2x" : string.Empty;
		string resFolder = hiRes ? "HD" : "SD";

		return string.Format("Assets/Interface/MetaGame_Heist/LoadingScreens/Materials/{0}/{1}{2}.mat", resFolder, fileName, scale);
	}
	
	private void ShowSpinner(float x, float y)
	{
		spinnerPosition = new Vector2(x,y);
		spinnerActive = true;
		ActivityIndicatorView.StartActivityIndicator(spinnerPosition.x, spinnerPosition.y);
		
	}
	
	private void HideSpinner()
	{
		spinnerActive = false;
		ActivityIndicatorView.StopActivityIndicator();
	}
	
	/// <summary>
	/// If the title object or its TimelineController is missing, this returns at once and the
	/// ease-out never starts. Otherwise it waits for the shake to trigger, then for it to finish,
	/// then starts the ease and waits for the timeline to end.
	/// </summary>
	public IEnumerator RunTitleAnimation()
	{
		GameObject goAnim = titleAnimation;
		if(goAnim == null) yield break;
		
		goAnim.SetActive(true) ;

		ZALVATIA.TimelineController timelineController = goAnim.GetComponent<TimelineController>();
		if(timelineController==null) yield break;
		while(!shakeTriggered)
		{
			yield return Core.WaitForEndOfFrame;;
		}
		
		while(shakeTime < shakeDuration) //wait for title shake to end
		{
			yield return Core.WaitForEndOfFrame;;
		}
		
		easeOutTitleTriggered = true;
		
		while(timelineController.Time < timelineController.endTime) //wait for title to shrink and move to the top
		{
			yield return Core.WaitForEndOfFrame;;
		}
	}
	
	private void UpdateShake() {
		//the further into the animation this gets, the smaller the magnitude applied to the camera position gets
		float progress = shakeTime / shakeDuration;
		// The amplitude decays with ratio: at progress 0.5 the sine is scaled by half the
		// magnitude, and at progress 1 by 0.
		float ratio = 1 - progress;
		float shakiness = Mathf.Sin(progress*ZALVATIA.Math.TWOPI*shakeDuration*8)*ratio*shakeMagnitude;
		shakeVector = new Vector3(0,shakiness,0);
		shakeTime += Time.deltaTime;
		// The clamp makes shakeTime equal shakeDuration exactly when the shake ends, which is the
		// condition RunTitleAnimation waits for.
		shakeTime = Mathf.Min(shakeTime, shakeDuration);
	}
	
	private void ShakeCamera(float time, float mag) {
		this.shakeDuration = time;
		this.shakeMagnitude = mag;	
		// Resetting the time to 0 restarts the decay from full magnitude.
		this.shakeTime = 0;
	}
	
	private void UpdateCameraShake() {
		if(titleAnimation == null) return;
		ZALVATIA.TimelineController timelineController = titleAnimation.GetComponent<TimelineController>();
		if(timelineController==null) return;
		// shakeTriggered makes this fire once per loading-screen instance.
		if(!shakeTriggered && timelineController.Time>=0.77f) { //76.66 is where the logo stamps down onto the screen
			this.ShakeCamera(this.cameraShakeDuration,this.cameraShakeMagnitude);
			this.shakeTriggered = true;
		}
		Vector3 addition = this.shakeVector; //the normal additive vector to apply for the shake
		if(this.uiCamera != null) { 
			float orthoMag = uiCamera.GetComponent<Camera>().orthographicSize; //the magnitude of the camera system depends on zoom, which is defined by orthographic size
			// The position is rebuilt from the stored base each frame, so the camera settles at
			// its base position when the offset reaches 0.
			uiCamera.transform.position = uiCameraPos + addition * orthoMag;
			}
		if(this.titleCamera != null) {
			float orthoMag = titleCamera.GetComponent<Camera>().orthographicSize;
			titleCamera.transform.position = titleCameraPos + addition * orthoMag;
			}
		// Update shake function
		UpdateShake();
	}
	
	private bool shakeTriggered = false;

	private float shakeCurrentTime = 0;
	private float shakeMagnitude = 0;
	
	void UpdateEaseOutTitleAnim()
	{
		if(!easeOutTitleTriggered)
			return;
		
		if(easeOutAnim == null || easeOutAnim.easeType != this.easingType) {
			easeOutAnim = new EaseValue(this.easingType);	
		}
		// Calculate maps the elapsed time to 0..1 over easeOutTitleDuration using the chosen
		// easing curve.
		float progress = easeOutAnim.Calculate(easeOutTitleTime,0f,1f,easeOutTitleDuration);
		
		//convert the targetPosition from normalized space to screen space
		Vector3 v3TargetPosition = titleCamera.GetComponent<Camera>().ScreenToWorldPoint(
			new Vector3(titleFinalPosition.x * Screen.width,
						titleFinalPosition.y * Screen.height,
						0)
			);
		v3TargetPosition.z = 0;//hack
		
		Vector3 v3RelativeScale = Vector3.Lerp(titleStartingScale, titleFinalScale, progress);
		Vector3 v3CurrentPosition = Vector3.Lerp(titleStartingPosition, v3TargetPosition, progress);
		
		titleAnimation.transform.position = v3CurrentPosition;
		titleAnimation.transform.localScale = v3RelativeScale;
		
		if(easeOutImage == null)
		{
			easeOutImage = new EaseValue(ZALVATIA.EasingFunctions.EaseType.CubicEaseOut);	
		}
		
		// The image fade uses CubicEaseOut over the same duration, independent of easingType.
		progress = easeOutImage.Calculate(easeOutTitleTime,0f,1f, easeOutTitleDuration);
		
		//go grab the material from the renderer of the image, and just adjust the fade value.
		UIImage uiLoadingScreen = uiImage_loadingScreen;
		uiLoadingScreen.gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat("_Interp",progress);
		easeOutTitleTime += Time.deltaTime;
		// Once the time is clamped, the title and fade hold their final values on every later
		// frame.
		easeOutTitleTime = Mathf.Min(easeOutTitleTime, easeOutTitleDuration);
	}

	#endregion

	#region UIFields
	// labels
	[UIFieldAttribute("LS")]
	private UIElement uiBorder_versionNumber;		
	[UIFieldAttribute("LS")]
	private UITextBlock uiTextBlock_versionNumber;	
	
	[UIFieldAttribute("LS")]
	private UIElement uiGrid_hints;		
	[UIFieldAttribute("LS")]
	private UITextBlock uiTextBlock_hints;	
	
	//lsImage
	[UIFieldAttribute("LS")]
	private UIImage uiImage_loadingScreen;
	[UIFieldAttribute("LS")]
	private UIImage uiImage_skillIcon;
	
	[UIFieldAttribute("LS")]
	private UIElement uiElement_consoleDebug;
	[UIFieldAttribute("LS")]
	private UIElement uiElement_consoleTime;
	
	/// <summary>
	/// Shown only when no hint is displayed.
	/// </summary>
	[UIFieldAttribute("LS")]
	private UIElement uiGrid_spinnerNoHint;
	#endregion
	
	/// <summary>
	/// Set by LoadLoadingScreen and released by UnloadLoadingScreen.
	/// </summary>
	private AssetRef	assetRef;
	private bool		spinnerActive;


}
