/*
 * Extends the spawn base with an enum of weapon animation sets.
 */
using UnityEngine;

public abstract class ArmedCharBaseSpawn : CharBaseSpawn
{
	public enum AnimSet
	{
		MachineGun,
		HandGun,
		DualWield,
		Unarmed,
		Heavy,
		MinigunPVP
	}
}
