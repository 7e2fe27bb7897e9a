/*
 * Acts as the level-wide registry for AI characters. It holds the set of live AIBrain objects and
 * three lookup tables: action names to action types, preset names to behaviour strings, and
 * upper-cased controller names to animator controllers. Each frame it copies the main player's
 * positions into static fields. The tables are filled in Start, so lookups made before Start find
 * nothing. In an ordinary behaviour string, entries are separated by spaces, and the word before
 * the first colon of each entry is a key of actionDictionary. The colon-separated name=value pairs
 * after it set options on that action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class AIBrainManager : MonoBehaviour
{
#pragma warning disable 0649
    [Serializable]
    public enum ActionModes
    {
        None,
        Inactive,
        Intro,
        MoveTo,
        Fire,
        Grenade,
        RunAndGun,
        Patrol,
        Death,
        Final
    }

    /// <summary>Animation event IDs that actions handle in OnAnimEvent_AIBrainHandler. The number of
    /// THROW_OBJECT is not known from the code (other actions test 1002, 1004 and 1005).</summary>
    public enum AnimEvent
    {
        THROW_OBJECT,
    }

    /// <summary>
    /// Cached by the Instance getter. Unity's overloaded null test treats a destroyed manager as
    /// null, so the getter searches again after the cached one is destroyed.
    /// </summary>
    private static AIBrainManager instance;

    public CharacterColliderSetup ccsFallback;

    /// <summary>
    /// Registry of live brains. Because it is a HashSet, each brain is held at most once and
    /// membership tests do not depend on the number of brains.
    /// </summary>
    public HashSet<AIBrain> brainList = new HashSet<AIBrain>();

    /**
	 * Maps the action names used in behaviour strings to the action types that get instantiated and configured later.
	 * 
	 * E.g. "moveto:turnRate=0.5" uses the "moveto" action with a turn rate of 0.5; any values left out keep their defaults.
	 */
    [NonSerialized]
    public Dictionary<string, Type> actionDictionary = new Dictionary<string, Type>();

    /// <summary>
    /// Inspector-filled source list. At Start it is copied into aiAnimControllers, because Unity
    /// does not serialize Dictionary fields and that table starts empty on every run.
    /// </summary>
    public List<RuntimeAnimatorController> aiAnimControllersList = new List<RuntimeAnimatorController>();
    /// <summary>
    /// Keyed by the controller's name converted with ToUpper, so lookups must use the upper-case
    /// form.
    /// </summary>
    public Dictionary<string, RuntimeAnimatorController> aiAnimControllers = new Dictionary<string, RuntimeAnimatorController>();
    /// <summary>
    /// Keyed by lower-case preset names. GetBehaviourPreset lower-cases its argument to match them.
    /// </summary>
    Dictionary<string, string> behaviourPresetsDictionary = new Dictionary<string, string>();
