/*
 * Moves an assault helicopter between its spawn node's position points and leans it into the
 * motion. One damped spring carries the body toward the current point, and a second spring trails
 * a point 3 units below the body. That point's lag is turned into bank and pitch on top of a
 * LookAt toward the fire position. Movement happens only in the animator's Idle state; in other
 * states the springs are re-anchored to the current position so nothing jumps when Idle resumes. A
 * hit after death triggers the Exit animation, during which the tilt fades, the camera blends onto
 * the heli and the enemy is removed at 90% of the clip.
 */
using UnityEngine;
using System;

public class MovementSpring
{
    public Vector3 vTargetPosition = Vector3.zero;
    private Vector3 vPosition = Vector3.zero;
    private Vector3 vVelocity = Vector3.zero; 

    public float springConstant = 0.75f;
    public float springInertia = 0.9f;

    public MovementSpring(float _springC, float _springI)
    {
        springConstant = _springC;
        springInertia = _springI;
    }

    /// <summary>
    /// Each call adds (target − position) × springConstant to the velocity, damps it by
    /// springInertia, then moves the position by it. The step is per call, not scaled by time. For
    /// example, from 0 toward 10 with 0.002 and 0.975, the first call gives velocity 0.0195 and
    /// position 0.0195.
    /// </summary>
    public Vector3 UpdateSpring( Vector3 vNewPos)
    {
        vTargetPosition = vNewPos;

        Vector3 vPos = vPosition;

        // accelerate towards the target position
        Vector3 springAcc = vTargetPosition - vPosition;
        vVelocity += springAcc * springConstant;
        vVelocity = vVelocity * springInertia;

        // over time position should be somewhere near vTargetPosition
        vPos = vPos + vVelocity;
        vPosition = vPos;

        return vPosition;
    }

    public void SetSpringProperties( float springC, float springI)
    {
        springConstant = springC;
        springInertia = springI;

    }
    public void InitialiseSpringPosition( Vector3 vTargetPos)
    {
        // Snaps both position and target and zeroes velocity, so the next update starts at rest.
        vTargetPosition = vPosition = vTargetPos;
        vVelocity = Vector3.zero;

    }

}

// For the AI
public class AIAction_HeliAssaultMove : AIAction
{

    // targeting points
    int targetPositionIndex = 0;

    public float exitDir;
    // animation
    public static int animID_ExitTrigger = Animator.StringToHash("ExitTrigger");
    public static int animID_ExitDir = Animator.StringToHash("ExitDir");
    public static int animState_Intro = Animator.StringToHash("Base Layer.Intro");
    public static int animState_Idle = Animator.StringToHash("Base Layer.Idle");
    public static int animState_Exit = Animator.StringToHash("Base Layer.Exit");

    float idleCount = 0f;

    public float speed = 2;

    public float springConstant = 0.75f;
    public float springInertia = 0.9f;

    public float tiltConstant = 0.001f;
    public float tiltInertia = 0.978f;

    public float bankMax = 30;
    public float pitchMax = 10;

    public float idleMin = 2f;
    public float idleMax = 5f;

    float tiltScale = 1f;

    Quaternion qBank, qPitch;

    Vector3 vTargetPosition = Vector3.zero;
    Vector3 vVelocity = Vector3.zero;
    /// <summary>
    /// These constructor constants are replaced in InitialiseAction by the public spring and tilt
    /// fields.
    /// </summary>
    MovementSpring moveSpring = new MovementSpring(0.002f, 0.975f);

    MovementSpring tiltSpring = new MovementSpring(0.002f, 0.975f);
    Vector3 vTiltPosition = Vector3.zero;
    Vector3 vTiltNormalised = Vector3.zero;


    /// <summary>
    /// Camera track blend: 1 is fully the player, and 0 is fully this enemy.
    /// </summary>
    public float playerTrackWeight = 0.75f; // zero is enemy

