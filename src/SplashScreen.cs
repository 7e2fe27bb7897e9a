using System;
using System.Collections.Generic;
using Fabric;
using UnityEngine;
using P31RestKit;


public sealed class SplashScreen : MonoSingleton<SplashScreen>
{
	// BINDINGS
	[UIField("Images")] 	UIImage 		uiImage_blackImage;
	
	[UIField("LS")] 		UIElement 		uiElement_consoleDebug;
	[UIField("LS")]			UIElement 		uiElement_consoleTime;
	
	[UIField("LS")] 		UIElement 		uiGrid_spinnerBG;

	[UIField("LS")] 		UIElement 		uiTextBlock_debugBootError;
	[UIField("LS")] 		UIElement 		uiGrid_progressBar;
	[UIField("LS")] 		UIGrid 			uiGrid_valueScalar;
	[UIField("LS")]			UITextBlock		uiTextBlock_progressText;
	
	
	
	// progress bar state
	
	public enum ProgressStage
	{
		none,
		serverData,
		contentUpdate
	};
	
	enum ProgressBarState
	{
		hidden,
		showing,
		complete
	};
	
	
	private int splashImageIndex;

	private string[] splashAtlasSprites = new string[] { "Splash_ZALVATIA" };
	private int splashImageMax = 1;
	
	private Camera uiCamera;
	
	private float timePerScreen = 4f;
	private float currentTime;
	
	private bool finalStage;
	
	private UITextBlock uiLegalText;
	private bool legalTextShowing = false;
	
	private float progressBarCurrent	= 0f;
	private Dictionary<ProgressStage,ProgressBarState> progressBarState = new Dictionary<ProgressStage,ProgressBarState>();
	
	private ProgressStage			progressBarStage 	= ProgressStage.none;

	
	ZALVATIA.TimelineController faderTimeline;
	ZALVATIA.TimelineRange 	   faderTimelineRange;
	
	bool faderComplete	= false;
	
	public static bool FinalStage { get { return MonoSingleton<SplashScreen>.ValidInstance(true) ? MonoSingleton<SplashScreen>.Instance.finalStage : false; } }
	

	
	
	void Awake()
	{
		InitProgressBar ();
	}
	

	/// Start

	void Start()
	{
		UIFieldAttribute.BindGroupElements( "Images", GameObject.Find("SplashScreen"), this );
		uiCamera = GameObject.Find("uiCamera").GetComponent<Camera>();
		
		bool showConsoleDebug = true;
		bool showConsoleTime = true;
	#if UNITY_EDITOR || UNITY_STANDALONE
		showConsoleDebug = false;
		showConsoleTime = false;
	#elif UNITY_IPHONE || UNITY_ANDROID
		showConsoleDebug = false;
		showConsoleTime = false;
	#endif
		UIFieldAttribute.BindGroupElements("LS", gameObject, this);
		
		uiElement_consoleDebug.gameObject.SetActive(showConsoleDebug);
		uiElement_consoleTime.gameObject.SetActive(showConsoleTime);
		
		uiGrid_spinnerBG.gameObject.SetActive(false);
		uiGrid_progressBar.gameObject.SetActive(false);
		
		SpinnerState = false;
		finalStage = false;
		
		
		uiLegalText = Helper.FindInChildren<UITextBlock>(uiGrid_spinnerBG.gameObject.transform.parent.gameObject, "TextBlock: Legal" );
		uiLegalText.Text = string.Empty;
		
		
		faderTimeline = Helper.FindInChildren<ZALVATIA.TimelineController>(gameObject, "ZALVATIALogo");
		faderTimelineRange = Helper.FindInChildren<ZALVATIA.TimelineRange>(faderTimeline.gameObject, "ZALVATIALogo");
	}

	/// Update

	void Update()
	{
		
		currentTime -= Time.deltaTime;
		
		UpdateLegalText();
		UpdateProgressBar();
		UpdateFader();
		
		finalStage = true;
		

		
	}
	
