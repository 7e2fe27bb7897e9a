/*
 * Shows the player's ammo count, ammo-type icon and a tinted, segmented ammo material on one HUD
 * widget. Callers push state in through SetAmmoValues, SetAmmoType and SetReloadSpedUp. Each
 * Update then recolours the segments, works out the low-ammo flag, rewrites the count text only
 * when it has changed, and swaps the icon when the ammo type differs from the last one applied.
 * Start builds the ammo-type-to-texture map and hooks a child press handler so that tapping the
 * widget asks the main player for a manual reload. The material gets the fraction of the clip left
 * whenever ammo values are set.
 */
using UnityEngine;
using System.Collections.Generic;
using ZALVATIA;
/// <summary>
/// This HUD element has custom functionality for reloading and updating ammo types
/// </summary>
public sealed class HUD_3DAmmoAndReload : HUD_3DTextBase
{
	/// <summary>
	/// The name of the material property that holds the number of rounds left in the clip.
	/// </summary>
	public string materialValuePropertyName = "_Health";		
		
   public int maximumMagazineCount = 50;
	
	private int  hintcommodityLvl = 1;
	/// <summary>
	/// Starts as a colour that usually differs from every state colour, so the first
	/// UpdateSegmentColors call writes the tint; if a state colour happens to equal it, that first
	/// write is skipped.
	/// </summary>
	private Color currentColor = Color.blue;
	public Color colorFastReload = Color.yellow;
	
	#region custom members
	private int		 currentAmmo;
	private int		 magazineCount;
	#endregion
	
	#region custom texture properties
	public Texture ammotex_Normal;	
	public Texture ammotex_DumDum;	
	public Texture ammotex_Armour;	
	public Texture ammotex_Incend;	
	public Texture ammotex_Tracer;	
	public Texture ammotex_Explosive;
	public Texture ammotex_GrenadeFrag;	
	public Texture ammotex_GrenadeLaunched;	
	public Texture ammotex_Mine;	
	public Texture ammotex_RPG;		
	public Texture ammotex_TNT;		
	public Texture ammotex_Pipebomb;		
	public Texture ammotex_Molotov;		
	public Texture ammotex_Cluster;		
	public Texture ammotex_Stun;		
	#endregion

	#region ammocount
	public UITextBlockCustom ammoCurrentText;
	public UITextBlockCustom ammoClipText;
	#endregion
	
	#region Icons
	private WeaponDatabase.AmmoType ammoType;
	private WeaponDatabase.AmmoType previousAmmoType;
	public GameObject		hudSpeechBubble;
	public Transform		ammoIconObj;
	/// <summary>
	/// Built once in Start from the texture fields as they are at that moment, so later changes to
	/// those fields are not picked up.
	/// </summary>
	private Dictionary<WeaponDatabase.AmmoType,Texture>	ammoIconTextures;
	#endregion
	
	private float previousNormalisedAmmo = -1.0f;
	private float previousMagCount = -1.0f;
	
	#region material management
	public Material			ammoMaterial;	
	#endregion
	

	
	#region reload  speed management
	/// <summary>
	/// Takes priority over the low-ammo colour in UpdateSegmentColors.
	/// </summary>
	private bool			inFastReload;
	#endregion
	
	#region external interface
	
	
	public void SetAmmoType( WeaponDatabase.AmmoType newAmmoType)
	{
		ammoType = newAmmoType;
	}
	
