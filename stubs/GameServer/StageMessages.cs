// Stand-in for the game's server: playing a mission's stages, the stage results, boxes and damage.
// A stage is named "<mission UID>:<stage index>"; what a stage pays is what the client reports.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		MetaStage Stage(Player p, string key)
		{
			MetaStage stage;
			if (!p.Stages.TryGetValue(key, out stage))
			{
				stage = new MetaStage();
				p.Stages[key] = stage;
			}
			return stage;
		}

		// Strs: mission UID; the mission's stages in order of their index
		void StagesDataQ(Call c)
		{
			string prefix = c.Request.Str(0) + ":";
			c.Generic(c.Player.Stages.Where(s => s.Key.StartsWith(prefix)).OrderBy(s => int.Parse(s.Key.Substring(prefix.Length))).Select(s => s.Value).ToList());
		}

		// Strs: mission UID; Ints: stage index
		void PlayStage(Call c)
		{
			c.Player.PlayingStage = c.Request.Str(0) + ":" + c.Request.Int(0);
			c.Player.Shuffles = 0;
			c.Player.Damage = 0;
			// the stage deals three of the player's ability cards (external ids 10000-11999) for its job cards
			Random random = new Random();
			c.Player.Hand = c.Player.Cards.Where(x => x.ExternalID >= 10000 && x.ExternalID <= 11999).OrderBy(x => random.Next()).Take(3).Select(x => x.InternalID).ToList();
			c.Data(CardMessageResponseID.ResponseRandomAbilities, c.Player.Hand);
			MetaProceedPlayStage proceed = new MetaProceedPlayStage();
			proceed.ShuffleCost = 1;
			proceed.GoodToGo = true;
			c.Generic(proceed);
		}

		void PlayStageStartQ(Call c)
		{
		}

		void BoxStatuses(Call c)
		{
			c.Generic(new List<MetaBoxStatus>());
		}

		void RequestTakeBox(Call c)
		{
			throw new InvalidOperationException("no box " + c.Request.Int(0));
		}

		void RegisterDamage(Call c)
		{
			c.Player.Damage += c.Request.Int(0);
		}

		void TotalDamageQ(Call c)
		{
			c.Generic(null, new int[] { c.Player.Damage });
		}

		// Strs: data validation; Ints: won, score, cash, health lost, finish reason
		void EndStage(Call c)
		{
			if (c.Player.PlayingStage == null)
			{
				throw new InvalidOperationException("no stage is being played");
			}
			bool won = c.Request.Int(0) == 1;
			MetaStage stage = Stage(c.Player, c.Player.PlayingStage);
			stage.Played++;
			if (won)
			{
				// a stage won for the first time moves the player's progression on by one
				if (stage.Won == 0)
				{
					AddCommodity(c, Progression, 1);
				}
				stage.Won++;
				stage.Completed = 1;
			}
			stage.Score = Math.Max(stage.Score, c.Request.Int(1));
			AddCommodity(c, Cash, c.Request.Int(2));
			c.Player.Profile.Health = Math.Max(0, c.Player.Profile.Health - c.Request.Int(3));
			c.Player.Profile.LastHealthUpdate = Now();
			MetaStageResults results = new MetaStageResults();
			results.UID = c.Player.PlayingStage;
			c.Player.Results.Add(results);
			c.Player.PlayingStage = null;
			SendProfile(c);
			c.Generic(stage);
		}

		void PendingStageResults(Call c)
		{
			c.Generic(c.Player.Results);
		}

		void StageResults(Call c)
		{
			MetaStageResults results = c.Player.Results.FirstOrDefault(r => r.UID == c.Request.Str(0));
			if (results == null)
			{
				throw new InvalidOperationException("no results " + c.Request.Str(0));
			}
			c.Generic(results);
		}

		void CloseResults(Call c)
		{
			if (c.Player.Results.RemoveAll(r => r.UID == c.Request.Str(0)) == 0)
			{
				throw new InvalidOperationException("no results " + c.Request.Str(0));
			}
			c.Generic(null, null);
		}
	}
}
