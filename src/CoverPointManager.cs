using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cover points of a level: the first one, the move to the next one, and the texts shown at
/// them.
/// </summary>
public class CoverPointManager : MonoSingletonAuto<CoverPointManager>
{
	public Dictionary<string, string> coverpointTextDictionary = new Dictionary<string, string>();

	public CoverPoint InitialCoverPoint()
	{
		throw new NotImplementedException();
	}

	public bool SelectingNextCoverPoint()
	{
		throw new NotImplementedException();
	}

	public void ActivateCoverPointCamera(CoverPoint coverPoint)
	{
		throw new NotImplementedException();
	}

	public void ActivateCoverPoint(CoverPoint coverPoint)
	{
		throw new NotImplementedException();
	}

	public void BossIsDead()
	{
		throw new NotImplementedException();
	}
}