    public override void InitialiseAction()
    {
        base.InitialiseAction();

        GetNewRandomPoint();

        Vector3 startPosition = ownerBrain.transform.position + Vector3.up * 18;

        moveSpring.SetSpringProperties( springConstant, springInertia);

        // Anchors the springs at the current transform so the first update does not pull the heli
        // from the origin.
        moveSpring.InitialiseSpringPosition(ownerBrain.transform.position);

        tiltSpring.SetSpringProperties(tiltConstant, tiltInertia);
        vTiltPosition = ownerBrain.transform.position - Vector3.up * 3;
        tiltSpring.InitialiseSpringPosition(vTiltPosition);

        ownerBrain.ownerAnim.SetFloat(animID_ExitDir, exitDir);
    }


    public override void LateInit()
    {
        ownerBrain.vFireAtPos = AIBrainManager.vPlayerPos_Base;
    }

    protected override int EvaluateWeight()
    {
        ownerBrain.SetRender(true, true);
        if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Exit)
        {
            // Each evaluation during Exit moves tiltScale 5% closer to 0, fading both the look-at
            // and the lean; once it is below 0.05 the lean is no longer updated.
            tiltScale = Mathf.Lerp(tiltScale, 0, 0.05f);
            if (tiltScale > 0.05f)
                UpdatePitchAndBanking();
            float normT = ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime;
            // remove once the exit animation is nearly done
            if (normT > 0.9f)
            {
                ActionElement.OnElementComplete(ownerBrain.spawnNode.gameObject);

                ownerBrain.HandleRemoval(false);
            }

            float blendInTime = 0.5f;
            // The camera weight rises from playerTrackWeight to 1 over the first half of the exit.
            // For example, normT 0.25 gives blendinT 0.5 and a weight of 0.75 + 0.25 × 0.5 =
            // 0.875.
            float blendinT = Mathf.Clamp(normT / blendInTime, 0, 1f);

            if ( blendinT < 0.99f)
                ownerBrain.TrackMe( playerTrackWeight + (1f -playerTrackWeight)*blendinT, -Vector3.up * 2, 0.2f);


            return (int)ActionWeights.FORCE_ACTIVE;
        }

        // track heli
        if (EnemyManager.GetMainPlayerHealth() > 0)
        {
            ownerBrain.TrackMe( playerTrackWeight, -Vector3.up * 2, 1f);
            CameraManager.ZoomTrackPointSetHoldTime(1f);
        }
        else
        {
            CameraManager.ZoomTrackPointSetHoldTime(.10f);
        }