#pragma warning restore 0649

    /// <summary>
    /// Animator parameter hashes are computed once when the class loads, so callers can set
    /// parameters by int instead of hashing the string on every call.
    /// </summary>
    public static int animID_Hit = Animator.StringToHash("Hit");
    public static int animID_HitTrigger = Animator.StringToHash("HitTrigger");
    public static int animID_IsAlert = Animator.StringToHash("IsAlert");
    public static int animID_RandomAnim = Animator.StringToHash("RandomAnim");

    /// <summary>
    /// Player snapshot written by UpdatePlayerPositions each frame. These fields stay at zero and
    /// false until a main player is first found, and they keep their last values on frames with no
    /// player.
    /// </summary>
    public static Vector3 vPlayerPos_Target = Vector3.zero;
    public static Vector3 vPlayerPos_Base = Vector3.zero;
    public static bool bPlayerTargetFirstPerson = false;

    public static AIBrainManager Instance
    {
        get
        {
            //Lets make sure we only find the instance in the game objects in the level... (if we just use resources.findobject type stuff, references to the other scene will mess up)
            if (instance == null)
            {
                // FindObjectsOfTypeAll also returns inactive objects and asset instances. The
                // parent test skips every manager at the root of a hierarchy. When several
                // managers qualify, the last one in the array wins; when none does, the getter
                // returns null.
                AIBrainManager[] instanceList = Resources.FindObjectsOfTypeAll(typeof(AIBrainManager)) as AIBrainManager[];
                foreach (AIBrainManager tempInstance in instanceList)
                {
                    if (tempInstance.transform.parent != null)
                    {
                        instance = tempInstance;
                    }
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// A brain that is already registered is left as it is, so calling this twice for the same
    /// brain registers it once.
    /// </summary>
    public void AddBrain(AIBrain brain)
    {
        if (brainList.Contains(brain) == false)
        {
            brainList.Add(brain);
        }
    }

    /// <summary>
    /// Removing a brain that was never added, or was already removed, does nothing.
    /// </summary>
    public void RemoveBrain(AIBrain brain)
    {
        brainList.Remove(brain);
    }

    /// <summary>
    /// Only empties the registry. The brains themselves are not told that they were removed.
    /// </summary>
    void OnLevelExit()
    {
        brainList.Clear();
    }

    /// <summary>
    /// Builds the three lookup tables. Each builder checks whether its table is already filled and
    /// skips the work if so, so running Start again does not try to add keys twice.
    /// </summary>
    void Start()
    {
        //Create Action Dictionary
        InitialiseActionDictionary();
        IntialisePresetBehaviourDictionary();
        InitialiseAnimControllerDictionary();
    }

    /// <summary>
    /// The Count check matters because Dictionary.Add throws on a key that is already present. The
    /// table is therefore filled once per component.
    /// </summary>
    void IntialisePresetBehaviourDictionary()
    {
        if (behaviourPresetsDictionary.Count == 0)
        {
            // For example, the first entry below gives brain an animSet of Enemy_Patrol, and
            // moveto a turnRate of 0.5. It gives patrol a pointCount of 1 and a setStartPos of
            // false, and ikhands a useAnimCurve of true. hit and death carry no pairs, so they
            // keep their defaults.
            behaviourPresetsDictionary.Add("patrolentertopoint", "brain:animSet=Enemy_Patrol hit death moveto:turnRate=0.5 patrol:pointCount=1:setStartPos=false ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("civiliancower", "brain:animSet=Civilian_Patrol cower hit death moveto:turnRate=0.25 patrol:idleMin=10.0:idleRange=3.0");
            behaviourPresetsDictionary.Add("civilianflee", "brain:animSet=Civilian_Patrol hit death moveto:turnRate=0.25 patrol flee");

            behaviourPresetsDictionary.Add("rooftopguard", "brain:animSet=Enemy_Patrol alert hit death moveto:turnRate=0.5 patrol:deleteAtEnd=false:setStartPos=false fire:clipsToFire=-1");
            behaviourPresetsDictionary.Add("civilianfleestraight", "brain:animSet=Civilian_Patrol alert hit death moveto:turnRate=0.5 patrol:pointCount=1 flee:fleeStraight=true runduckstagger");
            behaviourPresetsDictionary.Add("drivebypatroller", "brain:animSet=Enemy_Patrol alert hit death moveto:turnRate=0.5 fire:globalAlert=true:forwardOffset=6.0 patrol:pointCount=1 rungun:forwardOffset=6.0");
            behaviourPresetsDictionary.Add("drivebyidle", "brain:animSet=Enemy_Patrol hit death patrol fire:alertResponse=5");

            //Pop up enemy
            behaviourPresetsDictionary.Add("popup", "brain:animSet=Enemy_PopUp fire:forceFace=true:offscreenForceAim=true death hit intro ikhands:useAnimCurve=true");

            //Copter Exit
            behaviourPresetsDictionary.Add("copterexit", "brain:animSet=Enemy_PopUp fire:forceFace=true death hit intro ikhands:useAnimCurve=true");

            //Sprints
            behaviourPresetsDictionary.Add("sprint", "brain:animSet=Enemy_Sprint death hit fire:crouchFire=0.0 moveto:turnRate=0.5 patrol:setStartPos=false ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("sprintcrouch", "brain:animSet=Enemy_Sprint death hit fire:crouchFire=0.0 moveto:turnRate=0.5 patrol:setStartPos=false ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("sprintcrouchstand", "brain:animSet=Enemy_Sprint death hit fire:crouchFire=0.0 moveto:turnRate=0.5 patrol:setStartPos=false ikhands:useAnimCurve=true");

            //Run and gunner
            behaviourPresetsDictionary.Add("civilian", "brain:animSet=Civilian_Patrol moveto:turnRate=0.5 flee:alwaysFlee=true patrol:setStartPos=false hit death deleteoffscreen runduckstagger");
            // A single value can hold two comma-separated numbers, as in runMult=0.9,1.0 here,
            // idle=1.0,0.0 below and spawnAnims=0,1 in bossbarrel.
            behaviourPresetsDictionary.Add("runandgun", "brain:animSet=Enemy_Patrol_RunAndGun fire moveto:turnRate=0.5 rungun:runMult=0.9,1.0 patrol:setStartPos=false hit death deleteoffscreen");
            //Heavy
            behaviourPresetsDictionary.Add("heavystrafegun", "brain:animSet=Enemy_HeavyWeaponStrafe fire:alwaysAim=true:resetShotsOnExit=true:aimAdjust=true moveto:turnRate=0.15 strafe:trackTarget=true patrol:setStartPos=false:idle=0.0,0.0 hit death deleteoffscreen rungun ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("heavystrafegunandstop", "brain:animSet=Enemy_HeavyWeaponStrafe fire:alwaysAim=true:resetShotsOnExit=true:aimAdjust=true moveto:turnRate=0.15 strafe:trackTarget=true patrol:setStartPos=false hit death deleteoffscreen ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("heavystrafe", "brain:animSet=Enemy_HeavyWeaponStrafe fire:alwaysAim=true:resetShotsOnExit=true:aimAdjust=true moveto:turnRate=0.15 strafe:trackTarget=true patrol:setStartPos=false:idle=1.0,0.0 hit death deleteoffscreen ikhands:useAnimCurve=true");
            //Shields
            behaviourPresetsDictionary.Add("shield", "brain:animSet=Enemy_Shield death hit patrol:setStartPos=false strafe shield fire:aimAdjust=true:forceFace=true:offscreenForceAim=false deleteoffscreen");
            behaviourPresetsDictionary.Add("shieldstopfire", "brain:animSet=Enemy_Shield death hit patrol:setStartPos=false:deleteAtEnd=false strafe shield fire:aimAdjust=true:forceFace=true:offscreenForceAim=false:clipsToFire=-1 deleteoffscreen");
            //Grenadier
            behaviourPresetsDictionary.Add("grenadier", "brain:animSet=Enemy_Grenade:threat=5.0 death hit patrol:setStartPos=false moveto grenade:aimAdjust=true:forceFace=true deleteoffscreen");
            behaviourPresetsDictionary.Add("grenadierpopup", "brain:animSet=Enemy_Grenade:threat=5.0 intro grenade:aimAdjust=false:forceFace=false death hit moveto:initFacing=false patrol:setStartPos=false:forceFacing=false");
            //Melee
            behaviourPresetsDictionary.Add("melee", "brain:animSet=Enemy_Melee:threat=10.0 hit death melee ikhands:useAnimCurve=true");
            //Tank
            behaviourPresetsDictionary.Add("tank", "brain:animSet=Enemy_TankStrafe fire:alwaysAim=true moveto:turnRate=0.5 strafe patrol:setStartPos=false:idle=1.0,0.0 hit death deleteoffscreen ikhands:useAnimCurve=true");

            // Civilian Pop Up
            behaviourPresetsDictionary.Add("civpopup", "brain:animSet=Civilian_PopUp hit death civpopup");

            //Dynamic combination behaviours
            behaviourPresetsDictionary.Add("heavyorshield", "PRESET:HeavyStrafe|TYPE:Shield PRESET:Shield");
            // This entry, heavyorshield, civilianorpopup and pvpstrafeorshield are not action
            // lists. They hold PRESET and TYPE tokens joined by a bar, and those words are not
            // keys of actionDictionary.
            behaviourPresetsDictionary.Add("civilianorrungun", "PRESET:runandgun|TYPE:CIV PRESET:civilian");
            behaviourPresetsDictionary.Add("civilianorpopup", "PRESET:popup|TYPE:CIV PRESET:civpopup");

            //Boss AI
            behaviourPresetsDictionary.Add("bossstrafe", "brain:animSet=Enemy_BossStrafe fire:alwaysAim=true:burstAggression=1.0:tauntReload=0.5:clipsToFire=99999 moveto:turnRate=0.15 strafe patrol:setStartPos=false hit death:deathTime=5.0:rotateToTrigger=true deleteoffscreen rungun");
            behaviourPresetsDictionary.Add("bossbarrel", "brain:animSet=Enemy_BossBarrelAttack intro:spawnAnims=0,1:triggerAnim=false grenade:aimAdjust=false:forceFace=false death:deathTime=5.0 hit deleteoffscreen");
            behaviourPresetsDictionary.Add("bossstrafemg", "brain:animSet=Enemy_BossStrafe_MachineGun fire:alwaysAim=true:burstAggression=1.0:tauntReload=0.5:clipsToFire=99999 moveto:turnRate=0.15 strafe patrol:setStartPos=false hit death:deathTime=5.0:rotateToTrigger=true deleteoffscreen rungun");
			
			//PVP Only behaviours
			behaviourPresetsDictionary.Add("pvppopup", "brain:animSet=Enemy_PopUp fire:forceFace=true:offscreenForceAim=true alert death hit intropvp:instantOffscreen=false ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("pvppopupranged", "brain:animSet=Enemy_PopUp fire:forceFace=true:offscreenForceAim=true alert death hit intropvp:instantOffscreen=false:pvpPos=ranged ikhands:useAnimCurve=true");
			
			behaviourPresetsDictionary.Add("pvpmelee", "brain:animSet=Enemy_Melee hit death meleepvp:delayMin=1.5:delayMax=3.5:delayRandom=0.5 ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("pvpstrafegunner", "brain:animSet=Enemy_HeavyWeaponStrafe fire:alwaysAim=true:resetShotsOnExit=true:aimAdjust=true:clipsToFire=-1 moveto:turnRate=0.15 strafe:trackTarget=true patrol:setStartPos=false:isPVP=true hit death ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("pvpshield", "brain:animSet=Enemy_Shield death hit patrol:setStartPos=false:isPVP=true strafe shield fire:aimAdjust=true:forceFace=true:offscreenForceAim=false:clipsToFire=-1 ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("pvpsprintranged", "brain:animSet=Enemy_Sprint death hit fire:crouchFire=0.0:clipsToFire=-1 moveto:turnRate=0.5 patrol:setStartPos=false:isPVP=true::pvpPos=ranged alert ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("pvpsprint", "brain:animSet=Enemy_Sprint death hit fire:crouchFire=0.0:clipsToFire=-1 moveto:turnRate=0.5 patrol:setStartPos=false:isPVP=true alert ikhands:useAnimCurve=true");
            behaviourPresetsDictionary.Add("pvpstrafeorshield", "PRESET:pvpstrafegunner|TYPE:Shield PRESET:pvpshield");
            behaviourPresetsDictionary.Add("pvpgrenadier", "brain:animSet=Enemy_Grenade death hit patrol:setStartPos=false:isPVP=true:pvpPos=midranged moveto grenade:aimAdjust=true:forceFace=true:isPVP=true");

			behaviourPresetsDictionary.Add("pvpapcdecamp", "brain:animSet=Enemy_BossAPC vehicle:reparentMyWeapons=true vehicledecamp");
            // vehicleturret and vehicleturret2 are separate dictionary keys with separate action
            // types. This lets one string configure two turrets, one with assignWeaponIndex 0 and
            // one with 1.
            behaviourPresetsDictionary.Add("pvpapcassault", "brain:animSet=Enemy_BossAPC vehicle vehicleturret:assignWeaponIndex=0:camTrack=false:headShot=true vehicleturret2:assignWeaponIndex=1:camTrack=false:headShot=false:sweepMin=0.25:sweepMax=1.0 hit bosshealthbar");
            behaviourPresetsDictionary.Add("pvpapcassaultturreta", "brain:animSet=Enemy_BossAPC vehicle vehicleturret:assignWeaponIndex=0:camTrack=false:headShot=true hit bosshealthbar");
            behaviourPresetsDictionary.Add("pvpapcassaultturretb", "brain:animSet=Enemy_BossAPC vehicle vehicleturret2:assignWeaponIndex=1:camTrack=false:headShot=false:sweepMin=0.25:sweepMax=1.0 hit bosshealthbar");
			
			behaviourPresetsDictionary.Add("pvpheliassault", "brain:animSet=Enemy_BossHeli_Assault heliassaultattack:gunRotRate=360.0 heliassaultmove:springConstant=0.00040:springInertia=0.99:idleMin=0.5:idleMax=0.5:tiltConstant=0.00275:tiltInertia=0.99:bankMax=-50.0:playerTrackWeight=0.75 hit bosshealthbar vehicle");

            // A single entry can carry many pairs, as brain and fire do here. ikhands and strafe
            // appear without pairs and keep all their defaults.
            behaviourPresetsDictionary.Add("pvpfinalboss","brain:animSet=Enemy_Boss_PVP:multipartGlow=true:useBossGlowColors=true intro:useFaceToTarget=false fire:alwaysAim=true:burstAggression=1.0:tauntReload=0.5:clipsToFire=2:resetShotsOnNextPath=true:aimRPGHeightOffset=1.25:ignoreDistOnInnaccuracy=true patrol:deleteAtEnd=false:setStartPos=false:randomPath=true:loop=true:startSpawnPoint=true hit death:deathTime=5.0:rotateToTrigger=true:forceBossDeath=true weaponswitchonreload bosshealthbar ikhands strafe");
        }
    }

    /// <summary>
    /// Matches case-insensitively by lower-casing the argument, so "PopUp" finds "popup". An
    /// unknown name yields string.Empty rather than null, and so does any name before Start has
    /// run. A null argument throws at ToLower.
    /// </summary>
    public string GetBehaviourPreset(string presetName)
    {
        presetName = presetName.ToLower();
        string rvVal = string.Empty;
        if (behaviourPresetsDictionary.ContainsKey(presetName))
        {
            rvVal = behaviourPresetsDictionary[presetName];
        }

        return rvVal;
    }

    /// <summary>
    /// Only records which type each name stands for. No action objects are created here.
    /// </summary>
    void InitialiseActionDictionary()
    {
        //This checks there is only one instance of each action...
        if (actionDictionary.Count == 0)
        {
            //Add all of the actions available to this manager, this will let it instantiate and configure them later
            actionDictionary.Add("alert", typeof(AIAction_Alert));
            // The default string comparer is case-sensitive, so a name in a behaviour string
            // matches one of these keys only when spelled in the same lower case.
            actionDictionary.Add("death", typeof(AIAction_Death));
            actionDictionary.Add("hit", typeof(AIAction_Hit));
            actionDictionary.Add("moveto", typeof(AIAction_MoveTo));
            actionDictionary.Add("strafe", typeof(AIAction_Strafe));
            actionDictionary.Add("fire", typeof(AIAction_Fire));
            actionDictionary.Add("grenade", typeof(AIAction_Grenade));
            actionDictionary.Add("rungun", typeof(AIAction_RunAndGun));
            actionDictionary.Add("patrol", typeof(AIAction_Patrol));
            // The key a behaviour string uses can differ from the type name: "intro" creates
            // AIAction_IntroNew, and "runduckstagger" below creates AIAction_SprintDuckStagger.
            actionDictionary.Add("intro", typeof(AIAction_IntroNew));

            //more CB type ones
            actionDictionary.Add("flee", typeof(AIAction_Flee));
            actionDictionary.Add("cower", typeof(AIAction_Cower));
            actionDictionary.Add("runduckstagger", typeof(AIAction_SprintDuckStagger));

            //General Settings Config Ones
            actionDictionary.Add("brain", typeof(AIAction_SetBrainProperties));
            actionDictionary.Add("deleteoffscreen", typeof(AIAction_DeleteOffscreen));
            actionDictionary.Add("shield", typeof(AIAction_Shield));

            //Melee
            actionDictionary.Add("melee", typeof(AIAction_Melee));

            //Pop Up civilian trickery
            actionDictionary.Add("civpopup", typeof(AIAction_CivilianPopUp));

            //Summon brain (for summoner boss)
            actionDictionary.Add("summon", typeof(AIAction_Summon));

            //Smash Window
            actionDictionary.Add("smashwindow", typeof(AIAction_WindowSmash));

            //PVP Only
            actionDictionary.Add("intropvp", typeof(AIAction_IntroPVP));
            actionDictionary.Add("meleepvp", typeof(AIAction_MeleePVP));

            actionDictionary.Add("weaponswitchonreload", typeof(AIAction_WeaponSwitchOnReload));

            //New Boss Heli Actions
            actionDictionary.Add("heliassaultmove", typeof(AIAction_HeliAssaultMove));
            actionDictionary.Add("heliassaultattack", typeof(AIAction_HeliAssaultAttack));

            actionDictionary.Add("vehicle", typeof(AIAction_Vehicle));
            actionDictionary.Add("vehicledecamp", typeof(AIAction_VehicleDecamp));
            actionDictionary.Add("vehicleturret", typeof(AIAction_VehicleTurret));
            actionDictionary.Add("vehicleturret2", typeof(AIAction_VehicleTurret2));

            actionDictionary.Add("bosshealthbar", typeof(AIAction_BossHealthBar));

            //IK Hands
            actionDictionary.Add("ikhands", typeof(AIAction_IKHands));
        }
    }

    /// <summary>
    /// Null list entries are skipped. When two controllers share a name after upper-casing, the
    /// first one in the list is kept and the later one is ignored.
    /// </summary>
    private void InitialiseAnimControllerDictionary()
    {
        if (aiAnimControllers != null)
        {
            foreach (RuntimeAnimatorController ctrl in aiAnimControllersList)
            {
                if (ctrl != null)
                {
                    if (aiAnimControllers.ContainsKey(ctrl.name.ToUpper()) == false)
                    {
                        aiAnimControllers.Add(ctrl.name.ToUpper(), ctrl);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The name is not case-converted here, so it must already be upper case. For example, a
    /// controller named Enemy_Patrol is stored as ENEMY_PATROL, and asking for Enemy_Patrol returns
    /// null. A null name makes ContainsKey throw.
    /// </summary>
    public RuntimeAnimatorController GetAnimController(string animControllerName)
    {
        if (aiAnimControllers.ContainsKey(animControllerName))
        {
            return aiAnimControllers[animControllerName];
        }

        return null;
    }

    private void Update()
    {
        UpdatePlayerPositions();
    }

    private void UpdatePlayerPositions()
    {
        // Runs every frame, so readers of the static player fields see at most one frame of lag.
        Player p = EnemyManager.GetMainPlayer();

        // With no main player, the assignments are skipped and the statics keep the values from
        // the last frame that had one.
        if (p != null)
        {
            // Two separate positions are kept: the player's target point from GetTargetPos and its
            // transform position as the base.
            vPlayerPos_Target = p.GetTargetPos();
            vPlayerPos_Base = p.transform.position;
            bPlayerTargetFirstPerson = p.view1stPersonCover;
        }
    }
}
