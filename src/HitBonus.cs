/*
 * Bit flags for hit bonuses; each member is its own bit, so bonuses combine with OR, e.g. HeadShot
 * | CriticalHit is 4096 + 256 = 4352.
 */
using System;
using UnityEngine;


[Flags]
public enum HitBonus
{
	None = 0,
	QuickKill = (1 << 0),
	MovingTarget = (1 << 1),
	LongDistance = (1 << 2),
	GrenadeDrop = (1 << 3),
	SpecialTarget = (1 << 4),
	Civilian = (1 << 5),
	DoubleKill = (1 << 6),
	TripleKill = (1 << 7),
	CriticalHit = (1 << 8),
	ShieldSkill = (1 << 9),
	Explosive = (1 << 10),
	Boss = (1 << 11),
	HeadShot = (1 << 12),
	PartScore = (1 << 13),
	lastBonus = (1 << 14)
}
