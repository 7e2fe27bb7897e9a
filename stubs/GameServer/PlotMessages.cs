// Stand-in for the game's server: plots on the map, their chests, and the post box. Building takes
// no time here (the build times are the client's); values a building pays or refunds are the
// storedCash and refund fields of its row in data/.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		MetaPlot FindPlot(Call c, int plotID)
		{
			MetaPlot plot = c.Player.Plots.FirstOrDefault(x => x.ID == plotID);
			if (plot == null)
			{
				throw new InvalidOperationException("plot " + plotID + " is locked");
			}
			return plot;
		}

		void SendPlot(Call c, MetaPlot plot)
		{
			c.Data(CardMessageResponseID.ResponsePlot, plot);
		}

		void UnlockPlot(Call c, int plotID, int cost, int externalID = 0)
		{
			if (c.Player.Plots.Any(x => x.ID == plotID))
			{
				throw new InvalidOperationException("plot " + plotID + " is unlocked already");
			}
			if (cost > 0)
			{
				AddCommodity(c, Cash, -cost);
			}
			MetaPlot plot = new MetaPlot();
			plot.ID = plotID;
			plot.ExternalID = externalID;
			plot.TimeStartedUpgrade = Now();
			plot.TimeTillUpgrade = Now();
			// a finished building's reward waits for PlotCollectReward
			plot.RewardTaken = externalID == 0;
			c.Player.Plots.Add(plot);
			SendPlot(c, plot);
		}

		void PlotGetAll(Call c)
		{
			c.Data(CardMessageResponseID.ResponsePlots, c.Player.Plots);
		}

		// the home state, with the first mansion on it
		void PlotUnlockFirst(Call c)
		{
			UnlockPlot(c, c.Request.Int(0), 0, (int)RowOf("bType", "Mansion")["externalID"]);
		}

		// the PVP plot, with the first level of the safehouse (the mansion's building) on it
		void PlotUnlockMexico(Call c)
		{
			UnlockPlot(c, Tweak.pvpMexicoPlotID, 0, (int)RowOf("bType", "Mansion")["externalID"]);
		}

		void PlotUnlock(Call c)
		{
			UnlockPlot(c, c.Request.Int(0), Tweak.nextPlotUnlockCost);
		}

		// Ints: plot, building's external id, immediate
		void PlotBuild(Call c)
		{
			MetaPlot plot = FindPlot(c, c.Request.Int(0));
			if (plot.ExternalID != 0)
			{
				throw new InvalidOperationException("plot " + plot.ID + " is built on");
			}
			Build(c, plot, c.Request.Int(1));
		}

		void Build(Call c, MetaPlot plot, int externalID)
		{
			plot.ExternalID = externalID;
			plot.TimeStartedUpgrade = Now();
			plot.TimeTillUpgrade = Now();
			plot.RewardTaken = false;
			SendPlot(c, plot);
		}

		// Ints: plot, immediate; the next level is the next external id
		void PlotUpgrade(Call c)
		{
			MetaPlot plot = FindPlot(c, c.Request.Int(0));
			if (plot.ExternalID == 0)
			{
				throw new InvalidOperationException("plot " + plot.ID + " is empty");
			}
			Build(c, plot, plot.ExternalID + 1);
		}

		void PlotCancelBuild(Call c)
		{
			MetaPlot plot = FindPlot(c, c.Request.Int(0));
			if (plot.RewardTaken)
			{
				throw new InvalidOperationException("plot " + plot.ID + " is not building");
			}
			plot.ExternalID = (RowInt(plot.ExternalID, "level") > 1) ? plot.ExternalID - 1 : 0;
			plot.TimeTillUpgrade = Now();
			plot.RewardTaken = true;
			SendPlot(c, plot);
		}

		// paid in gold for the build time left, as the client's MetaConstsManager.TimeToGold prices it; a bust plot reopens
		void PlotFinishBuild(Call c)
		{
			MetaPlot plot = FindPlot(c, c.Request.Int(0));
			AddCommodity(c, Gold, -PieceWiseLinear((int)Math.Ceiling(Math.Max(0, (plot.TimeTillUpgrade.Time() - DateTime.UtcNow).TotalSeconds)), Tweak.timeToGold));
			plot.TimeTillUpgrade = Now();
			plot.Bust = false;
			SendPlot(c, plot);
		}

		// paid in cash as the client's map panel prices it: 5% of the building's build time, less the remapped
		// business attribute's percentage (MapPlotBuildings.Info.GetAdjustedBuildTime), times architectSecondsToCash
		void PlotSkipBuild(Call c)
		{
			MetaPlot plot = FindPlot(c, c.Request.Int(0));
			int reduction = PieceWiseLinear(Tweak.playerBaseBusiness + Count(c.Player, AttributeBusiness) * Tweak.playerBusinessIncrement, Tweak.playerBusinessRemap);
			AddCommodity(c, Cash, -(int)Math.Ceiling((float)(RowInt(plot.ExternalID, "buildTime") * (100 - reduction) / 100.0) * 0.05f * Tweak.architectSecondsToCash));
			plot.TimeTillUpgrade = Now();
			SendPlot(c, plot);
		}

		void PlotSell(Call c)
		{
			MetaPlot plot = FindPlot(c, c.Request.Int(0));
			if (plot.ExternalID == 0)
			{
				throw new InvalidOperationException("plot " + plot.ID + " is empty");
			}
			AddCommodity(c, Cash, RowInt(plot.ExternalID, "refund"));
			plot.ExternalID = 0;
			plot.RewardTaken = true;
			SendPlot(c, plot);
		}

		// the building's income since it was last collected (its storedCash over its incomeTime), which starts again;
		// as the client's map takes it, no more than fills the cash cap (ProfileManager.CalulateCashCap: the storedCash
		// of each plot's building, the level below while it is building or its reward is not taken). An extortion at
		// or below safeExtortionThreshold pays nothing and leaves the plot bust, rebuilding for its buildTime
		void PlotCollect(Call c)
		{
			MetaPlot plot = FindPlot(c, c.Request.Int(0));
			double share = Math.Min(1.0, (DateTime.UtcNow - plot.TimeTillUpgrade.Time()).TotalSeconds / Math.Max(1, RowInt(plot.ExternalID, "incomeTime")));
			int cap = c.Player.Plots.Where(p => p.ExternalID != 0).Sum(p => RowInt((p.TimeTillUpgrade.Time() > DateTime.UtcNow || !p.RewardTaken) ? p.ExternalID - 1 : p.ExternalID, "storedCash"));
			plot.Bust = (string)Rows.First(r => r.ContainsKey("benefit") && (int)r["externalID"] == plot.ExternalID)["benefit"] == "Extortion" && share <= Tweak.safeExtortionThreshold;
			if (plot.Bust)
			{
				plot.TimeStartedUpgrade = Now();
				plot.TimeTillUpgrade = new ServerTime(DateTime.UtcNow.AddSeconds(RowInt(plot.ExternalID, "buildTime")));
				plot.RewardTaken = false;
			}
			else
			{
				AddCommodity(c, Cash, Math.Min((int)(RowInt(plot.ExternalID, "storedCash") * share), cap - Count(c.Player, Cash)));
				plot.TimeTillUpgrade = Now();
			}
			SendPlot(c, plot);
		}

		// the finished building's reward is taken; a bust plot's rebuild is over
		void PlotCollectReward(Call c)
		{
			MetaPlot plot = FindPlot(c, c.Request.Int(0));
			plot.RewardTaken = true;
			plot.Bust = false;
			SendPlot(c, plot);
		}

		void CheckIncomeReward(Call c)
		{
			c.Player.Profile.LastIncomeReward = c.Player.Plots.Where(p => p.ExternalID != 0).Sum(p => RowInt(p.ExternalID, "storedCash"));
			SendProfile(c);
		}

		void ChestGetAll(Call c)
		{
			foreach (MetaChest chest in c.Player.Chests)
			{
				c.Data(CardMessageResponseID.ResponseChest, chest);
			}
		}

		// a plot's chest: its rewards are given, then it goes
		void ChestCollect(Call c)
		{
			MetaChest chest = TakeChest(c);
			foreach (string reward in chest.Rewards ?? new string[0])
			{
				Grant(c, reward);
			}
		}

		void ChestDismiss(Call c)
		{
			TakeChest(c);
		}

		MetaChest TakeChest(Call c)
		{
			MetaChest chest = c.Player.Chests.FirstOrDefault(x => x.ID == c.Request.Int(0));
			if (chest == null)
			{
				throw new InvalidOperationException("no chest on plot " + c.Request.Int(0));
			}
			c.Player.Chests.Remove(chest);
			CardMessageID removed = new CardMessageID();
			removed.ID = chest.ID;
			c.Data(CardMessageResponseID.ResponseRemoveChest, removed);
			return chest;
		}

		void PostBox(Call c)
		{
			c.Data(CardMessageResponseID.ResponseMessages, c.Player.Posts);
		}

		void GlobalPostBoxQ(Call c)
		{
			c.Data(CardMessageResponseID.ResponseMessages, c.Player.Posts);
		}

		void PostBoxNumQ(Call c)
		{
			c.Generic(null, new int[] { c.Player.Posts.Count });
		}

		void ActionPost(Call c)
		{
			c.Player.Posts.RemoveAll(x => c.Request.MIDs.Contains((string)x.InternalID));
		}

		void DismissPost(Call c)
		{
			ActionPost(c);
		}

		void ReadPost(Call c)
		{
			foreach (MetaMessage post in c.Player.Posts.Where(x => c.Request.MIDs.Contains((string)x.InternalID)))
			{
				post.OpenedDate = Now();
			}
		}
	}
}