        // no position update when not possible for the move
        if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash != animState_Idle)
        {
            // Outside Idle the springs are reset to the current pose so that movement starting
            // from Idle continues smoothly from wherever the animation left the heli.
            moveSpring.InitialiseSpringPosition(ownerBrain.transform.position);
            vTiltPosition = ownerBrain.transform.position - Vector3.up * 3;
            tiltSpring.InitialiseSpringPosition(vTiltPosition);
            UpdatePitchAndBanking();
            return 0;
        }


        return 999;
    }

    public override string ActionName()
    {
        return "AIAction_HeliAssaultMove";
    }

    public override string ActionTokenName()
    {
        return "HeliAssaultMove";
    }

    public override string ActionStatus()
    {
        return base.ActionStatus();
    }

    public override void BrainAwakeUpdate()
    {
        ownerBrain.SetRender(true, false);


        if (ownerBrain.ownerAnim.GetCurrentAnimatorStateInfo(0).nameHash == animState_Idle )
        {
            MoveTowardsTarget();
            UpdatePitchAndBanking();
        }
    }

    private void GetNewRandomPoint()
    {
        // we're going to interleve the points to and from, otherwise we might choose a point and then go back the way we came.. this isn't important for the ai 
        // but it will look interesting as the player is already well introduced to the mechanic, so looking more varied is best
        targetPositionIndex += UnityEngine.Random.Range(1, ownerBrain.spawnNode.positionPoints.Count - 1);
        targetPositionIndex = targetPositionIndex % ownerBrain.spawnNode.positionPoints.Count;

        vTargetPosition = ownerBrain.spawnNode.positionPoints[targetPositionIndex].position;

        idleCount = UnityEngine.Random.Range(idleMin, idleMax);

    }

    private void MoveTowardsTarget()
    {

        // use spring movements instead of a lerp
        Vector3 targetPos = moveSpring.UpdateSpring(vTargetPosition);
        ownerBrain.transform.position = targetPos;


        // use spring instead of lerp for the tilt position
        Vector3 tiltAnchor = ownerBrain.transform.position - Vector3.up * 3;
        vTiltPosition = tiltSpring.UpdateSpring(tiltAnchor);
        // The tilt spring lags behind the anchor under the body, so this offset grows with
        // acceleration and drives the lean.
        vTiltNormalised = vTiltPosition - tiltAnchor;


        Debug.DrawLine(ownerBrain.transform.position, tiltAnchor, Color.cyan);
        Debug.DrawLine(ownerBrain.transform.position, vTiltPosition, Color.magenta);


        idleCount -= Time.deltaTime;
        if (idleCount < 0)
        {
            GetNewRandomPoint();
        }
    }

    private void UpdatePitchAndBanking( bool LookTowardsTarget = true)
    {
        if( LookTowardsTarget)
        {
            // The look point blends by tiltScale between a flat point 1000 units ahead and 2 units
            // above the fire position; at tiltScale 1 the heli faces its target.
            Vector3 toTarget = ownerBrain.vFireAtPos + Vector3.up * 2;
            Vector3 toFwd = ownerBrain.transform.forward * 1000;
            toFwd.y = 0;
            toFwd = toFwd + ownerBrain.transform.position;

            toTarget = Vector3.Lerp(toFwd, toTarget, tiltScale);
            ownerBrain.transform.LookAt(toTarget);
        }

        // banking
        float bankRange = 2;
        // The world-space x lag is clamped to ±2 and normalised to ±1, so a lag of 1 gives a 15°
        // target roll at the default bankMax of 30; each call eases 10% toward it.
        vTiltNormalised.x = Mathf.Clamp(vTiltNormalised.x, -bankRange, bankRange) / bankRange;
        Quaternion targetBank = Quaternion.Euler(0, 0, vTiltNormalised.x * bankMax);
        qBank = Quaternion.Slerp(qBank, targetBank, 0.1f);
        // pitch - more severe
        float pitchRange = 1;
        // The y lag is clamped to only ±1 before scaling by pitchMax, so pitch saturates at half
        // the lag that banking needs.
        vTiltNormalised.y = Mathf.Clamp(vTiltNormalised.y, -pitchRange, pitchRange) / pitchRange;
        Quaternion targetPitch = Quaternion.Euler(vTiltNormalised.y * pitchMax, 0, 0);
        qPitch = Quaternion.Slerp(qPitch, targetPitch, 0.1f);

        Quaternion qLast = ownerBrain.transform.rotation;
        // The lean is applied on top of the rotation that LookAt set just before, so it does not
        // build up from frame to frame.
        ownerBrain.transform.rotation = qLast * qBank * qPitch;
    }

    public override bool ActionProcessHit(HitInfo hitInfo)
    {
        if (ownerBrain.isDead())
        {
            ownerBrain.ownerAnim.SetTrigger(animID_ExitTrigger);
        }
        return false;
    }

    void TrackHeli()
    {
        Vector3 trackTarget = ownerBrain.transform.position - Vector3.up * 2;
        Vector3 trackHeli = EnemyManager.GetMainPlayer().transform.position + Vector3.up * 1.5f;
        // Weighted point between the player (1.5 units up) and this heli (2 units down), weighted
        // by playerTrackWeight.
        Vector3 offsetTT = trackHeli * playerTrackWeight + (1f - playerTrackWeight)*trackTarget;
        CameraManager.ZoomTrackPoint(offsetTT, 1f, 1f, 1000000f);
        CameraManager.ZoomTrackPointUpdateTarget(offsetTT, 1f);
    }




}