	#endregion
	// Use this for initialization
	protected override void  Start()
	{
		// The null check means a repeated Start keeps the existing map instead of rebuilding it.
		if (ammoIconTextures==null)
		{
			// init and populate texture dictionary with shortcuts to tetures
			ammoIconTextures = new Dictionary<WeaponDatabase.AmmoType,Texture>() 
				{ 
					{ WeaponDatabase.AmmoType.Normal , ammotex_Normal }, 
					{ WeaponDatabase.AmmoType.DumDum, ammotex_DumDum }, 
					{ WeaponDatabase.AmmoType.ArmourPiercing,ammotex_Armour }, 
					{ WeaponDatabase.AmmoType.Incendiary,ammotex_Incend }, 
					{ WeaponDatabase.AmmoType.Tracer,ammotex_Tracer }, 
					{ WeaponDatabase.AmmoType.Explosive,ammotex_Explosive }, 
					{ WeaponDatabase.AmmoType.GrenadeFrag,ammotex_GrenadeFrag }, 
					{ WeaponDatabase.AmmoType.GrenadeLaunched,ammotex_GrenadeLaunched }, 
					{ WeaponDatabase.AmmoType.Mine,ammotex_Mine }, 
					{ WeaponDatabase.AmmoType.RPG,ammotex_RPG }, 
					{ WeaponDatabase.AmmoType.Pipebomb,ammotex_Pipebomb }, 
					{ WeaponDatabase.AmmoType.TNT,ammotex_TNT }, 
					{ WeaponDatabase.AmmoType.Molotov,ammotex_Molotov }, 
					{ WeaponDatabase.AmmoType.ClusterGrenade,ammotex_Cluster }, 
					{ WeaponDatabase.AmmoType.StunGrenade,ammotex_Stun }, 
				};
		}
		
		// Writes the tint without updating currentColor, so the first UpdateSegmentColors may
		// write the same colour again.
		SetSegmentColor(colorNormal);
		
		if (hudSpeechBubble!=null)
		{
			hudSpeechBubble.SetActive(false);
		}
		
		InitPressHandling();
	}
	
	/// <summary>
	/// Uses the first HUD_PressHandlingSimple found on this object or its children. Its events are
	/// reset before HandleButtonMessage is added, and disableOnPause is turned off. With no handler
	/// found, the widget does not respond to presses.
	/// </summary>
	private void InitPressHandling()
	{
		HUD_PressHandlingSimple pressHandler = gameObject.GetComponentInChildren<HUD_PressHandlingSimple>();
		
		if (pressHandler!=null)
		{
			pressHandler.ResetAllEvents();
			pressHandler.onPressEvent += new System.Action<HUD_PressHandlingSimple>(HandleButtonMessage);
			pressHandler.disableOnPause = false;
		}
	}
	
	// Update is called once per frame
	public override void Update()
	{
		// Runs even while hidden and before lowValue is recomputed, so the segment colour reflects
		// the low flag from the previous frame.
		UpdateSegmentColors();
		
		if (IsShowing)
		{
			// set colour and changes
			if (magazineCount <= 1)
			{
				// not a real clip! dont flash/hide it
				lowValue = false;
			}
			else
			{
                // Uses integer division: a 30-round clip gives 30/5 = 6, so 5 or fewer rounds
                // counts as low; a 4-round clip gives 0, so it never counts as low.
                lowValue = (currentAmmo<(magazineCount/5));
			}
			
			string ammoCountString = string.Format("{0}", currentAmmo);
			
			// Clips at or above the infinite size show a single glyph instead of a number.
			if (magazineCount >= WeaponDatabase.INFINITE_AMMO_CLIP_SIZE) {
				ammoCountString = 'ª'.ToString();
			}
			
			// The text, textString and font colour change only when the count string differs from
			// what is shown. A change in low state alone does not recolour the text until the
			// count also changes.
			if ((ammoCurrentText!=null) && (ammoCountString.CompareTo(ammoCurrentText.Text) != 0) )
			{
              ammoCurrentText.Text = ammoCountString;
              textString = ammoCountString;
              if (lowValue)
              {
                 ammoCurrentText.FontColour = colorLow;   
              }
              else
              {
                 ammoCurrentText.FontColour = colorNormal;   
              }
				ammoCurrentText.Refresh();
			}
		}

		// Runs whether or not the widget is showing, so the icon stays current while hidden.
		if (ammoType != previousAmmoType)
		{
			ChangeHUDIcon();
		}
	}
	
