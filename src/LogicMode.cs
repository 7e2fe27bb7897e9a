/*
 * Gives modes overridable phase methods: the constructor passes AssignDelegates one lambda per
 * phase that calls the matching virtual here; the defaults do nothing and Change allows every
 * switch.
 */
using UnityEngine;


public class LogicMode : LogicModeBase
{
	public LogicMode()
	{
		AssignDelegates(
			(prevMode) => { Begin(prevMode); },
			() => { Update(); },
			(nextMode) => { End(nextMode); },
			(nextMode) => { return Change(nextMode); },
			() => { LateUpdate(); },
			() => { Shutdown(); });
	}

	public virtual void Begin(int prevMode) { }
	public virtual void Update() { }
	public virtual void End(int nextMode) { }
	public virtual void LateUpdate() { }
	public virtual bool Change(int nextMode) { return true; }
	public virtual void Shutdown() { }
}
