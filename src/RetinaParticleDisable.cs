/*
 * Shows exactly one of two particle objects: the HD one when UIManager.Definition is HD, the other
 * otherwise. This is applied on start and again each time the component is enabled.
 */
using UnityEngine;

public class RetinaParticleDisable : MonoBehaviour
{
	public GameObject RetinaParticles;
	public GameObject NonRetinaParticles;

	void Start()
	{
		RetinaParticles.SetActive( UIManager.Definition == UIDefinition.HD );
		NonRetinaParticles.SetActive( UIManager.Definition != UIDefinition.HD );
	}

	void OnEnable()
	{
		RetinaParticles.SetActive( UIManager.Definition == UIDefinition.HD );
		NonRetinaParticles.SetActive( UIManager.Definition != UIDefinition.HD );
	}
}
