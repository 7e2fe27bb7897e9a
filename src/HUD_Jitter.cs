using UnityEngine;

public class HUD_Jitter : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( MonoSingletonAuto<PauseManager>.Instance.GamePaused )
			return;

		Vector3 NewPos = new Vector3(Random.Range(-0.005f,0.005f), Random.Range(-0.005f,0.005f),0.0f);
		transform.localPosition = NewPos;
	}
}
