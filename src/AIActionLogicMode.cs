/*
 * Logic mode base holding back-references to the owning brain, action, animator and enemy
 * controller.
 */
using UnityEngine;

public class AIActionLogicMode : LogicMode {
	
	public AIBrain ownerBrain = null;
	public AIAction ownerAction = null;
	public Animator ownerAnim = null;
	public EnemyBaseController ownerEnemyController = null;
	public AIActionLogicMode()
	{
	}	
}