    /// <summary>
    /// previousAmmoType is recorded only when a texture exists for the type. A type missing from
    /// the map is therefore retried every frame. Accessing Renderer.material gives this renderer
    /// its own material instance.
    /// </summary>
    private void ChangeHUDIcon()
    {
        if (ammoIconObj == null)
        {
            return;
        }

        if (ammoIconTextures.ContainsKey( ammoType) )
        {
            // change main icon
            ammoIconObj.GetComponent<Renderer>().material.mainTexture = ammoIconTextures[ammoType];
            
			previousAmmoType = ammoType;
		}
    }
	
	public override void StringChanged()
	{
		if (lowValue)
		{
		}
	}
	
	#region custom implementations
    /// <summary>
    /// The material updates immediately; the count text follows on the next Update while the widget
    /// is showing.
    /// </summary>
    public void SetAmmoValues( int CurrentAmmo, int MagazineCount )
    {
        currentAmmo = CurrentAmmo;
        magazineCount = MagazineCount;

        UpdateAmmoCountMaterial();
	}
	#endregion

	/// <summary>
	/// Any press on the widget requests a manual reload from the static main player.
	/// </summary>
	private void HandleButtonMessage( HUD_PressHandlingSimple hudPress )
	{
		Player.mainPlayerStatic.HandleManualReloadRequest();
	}

	private void HandleButtonMessageRight( HUD_PressHandlingSimple hudPress )
	{
		Player.mainPlayerStatic.HandleManualReloadRequest();

		GameObject enemyPart = SceneManager.GetPartition( PartitionID.Enemy );
		if (enemyPart)
		{
			// loop through enemy partitions, killing everything you find
			foreach( Transform obj in enemyPart.transform )
			{
				EnemyBaseController enemy = obj.GetComponent<EnemyBaseController>();
				if (enemy && enemy.IsActive() && !enemy.IsDead())
				{
					HitInfo hit = new HitInfo();
					hit.SetDamage(99999.0f);
					hit.damageType = HitInfo.DamageType.Explosion;
					enemy.Hit( hit );
					
					if (hit.hitKill)
					{
					}
				}
			}
		}
	}
	
	#region material management
	/// <summary>
	/// For example, 12 rounds in a 30-round clip writes 12/30 = 0.4 to the "_Health" property.
	/// </summary>
	private void UpdateAmmoCountMaterial()
	{
		if (ammoMaterial == null)
		{
			return;	
		}
		
		float ammoAsFloat = currentAmmo;
		float magCountAsFloat = magazineCount;
		float normalisedMagAmmo = ammoAsFloat/magCountAsFloat;
				
		previousNormalisedAmmo = normalisedMagAmmo;
		ammoMaterial.SetFloat("_Health", normalisedMagAmmo );
	}
	
	/// <summary>
	/// Does nothing when no material is assigned. An external call is not reverted by
	/// UpdateSegmentColors until the state colour next changes, because currentColor is left as it
	/// was.
	/// </summary>
	public void SetSegmentColor(Color col)
	{
		if (ammoMaterial)
		{
			ammoMaterial.SetColor("_TintColor", col);
		}
	}
	
	/// <summary>
	/// Priority is fast reload, then low ammo, then normal. The material is only touched when the
	/// chosen colour differs from the last one applied.
	/// </summary>
	private void UpdateSegmentColors()
	{
		// determine color from state
		Color oCol = (inFastReload) ? (colorFastReload) :
					 (lowValue) ? (colorLow) :
					 (colorNormal);
		
		// just change the colors. no fading for the tests.
		if ( oCol != currentColor )
		{ 
			SetSegmentColor(oCol);
			currentColor = oCol;
		}
	}
	#endregion
	

    #region reload
    public void SetReloadSpedUp(bool bSpeedUp)
    {
		inFastReload = bSpeedUp;
    }
    #endregion
}
