using UnityEngine;

//script to trigger a camera blending; target is in the MissionManager

[System.Serializable]
public class TrackPlayerInfo
{
    public GameObject mayaCamera; //if this is filled in, we'll use it as the initial camera
    public Camera endCamera; //final camera blend state
    public float easeOutTime; //time to start slowing down the camera motion
    public float initialVFOV;
};

[System.Serializable]
public class MoveToCoverPointInfo
{
    public Camera endCamera; //final camera blend state
    public float runningTime; //how long to transition
    public bool useRunMotion = false;
    public bool relativeToPlayer = true;
}

public class CameraTrigger : MonoBehaviour
{
    public TrackPlayerInfo trackPlayerInfo;
    public MoveToCoverPointInfo moveToCoverPointInfo;

    void Start()
    {
    }
    virtual public void Update()
    {
    }

    [TriggerFunction]
    public void StartTrackingPlayer()
    {
        CameraManager.StartTrackPlayer(trackPlayerInfo);
    }


    //cover point info is in the mission manager
    [TriggerFunction]
    virtual public void MoveToCoverPoint(bool bForceInitialPosition = false)
    {
        CameraManager.StartMoveToCoverPoint(moveToCoverPointInfo, bForceInitialPosition);
    }

    virtual public Camera GetEndCamera()
    {
        return moveToCoverPointInfo.endCamera;
    }

    virtual public void SetEndCamera(Camera cam)
    {
        moveToCoverPointInfo.endCamera = cam;
    }
}
