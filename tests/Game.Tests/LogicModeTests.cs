/*
 * Checks how LogicControllerBase drives registered LogicMode instances. A recording mode logs each
 * Begin, Update and End call with the mode ID it receives. Its Change answer decides whether
 * ChangeLogicMode may leave it, while ForceLogicMode switches regardless of that answer.
 */
using System.Collections.Generic;
using Xunit;

public class LogicModeTests : EngineReset
{
	sealed class RecordingMode : LogicMode
	{
		public readonly List<string> calls = new List<string>();
		public bool allowChange = true;

		public override void Begin(int prevMode) { calls.Add("Begin " + prevMode); }
		public override void Update() { calls.Add("Update"); }
		public override void End(int nextMode) { calls.Add("End " + nextMode); }
		public override bool Change(int nextMode) { return allowChange; }
	}

	[Fact]
	public void ModesBeginUpdateAndEndAsTheControllerSwitches()
	{
		var controller = new LogicControllerBase();
		var menu = new RecordingMode();
		var game = new RecordingMode();
		controller.RegisterLogicMode(1, menu);
		controller.RegisterLogicMode(2, game);

		controller.SetLogicMode(1);
		controller.UpdateController();
		controller.SetLogicMode(2);

		// The first SetLogicMode has no previous mode, so Begin receives -1. Switching to mode 2
		// ends mode 1 with the next ID and begins mode 2 with the previous one.
		Assert.Equal(new[] { "Begin -1", "Update", "End 2" }, menu.calls);
		Assert.Equal(new[] { "Begin 1" }, game.calls);
		Assert.Equal(2, controller.CurrentMode);
		Assert.Equal(1, game.PreviousModeID);
	}

	[Fact]
	public void ARefusedChangeKeepsTheModeButAForcedOneSwitches()
	{
		var controller = new LogicControllerBase();
		var menu = new RecordingMode();
		var game = new RecordingMode { allowChange = false };
		controller.RegisterLogicMode(1, menu);
		controller.RegisterLogicMode(2, game);
		controller.SetLogicMode(2);

		Assert.False(controller.ChangeLogicMode(1));
		Assert.Equal(2, controller.CurrentMode);

		controller.ForceLogicMode(1);
		Assert.Equal(1, controller.CurrentMode);
		Assert.Equal("End 1", game.calls[game.calls.Count - 1]);
	}
}
