/*
 * Drives the main camera from the first active CameraProxy each frame. It can also scrub that
 * proxy's timeline to match the main player's animation progress. The camera position, rotation
 * and FOV captured at Start are put back once no proxy remains after one was active.
 */
using UnityEngine;
using ZALVATIA;
using System.Collections.Generic;

// script to run a timeline based camera
// uses the CameraManager's camera handling to allow us to blend back to the previous state
public class CameraTimelineHandler : MonoBehaviour
{
    public bool linkToPlayerTime;
    public bool preventbacktracking;
    public bool keepFinalCam;

    /// <summary>
    /// Makes the restore happen once per stretch of proxy activity rather than on every frame
    /// without a proxy.
    /// </summary>
    bool hasBeenActive = false;
    float startingFOV = -1.0f;
    Vector3 startingPos = Vector3.zero;
    Quaternion startingRot = Quaternion.identity;
    // Use this for initialization
    void Start()
    {
        startingFOV = MonoSingletonAuto<CameraManager>.Instance.GetCameraFOV();
        startingPos = MonoSingletonAuto<CameraManager>.Instance.GetCameraPosition();
        startingRot = MonoSingletonAuto<CameraManager>.Instance.GetCameraRot();
    }

    // Update is called once per frame
    void Update()
    {
        List<CameraProxy> proxies = CameraProxy.GlobalActiveList;
        if (proxies.Count > 0)
        {
            CameraProxy proxy = proxies[0];
            if (linkToPlayerTime)
            {
                TimelineThread thread = proxy.GetComponent<TimelineThread>();
                if (thread != null)
                {
                    TimelineController controller = thread.GetTimelineController();
                    if (controller)
                    {
                        Player player = EnemyManager.GetMainPlayer();
                        if (player != null)
                        {
                            // normalizedTime runs 0 to 1 over one pass of layer 0's current state;
                            // for example, startTime 2, endTime 6 and normalizedTime 0.25 give 2 +
                            // 4 × 0.25 = 3. Looping states report values above 1, which map past
                            // endTime.
                            float playerTime = player.anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
                            float timelineTime = controller.startTime + ((controller.endTime - controller.startTime) * playerTime);
                            if (preventbacktracking)
                            {
                                // Keeps the timeline from moving backward when the player's
                                // animation restarts or rewinds.
                                timelineTime = Mathf.Max(timelineTime, controller.Time);
                            }
                            controller.Time = timelineTime;
                        }
                    }
                }
            }
            CameraManager.UpdateCameraWithProxy(proxy);
            
            hasBeenActive = true;
            if (keepFinalCam)
            {
                // Copies the resulting main camera into the active cover point's camera on every
                // frame, so that camera ends up holding the last shot.
                CoverPoint coverPoint = MissionManager.ActiveCoverPoint;
                if (coverPoint != null)
                {
                    coverPoint.UpdateCoverPointCameraToMainCamera();
                }
            }
            
        }
        else if (hasBeenActive)
        {
            CameraManager.SetCamera(startingPos, startingRot, startingFOV, false);
            hasBeenActive = false;
        }
    }
}
