/*
 * Drives a spinning fire-point reticle. While the mouse button is held it follows the player's
 * adjusted aim; otherwise it projects a world position. A four-state logic controller plays
 * matching timeline ranges. Pulse puts the reticle into Idle and plays "pulse". Idle counts down
 * disappearDelay while the button is released and then returns to Inactive. Each frame the target
 * circle's alpha is also set from its Z scale.
 */
using UnityEngine;
using ZALVATIA;


/// <summary>
/// Provides custom updating features for the fire point highlight hud widget.
/// </summary>
public sealed class HUD_3DFirePointHighlight : MonoBehaviour 
{
	// timeline you want to use for pulse and move
	private TimelineController mainTimelineController = null;
	// receives main timeline controller if not set in inspector
	public GameObject mainTimelineObject = null;

	public bool dying = false;

	// TEMP SPINNING

	private HUD_3DHUDPositioner hudPositioner = null;
	
	
	/// <summary>
	/// Reset to disappearDelay on every pulse and on entering Appear or Idle.
	/// </summary>
	public float disappearCounter = 0.0f;
	public float disappearDelay = 0.5f;
	
	// spin
	public float spinRate = 360.0f;
	/// <summary>
	/// Range in degrees for the random extra Z turn applied on each pulse.
	/// </summary>
	public float pulseSpinMin = 90.0f;
	public float pulseSpinMax = 180.0f;
	private Vector3 vSpin = Vector3.zero;
	
	// targeting cirlce
	private Transform targetCircle=null;
	
	// target position
	public bool targetMousePosition = true;
	/// <summary>
	/// When set, the aim is sampled only on the first qualifying frame after each pulse.
	/// </summary>
	public bool updateMousePosOnPulseOnly = false;
	private bool updateMousePosThisFrame = true;
	public Vector2 screenTargetPosition;
	public Vector3 worldTargetPosition;
	
	// states
	public enum fphState
	{
		Inactive,
		Appear,
		Idle,
		Disappear,
	}
	
	/// <summary>
	/// Modes are keyed by the fphState values cast to int.
	/// </summary>
	private LogicControllerBase logicController = new LogicControllerBase();

	// TEMP SPINNING <end>
	// Use this for initialization
	private void Start () 
	{
		dying = false;
	}

	/// <summary>
	/// Registering modes in Awake makes the state machine ready before Start and before any
	/// external Pulse call.
	/// </summary>
	private void Awake()
	{
		if (mainTimelineObject!=null)
		{
			mainTimelineController = mainTimelineObject.transform.GetComponent<TimelineController>();
		}
		
		hudPositioner = GetComponent<HUD_3DHUDPositioner>();
		
		disappearCounter = disappearDelay;
		
		// state controller
		logicController.RegisterLogicMode( (int)fphState.Inactive, new LogicModeBase.BeginDelegate(Inactive_Start), new LogicModeBase.UpdateDelegate(Inactive_Update), new LogicModeBase.EndDelegate(Inactive_End),null );
        logicController.RegisterLogicMode( (int)fphState.Appear, new LogicModeBase.BeginDelegate(Appear_Start), new LogicModeBase.UpdateDelegate(Appear_Update), new LogicModeBase.EndDelegate(Appear_End),null );    
        logicController.RegisterLogicMode( (int)fphState.Idle, new LogicModeBase.BeginDelegate(Idle_Start), new LogicModeBase.UpdateDelegate(Idle_Update), new LogicModeBase.EndDelegate(Idle_End),null );
        logicController.RegisterLogicMode( (int)fphState.Disappear, new LogicModeBase.BeginDelegate(Disappear_Start), new LogicModeBase.UpdateDelegate(Disappear_Update), new LogicModeBase.EndDelegate(Disappear_End),null );    
        // Entering Inactive plays the "Inactive" range if a timeline was found.
        logicController.SetLogicMode((int)fphState.Inactive);
	}
	
	// Update is called once per frame
	private void Update () 
	{
		logicController.UpdateController();
		
		// update position
		UpdatePositionFromScreen();
	
		// spin reticle :)
		SpinReticule();
		
		// The circle is found lazily by child name. Its alpha follows its Z scale clamped to 0..1:
		// a scale of 0.3 gives 0.3, and 1.5 gives 1.
		if (targetCircle == null)
		{
			if (mainTimelineObject!=null)
			{
				targetCircle = mainTimelineObject.transform.FindChild("TargetCircle");
			}
		}
		else
		{
			Material mat = targetCircle.GetComponent<Renderer>().material;
			Color col = mat.GetColor("_TintColor");
			col.a = Mathf.Clamp(targetCircle.transform.localScale.z,0f,1f);
			mat.SetColor("_TintColor",col);
		}

		

	}
	