	void UpdateLegalText()
	{
		if (!legalTextShowing && TextManager.GetHasMessage("LEGAL_BootText")) {
			uiLegalText.Text = TextManager.Msg("LEGAL_BootText");
			legalTextShowing = true;
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		ActivityIndicatorView.StopActivityIndicator();
	}

    /// UpdateSplashImage
    
    void UpdateSplashImage()
    {
		
    	currentTime = timePerScreen;

    	if (splashImageIndex < splashImageMax)
    	{
			uiCamera.backgroundColor = Color.white;
			
		} else {
			finalStage = true;
			uiGrid_spinnerBG.gameObject.SetActive(false);
			uiCamera.backgroundColor = Color.black;
		}
    }
    
    
    
    //	Progress bar
	
	
	void InitProgressBar()
	{
		foreach (int stageValue in EnumHelper.EnumIntValues(typeof(ProgressStage))) {
			progressBarState[(ProgressStage)stageValue] = ProgressBarState.hidden;
		}
	}
	
	public	void SetProgressBarStage( ProgressStage stage ) 
	{
		progressBarStage = stage;
		
		progressBarCurrent = 0;
		
		SetProgressBarText(stage);
	}
	
	
	public void ShowProgressBar( bool state ) 
	{
	
		if (state) {
		
			if (progressBarState[progressBarStage] == ProgressBarState.hidden) {
				progressBarState[progressBarStage] = ProgressBarState.showing;
				uiGrid_progressBar.gameObject.SetActive(true);
			}
		
		} else if (progressBarState[progressBarStage] == ProgressBarState.showing) {
			
			progressBarState[progressBarStage] = ProgressBarState.complete;
			uiGrid_progressBar.gameObject.SetActive(false);
			
		}
		
	}
	
	void SetProgressBarText( ProgressStage stage )
	{

		if (stage == ProgressStage.serverData) {
			uiTextBlock_progressText.Text = "loading data - please wait";
		} else if (stage == ProgressStage.contentUpdate) {
			uiTextBlock_progressText.Text = TextManager.Msg("SPLASH_UpdatingContent");	
		} else {
		// Currently reusing this element for other things
			uiTextBlock_progressText.Text = "?";
		}
		
		uiTextBlock_progressText.ForceUpdate();
	}
	
	ProgressBarState GetProgressBarState()
	{
		return progressBarState[progressBarStage];
	}
	
	void UpdateProgressBar()
	{

		if (!faderComplete) {
			return;
		}

		if (!ServerDataManager.ValidInstance()) {
			return;
		}
		
		if (!GameFlowController.LoadingServerData) {
			return;
		}
		
		if (GetProgressBarState()==ProgressBarState.hidden) {
			ShowProgressBar(true);
			SetProgressBarText( progressBarStage );
		}
		
		float target = GetCurrentProgress( progressBarStage );
		if (target<progressBarCurrent){
			target = progressBarCurrent;
		}
		
		progressBarCurrent += (target - progressBarCurrent)*0.075f;
		

		UIGridColumn column_left	= new UIGridColumn();
		UIGridColumn column_right	= new UIGridColumn();
		
		column_left.Width	= new UIGridLength(progressBarCurrent,UIGridUnitType.Star);
		column_right.Width	= new UIGridLength(1-progressBarCurrent,UIGridUnitType.Star);
		
		List<UIGridColumn> newCols = new List<UIGridColumn>(2);
		newCols.Add(column_left);
		newCols.Add(column_right);
		
		uiGrid_valueScalar.ColumnDefinitions = newCols;
	}
	
	float GetCurrentProgress( ProgressStage stage )
	{
		if (ProgressStage.serverData == stage) {
            float target = (float)ProfileManager.Instance.BootFileCount();
            float current = (float)ServerDataManager.Instance.LoadedDataFiles();
			return current/target;
		} else {
			return AssetManager.Instance.NormalisedContentProgress();
		}
		
	}
	
	public bool ProgressBarBusy()
	{
		return progressBarCurrent<0.999f;
	}
	

	void UpdateFader ()
	{
		
		int w	= Screen.width;
		
		float camX	= uiCamera.transform.position.x;
		float camY	= uiCamera.transform.position.y;
		
		float sc = (((float)w)/640f) * 4f;
		
		faderTimeline.gameObject.transform.localPosition	= new Vector3(camX,camY,0f);
		faderTimeline.gameObject.transform.localScale		= new Vector3(sc,sc,sc);
		
		float targetT	= 1.78f;
		if (faderTimeline.Time >= targetT) {
			faderComplete=true;
		}
		
	}
	
	public void DEBUG_ShowBootError( bool show )
	{
		uiTextBlock_debugBootError.gameObject.SetActive(show);
	}
	
	public	bool FaderComplete()
	{
		return faderComplete;
	}
	
	//	Spinner

    bool SpinnerState { get; set; }
    
    void ShowSpinner( bool state )
    {
    	if (SpinnerState != state) {
    		
    		SpinnerState = state;
			Vector2 pos	= new Vector2(0.5f,0.85f);
			
    		if (state == true) {
				ActivityIndicatorView.StartActivityIndicator(pos.x, pos.y);
	    	} else {
				ActivityIndicatorView.StopActivityIndicator();
	    	}

    	}
    }
    
    public void Hide()
    {
    	uiImage_blackImage.gameObject.SetActive(true);
    	
    }
    
    Vector2 CalculateSpinnerPosition()
    {
		return Vector2.zero;
		
    }
		


}
