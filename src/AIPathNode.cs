using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends the configured messages when a character reaches this path node.
/// </summary>
public class AIPathNode : MonoBehaviour
{
    public enum ReachedMessage
    {
        None,
        RemoveCharacter,
        AlertCharacter,
        BossEscapes
    }

#pragma warning disable 0649
    public ReachedMessage reachedMessage;

    public List<GameObject> messagers = new List<GameObject>();
    public List<ReachedMessage> reachedMessages = new List<ReachedMessage>();
#pragma warning restore 0649

    public void PathNodeReached(GameObject whoReachedMe)
    {
        //Check to see if we are one of the "approved" (this is just to stop the player getting in the way which makes removal not work)
        AIBrain ai = whoReachedMe.GetComponent<AIBrain>();

        if (this.messagers == null || this.messagers.Count == 0 || this.messagers.Contains(whoReachedMe) == true)
        {
            //Check each message
            foreach (ReachedMessage msg in reachedMessages)
            {
                if (msg == ReachedMessage.RemoveCharacter)
                {
                    if (ai != null)
                    {
                        ai.HandleRemoval(false);
                    }
                }
                else if (msg == ReachedMessage.AlertCharacter)
                {
                    //Create alerter
                    MonoSingleton<AIAlertManager>.Instance.CreateNewAlerter("PathNodeAlert", transform.position, AIAlerter.AlertType.ALL, 1.0f, 0.0001f, 100);
                }
                else if (msg == ReachedMessage.BossEscapes)
                {
                    MissionManager.ForceBossTimeLimitUp();
                }
            }
        }
    }

    private void Start()
    {
        if (reachedMessage != ReachedMessage.None && reachedMessages.Contains(reachedMessage) == false)
        {
            reachedMessages.Add(reachedMessage);
        }
    }
}
