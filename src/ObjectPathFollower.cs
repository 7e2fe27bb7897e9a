/*
 * Flies an object around a list of transforms. It steers its yaw toward the current node at a
 * limited rate and adds smoothed pitch and bank for looks. Each frame it moves along its flattened
 * forward direction, with height changing toward the node. Start places the object on a node,
 * either random or the first, and at once picks the next node. Update then measures the offset to
 * that node once, and each step below reads that shared offset. Once within pathNodeProximity, the
 * next node is picked in order, wrapping round, or at random.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPathFollower : MonoBehaviour
{
#pragma warning disable 0649
    public enum PathFollowMethod
    {
        LoopPath,
        RandomPath,
    }

    //Public interaface

    public float speed = 10.0f;
    /// <summary>
    /// The vertical part of movement uses this speed scaled by the height component of the
    /// normalised direction to the node, so it is independent of speed.
    /// </summary>
    public float upDownSpeed = 10.0f;
    /// <summary>
    /// Measured in degrees per second, because UpdateTurn multiplies it by Time.deltaTime.
    /// </summary>
    public float turnRate = 1.0f;

    public float pitchMax = 20.0f;
    /// <summary>
    /// Heading error, in degrees, at which pitch reaches zero and bank reaches bankMax.
    /// </summary>
    public float pitchMaxAt = 3.0f;
    public float pitchInterp = 0.05f;

    public float bankMax = 20.0f;
    public float bankMaxAt = 3.0f;
    public float bankInterp = 0.05f;

    //Distance to path node to go to next one
    public float pathNodeProximity = 5.0f;

    //Cheap hack to spice up movement - not quite sure how to calc variable velocity from delta-v where target v is variable and accels and stuff...
    public float velocityLerp = 0.1f;

    public bool startAtRandomNode = true;

    public PathFollowMethod moveMode;

    public List<Transform> PathList = new List<Transform>();

    /// <summary>
    /// Holds the displacement per frame, not units per second, because deltaTime is already folded
    /// in when the target is built.
    /// </summary>
    public Vector3 currentVelocity = Vector3.zero;

    //Private state
    private float pitchCurrent = 0.0f;
    private float bankCurrent = 0.0f;

    int pathNodeIndex = 0;
    int maxPathNodes = 0;
    Vector3 vDeltaToTarget = Vector3.zero;
#pragma warning restore 0649

    void Start()
    {
        // The node count is fixed here, so nodes added to PathList later are never visited.
        // PathList must hold at least one node: with none, the indexing below throws.
        maxPathNodes = PathList.Count;

        if (startAtRandomNode == true)
        {
            pathNodeIndex = UnityEngine.Random.Range(0, maxPathNodes);
        }
        else
        {
            pathNodeIndex = 0;
        }

        transform.position = PathList[pathNodeIndex].position;
        SetNextNodeIndex();
    }

    void Update()
    {
        // This offset is computed once, before the node switch. On the frame a node is reached,
        // turning and moving still aim at the old node.
        vDeltaToTarget = PathList[pathNodeIndex].position - transform.position;

        UpdatePathTarget();
        UpdateTurn();
        UpdateMove();
        UpdatePitch();
        UpdateBanking();
    }

    private void UpdatePathTarget()
    {
        // Comparing squared lengths avoids a square root. With a proximity of 5, the switch
        // happens when the squared distance falls below 25.
        if (vDeltaToTarget.sqrMagnitude < pathNodeProximity * pathNodeProximity)
        {
            SetNextNodeIndex();
        }
    }

    //Work out how much to turn
    private void UpdateTurn()
    {
        Vector3 vDirection = new Vector3(vDeltaToTarget.x, 0, vDeltaToTarget.z);

        // Atan2(x, z) gives the heading in degrees with 0 along +z, which is on the same scale as
        // eulerAngles.y.
        float vDegsTargetY = Mathf.Atan2(vDirection.x, vDirection.z) * Mathf.Rad2Deg;
        float myYRot = transform.rotation.eulerAngles.y;
        float targetAngleDelta = vDegsTargetY - myYRot;

        // Wraps the error into -180 to 180 so the turn takes the short way. For example, a target
        // at 350 from 10 gives 340, which becomes -20.
        if (targetAngleDelta > 180)
            targetAngleDelta -= 360;
        else if (targetAngleDelta < -180)
            targetAngleDelta += 360;

        // For example, a turnRate of 1 at 50 fps allows only 0.02 degrees of yaw per frame.
        float limitedYDelta = Mathf.Clamp(targetAngleDelta, -turnRate * Time.deltaTime, turnRate * Time.deltaTime);

        myYRot += limitedYDelta;

        Quaternion yawRot = Quaternion.Euler(0, myYRot, 0);

        //Bank
        float targetBank = (Mathf.Clamp((targetAngleDelta / bankMaxAt), -1.0f, 1.0f)) * bankMax;
        bankCurrent = Mathf.Lerp(bankCurrent, targetBank, bankInterp);
        Quaternion bankRot = Quaternion.Euler(0, 0, bankCurrent);

        //Pitch
        float pitchAtMax = 1.0f - Mathf.Abs((Mathf.Clamp((targetAngleDelta / pitchMaxAt), -1.0f, 1.0f)));
        float targetPitch = pitchAtMax * pitchMax;
        pitchCurrent = Mathf.Lerp(pitchCurrent, targetPitch, pitchInterp);
        Quaternion pitchRot = Quaternion.Euler(pitchCurrent, 0, 0);

        //Set the new model rotation
        transform.rotation = yawRot * pitchRot * bankRot;
    }

    //Move forward
    private void UpdateMove()
    {
        Vector3 vDirection = vDeltaToTarget;
        vDirection.Normalize();

        Vector3 vFlyDir = transform.forward;
        // Flattening forward keeps pitch from changing travel direction. Horizontal travel always
        // runs at speed along the heading.
        vFlyDir.y = 0;
        vFlyDir.Normalize();
        Vector3 vVelocity = vFlyDir * speed * Time.deltaTime;
        vVelocity.y = vDirection.y * upDownSpeed * Time.deltaTime;

        currentVelocity = Vector3.Lerp(currentVelocity, vVelocity, velocityLerp);

        transform.position = transform.position + currentVelocity;
    }

    private void UpdatePitch()
    {

    }

    private void UpdateBanking()
    {

    }

    private void SetNextNodeIndex()
    {
        if (moveMode == PathFollowMethod.RandomPath)
        {
            pathNodeIndex = UnityEngine.Random.Range(0, maxPathNodes);
        }
        else
        {
            pathNodeIndex++;
        }
        // For example, with three nodes in LoopPath, index 2 becomes 3 and wraps to 0. In
        // RandomPath the same node can be picked again.
        pathNodeIndex = pathNodeIndex % maxPathNodes;
    }
}