	private void UpdatePositionFromScreen()
	{
		// update world position from screen
		if (targetMousePosition)
		{
			// Without mouse button 0 held, the position is not updated at all, including the
			// positioner.
			if (!Input.GetMouseButton(0))
			{
				// can't move, the mouse is offscreen
				return;	
			}
			
			if (updateMousePosOnPulseOnly)
			{
				if (!updateMousePosThisFrame)
				{
					return;	
				}
				updateMousePosThisFrame=false;
			}
			
			Vector3 finalAimOM = EnemyManager.GetMainPlayer().GetAdjustedAimPosition();
			
			screenTargetPosition.x = finalAimOM.x;
			// Y is flipped against screen height: with a height of 1080, an aim Y of 200 becomes
			// 880.
			screenTargetPosition.y = Screen.height - finalAimOM.y;
		}
		else
		{
			if (Camera.main != null)
			{
				// The projected point is flipped the same way as the aim position.
				screenTargetPosition = Camera.main.WorldToScreenPoint( worldTargetPosition );
				screenTargetPosition.y = Screen.height - screenTargetPosition.y;
			}
		}
		
		// update 3dhud positioner to match
		if (hudPositioner)
		{
			// For example, X 960 on a 1920-wide screen gives 0.5.
			float normalisedX = 	screenTargetPosition.x / Screen.width;
			float normalisedY = 	screenTargetPosition.y / Screen.height;
			
			hudPositioner.normalisedPositionX = normalisedX;
			hudPositioner.normalisedPositionY = normalisedY;
		}
	}
	
	private void SpinReticule()
	{
		// SPIN RETICLE
		if ((mainTimelineObject))
		{
			// spinRate is in degrees per second, so 360 is one turn per second.
			vSpin.z = spinRate*Time.deltaTime;
			mainTimelineObject.transform.Rotate( vSpin );
		}
	}
	
	// visible interface
	// appears on screen in intro transition
	public void PulseMe()
	{
		Pulse();
	}	
	
	public void Appear()
	{
			
	}
	
	/// <summary>
	/// The mode changes to Idle before "pulse" is played, so "pulse" is the last range requested.
	/// </summary>
	public void Pulse()
	{
		logicController.SetLogicMode((int)fphState.Idle );
		
		if (mainTimelineController!=null)
		{
			mainTimelineController.PlayRange("pulse" );
		}
		disappearCounter = disappearDelay;
		
		// This random turn is applied once here; SpinReticule overwrites vSpin.z on the next
		// frame.
		vSpin.z = UnityEngine.Random.Range(pulseSpinMin, pulseSpinMax);

		
		if (mainTimelineObject)
		{
			mainTimelineObject.transform.Rotate( vSpin );
		}
		
		// update mouse target position
		if (updateMousePosOnPulseOnly)
		{
			updateMousePosThisFrame = true;
		}
	}
	
	// logic mode controller
	
	#region inactive
	private void Inactive_Start(int PrevMode)
	{
		if (mainTimelineController!=null)
		{
			mainTimelineController.PlayRange("Inactive" );
		}
	}
	
	private void Inactive_Update()
	{
	}
	
	private void Inactive_End(int NextMode)
	{
	}		
	#endregion

	#region appear
	private void Appear_Start(int PrevMode)
	{
		if (mainTimelineController!=null)
		{
			mainTimelineController.PlayRange("intro" );
		}
		disappearCounter = disappearDelay;		
	}
	
	private void Appear_Update()
	{		
		if (mainTimelineController!=null)
		{
			// Moves on to Idle once "intro" is no longer the active range.
			if (mainTimelineController.ActiveRange==null || mainTimelineController.ActiveRange.identifier != "intro")
			{
				// cant play anymore
				logicController.SetLogicMode((int)fphState.Idle );
			}
		}
	}
	
	private void Appear_End(int NextMode)
	{

	}		
	#endregion
	#region Idle
	
	private void Idle_Start(int PrevMode)
	{
		disappearCounter = disappearDelay;
		if (mainTimelineController!=null)
		{
			mainTimelineController.PlayRange("idle" );
		}
	}
	
	private void Idle_Update()
	{		
		// The countdown runs only while "pulse" is not playing and the button is released, and
		// "idle" is requested again on each such frame.
		if ((mainTimelineController==null || mainTimelineController.ActiveRange==null || mainTimelineController.ActiveRange.identifier != "pulse"))
		{
			if (! Input.GetMouseButton(0))
            {				
				disappearCounter -= Time.deltaTime;
				if (mainTimelineController!=null)
				{
					mainTimelineController.PlayRange("idle" );
				}
			}
		}
		
		// A time scale of zero also returns the reticle to Inactive.
		if (disappearCounter <= 0.0f || (0.0f == Time.timeScale))
		{
			logicController.SetLogicMode((int)fphState.Inactive );
		}
	}
	
	private void Idle_End(int NextMode)
	{
		
	}		
	#endregion

	#region disappear
	private  void Disappear_Start(int PrevMode)
	{
		if (mainTimelineController!=null)
		{
			mainTimelineController.PlayRange("outro" );
		}		
	}
	
	private void Disappear_Update()
	{
		if (mainTimelineController!=null)
		{
			// Returns to Inactive once "outro" is no longer the active range.
			if (mainTimelineController.ActiveRange==null || mainTimelineController.ActiveRange.identifier != "outro")
			{
				// cant play anymore
				logicController.SetLogicMode((int)fphState.Inactive );
			}
		}
	}
	
	private void Disappear_End(int NextMode)
	{

	}		
	#endregion

}
