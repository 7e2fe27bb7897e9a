/*
 * One state of a LogicControllerBase. The controller calls the delegates stored here: begin on
 * entry (with the mode it came from), update and late update each frame, change to ask whether
 * the mode may be left, end on exit (with the mode it goes to), shutdown when the controller
 * shuts down. The controller also records this mode's id and the ids it came from and goes to.
 */
using System;

public class LogicModeBase
{
	public delegate void BeginDelegate(int prevMode);
	public delegate void UpdateDelegate();
	public delegate void EndDelegate(int nextMode);
	public delegate bool ChangeDelegate(int nextMode);

	public BeginDelegate beginDelegate;
	public UpdateDelegate updateDelegate;
	public EndDelegate endDelegate;
	public ChangeDelegate changeDelegate;
	public UpdateDelegate lateUpdateDelegate;
	public UpdateDelegate shutdownDelegate;

	public int ModeID { get; set; }
	public int NextModeID { get; set; }
	public int PreviousModeID { get; set; }

	protected void AssignDelegates(BeginDelegate begin, UpdateDelegate update, EndDelegate end, ChangeDelegate change, UpdateDelegate lateUpdate, UpdateDelegate shutdown)
	{
		beginDelegate = begin;
		updateDelegate = update;
		endDelegate = end;
		changeDelegate = change;
		lateUpdateDelegate = lateUpdate;
		shutdownDelegate = shutdown;
	}
}
