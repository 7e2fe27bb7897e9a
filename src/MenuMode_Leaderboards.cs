/*
 * Drives a swipeable leaderboards menu whose six boards sit side by side in one horizontal scroll
 * viewer, with a matching strip of tab buttons above. The mode's Populate turns boards on or off
 * from meta constants and numbers the enabled ones consecutively. Each frame, Update turns the
 * scroll position into a page index, moves focus between pages and ticks only the page in view. On
 * first focus a page fetches its server data if its cached copy is older than a configured number
 * of hours. A static populateNow flag then makes that page's next Update start a coroutine that
 * adds one row per frame, and End cleans every page so the next visit refills it while keeping its
 * list scroll offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public sealed class MenuMode_Leaderboards : MenuMode
{
	#region class CardData
	sealed class CardData
	{
		public int externalID;
		public CardRarity rarity;
		public int count;
	}
	#endregion

	#region class PageBase
	/// <summary>
	/// Base for the six board pages. Bind stores the owning mode and the page's root object,
	/// SetActive and SetVisibility act on that root, and the remaining virtual hooks are empty, so
	/// each page overrides only the ones it needs.
	/// </summary>
	class PageBase
	{
		protected MenuMode_Leaderboards parentObject;
        protected GameObject goParent;

		#region PopulateRewardIconAndValue
		/// <summary>
		/// Fills one reward icon and value from a reward string by testing substrings in a fixed
		/// order, so the first match wins. Commodity rewards are read as "name:amount":
		/// "commodityGold:250" shows "250" with the GoldRimmed sprite. A commodity string with no
		/// colon, or a string matching no branch, leaves the image and text as they were, so values
		/// from an earlier call can stay on screen.
		/// </summary>
		public void PopulateRewardIconAndValue(string reward, UIImage uiImage, UITextBlock uiTextBlock)
		{
			if(reward.Contains("commodityCash"))
			{
				string[] items = reward.Split(':');
				// Only the second segment is shown, so "commodityCash:100:x" shows "100" and
				// ignores the rest.
				if(items.Length > 1)
				{
					uiTextBlock.Text = items[1];
					uiImage.AtlasSprite = "DollarsRimmed";
					uiImage.Visibility = UIElement.VisibilityType.Visible;
				}
			}
			else if(reward.Contains("commodityGold"))
			{
				string[] items = reward.Split(':');
				if(items.Length > 1)
				{
					uiTextBlock.Text = items[1];
					uiImage.AtlasSprite = "GoldRimmed";
					uiImage.Visibility = UIElement.VisibilityType.Visible;
				}
			}
			else if(reward.Contains("commodityToken"))
			{
				string[] items = reward.Split(':');
				if(items.Length > 1)
				{
					uiTextBlock.Text = items[1];
					uiImage.AtlasSprite = "TokensRimmed";
					uiImage.Visibility = UIElement.VisibilityType.Visible;
				}
			}
			else if(reward.Contains("commodityAttributeAny"))
			{
				string[] items = reward.Split(':');
				if(items.Length > 1)
				{
					uiTextBlock.Text = items[1];
					uiImage.AtlasSprite = "Attribute_Any";
					uiImage.Visibility = UIElement.VisibilityType.Visible;
				}
			}
			else if(reward.Contains("ability"))
			{
				uiTextBlock.Text = CardDefinitionManager.Instance.CardTitleText(reward);
				uiImage.AtlasSprite = "CardSmall_Icon";
				uiImage.Visibility = UIElement.VisibilityType.Visible;
			}
		}
		#endregion

		#region Common
		/// <summary>
		/// Must run before any other member, because SetActive, SetVisibility and every subclass
		/// lookup read goParent.
		/// </summary>
		public virtual void Bind(MenuMode_Leaderboards parentObject, GameObject goParent)
        {
			this.parentObject = parentObject;
            this.goParent = goParent;
        }
		public virtual void Populate()
		{
		}
		public virtual void SetActive(bool active)
		{
			goParent.SetActive(active);
		}
		public virtual void SetVisibility(UIElement.VisibilityType visibility)
		{
			// Needs a UIElement component on the page root. The mode's Populate always calls this
			// together with SetActive, using matching values.
			goParent.GetComponent<UIElement>().Visibility = visibility;
		}
		public virtual void OnGainFocus()
		{
		}
		public virtual void OnLoseFocus()
		{
		}
		public virtual void Update()
		{
		}
		public virtual void CleanUp()
		{
		}
		public virtual void Shutdown()
		{
		}
		#endregion
	}
	#endregion

	#region class PageBestCriminals
	/// <summary>
	/// Personal leaderboard from ProfileManager.LBPersonal: the top entries numbered from 1 and,
	/// when the player ranks below them, a separated block of entries around the player.
	/// </summary>
	class PageBestCriminals : PageBase
	{
		UIScrollViewer uiScrollViewer;
		UIStackPanel uiStackPanel;
		/// <summary>
		/// Rows built by the current fill; RemovePanels cleans each one up before the stack's child
		/// elements are destroyed.
		/// </summary>
		List<PlayerPanel> playerPanels = new List<PlayerPanel>();
		/// <summary>
		/// Set on first focus so the request or fill starts once per visit; CleanUp clears it so
		/// the next focus starts again.
		/// </summary>
		bool populated;
		/// <summary>
		/// True while the row coroutine runs; CleanUp clears it so the loop exits before adding its
		/// next row.
		/// </summary>
		bool asyncPopulateActive;
		/// <summary>
		/// Scroll offset saved by CleanUp and reapplied after every added row, so a rebuilt list
		/// reopens where the player left it.
		/// </summary>
		Vector2 lastGoodScrollPos = Vector2.zero;
		/// <summary>
		/// Seconds since the last VIP display flip; toggleVip holds the state most recently sent to
		/// the rows.
		/// </summary>
		float toggleTimer;
		bool toggleVip;

		/// <summary>
		/// Gap inserted above the first around-us row to separate it from the top list.
		/// </summary>
		static readonly int spacerAroundUs = 80;

		#region Bind
		public override void Bind(MenuMode_Leaderboards parentObject, GameObject goParent)
		{
			base.Bind(parentObject, goParent);

			uiScrollViewer = goParent.FindInChildren<UIScrollViewer>("ScrollViewer");
			uiStackPanel = goParent.FindInChildren<UIStackPanel>("StackPanel");
		}
		#endregion

		#region Populate
		/// <summary>
		/// Called from the mode's Populate; it only drops any pending fill, because rows are built
		/// after the page gains focus.
		/// </summary>
		public override void Populate()
		{
			base.Populate();
			
			populateNow = false;
		}
		#endregion

		#region OnGainFocus
		/// <summary>
		/// Refetches only when the cached data is stale: with a limit of 1 hour and a last fetch 90
		/// minutes ago, TotalHours is 1.5 &gt; 1, so a request is sent; otherwise the cached data
		/// is used at once. The timestamp lives on LeaderboardUIManager, so its age survives
		/// leaving the menu.
		/// </summary>
		public override void OnGainFocus()
		{
			base.OnGainFocus();
			if(!populated)
			{
				populated = true;

				TimeSpan lastFetchElapsed = (DateTime.Now - LeaderboardUIManager.Instance.lastServerFetch_BestCriminals);
				if(lastFetchElapsed.TotalHours > MetaConstsManager.metaConsts.leaderboardsValidHours_BestCriminals)
				{
					// The callback may arrive on a later frame; it only raises the flag and leaves
					// row building to Update. A reply with null LBPersonal still schedules a fill
					// but leaves the timestamp alone, so the next focus asks again. An error
					// schedules no fill.
					ProfileManager.Instance.RequestPersonalLB((errorOccurred) =>
					{
						if(!errorOccurred)
						{
							if(ProfileManager.Instance.LBPersonal != null)
							{
								LeaderboardUIManager.Instance.lastServerFetch_BestCriminals = DateTime.Now;
							}
							populateNow = true;
						}
						else
						{
							ServerErrorHandler.ProcessServerError();
						}
					});
				}
				else
				{
					populateNow = true;
				}
			}
		}
		#endregion

		/// <summary>
		/// Static, so every instance of this page class shares it and it stays set if the reply
		/// lands after the page lost focus. It is consumed the next time this page's Update runs.
		/// </summary>
		static bool populateNow;

		#region Populate_Async
		/// <summary>
		/// Keeps asyncPopulateActive true exactly while the fill runs. Pages are plain classes, so
		/// the coroutines are started on MenuController.Instance.
		/// </summary>
		IEnumerator Populate_Async()
		{
			asyncPopulateActive = true;
			yield return MenuController.Instance.StartCoroutine(PopulateWithPlayers_Async());
			asyncPopulateActive = false;
		}
		#endregion

		#region PopulateWithPlayers_Async
		IEnumerator PopulateWithPlayers_Async()
		{
			// Clears earlier rows first so a repeated fill does not duplicate them.
			RemovePanels();
			MetaPersonalLB lbData = ProfileManager.Instance.LBPersonal;
			if(lbData != null && lbData.Top50 != null)
			{
				for(int position = 0; position < lbData.Top50.Count(); ++position)
				{
					// Checked before every row, so a CleanUp between frames stops the fill without
					// touching rows already destroyed.
					if(!asyncPopulateActive)
					{
						yield break;
					}
					MetaPersonalLBSlot playerData = lbData.Top50[position];
					// Labels are 1-based: the entry at index 0 shows "1.".
					PlayerPanel panel = PlayerPanel.Create(uiStackPanel, playerData, string.Format("{0}.", position+1));
					playerPanels.Add(panel);
					// Waits for the frame end so the new row is laid out, then pins the saved
					// offset so the growing content does not move the view.
					yield return Core.WaitForEndOfFrame;
					FocusOnLastGoodScroll();
				}

				// The around-us block appears only when the player's position is at or past the
				// number of top entries, for example 50 top entries and OurPosition 120.
				if(lbData.AroundUs != null && lbData.OurPosition >= lbData.Top50.Count())
				{
					for(int position = 0; position < lbData.AroundUs.Count(); ++position)
					{
						if(!asyncPopulateActive)
						{
							yield break;
						}
						MetaPersonalLBSlot playerData = lbData.AroundUs[position];
						// With OurPosition 120 the first around-us row shows "119." and the third
						// shows "121.".
						PlayerPanel panel = PlayerPanel.Create(uiStackPanel, playerData, string.Format("{0}.", lbData.OurPosition + position - 1));
						if(position == 0)
						{
							// Only the first around-us row gets the spacer.
							panel.AddSpacerAbove(spacerAroundUs);
						}
						playerPanels.Add(panel);
						yield return Core.WaitForEndOfFrame;
						FocusOnLastGoodScroll();
					}
				}
			}
		}
		#endregion

		#region Update
		/// <summary>
		/// Runs only while this page is in view, because the mode ticks just the active page, plus
		/// once from the mode's Populate. It starts any pending fill. Then, once more than five
		/// seconds have passed, it flips the VIP display on every row; the timer resets to zero, so
		/// any overshoot is dropped.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if(populateNow)
			{
				populateNow = false;
				MenuController.Instance.StartCoroutine(Populate_Async());
			}

			toggleTimer += Time.deltaTime;
			if(toggleTimer > 5.0f)
			{
				toggleTimer = 0.0f;

				toggleVip = !toggleVip;

				foreach(var playerPanel in playerPanels)
				{
					playerPanel.ToggleRespectVIP(toggleVip);
				}
			}
		}
		#endregion

		#region CleanUp
		/// <summary>
		/// The order matters. The coroutine is stopped first, and the scroll offset is saved before
		/// rows are destroyed, since the shrinking content would otherwise lose it. Then rows go,
		/// and populated is cleared so the next focus fetches or refills.
		/// </summary>
		public override void CleanUp()
		{
			base.CleanUp();

			asyncPopulateActive = false;
			lastGoodScrollPos = uiScrollViewer.ScrollPosition;

			RemovePanels();

			populated = false;
		}
		#endregion

		#region FocusOnLastGoodScroll
		/// <summary>
		/// Sets the current, target and focus positions to the same saved offset, so the viewer
		/// holds still while rows are added.
		/// </summary>
		void FocusOnLastGoodScroll()
		{
			uiScrollViewer.ScrollPosition = lastGoodScrollPos;
			uiScrollViewer.SetTargetPosition(lastGoodScrollPos, true);
			uiScrollViewer.SetFocusPosition(lastGoodScrollPos);
		}
		#endregion

		#region RemovePanels
		void RemovePanels()
		{
			foreach(var playerPanel in playerPanels)
			{
				playerPanel.CleanUp();
			}
			playerPanels.Clear();
			uiStackPanel.DestroyChildElements();
		}
		#endregion

		#region PlayerPanel
		/// <summary>
		/// One player row; opening its menu shows that player's external profile.
		/// </summary>
		class PlayerPanel : PlayerInfoPanel
		{
			MetaPersonalLBSlot playerData;

			#region Create
			public static PlayerPanel Create(UIStackPanel uiParent, MetaPersonalLBSlot playerData, string position)
			{
				PlayerPanel playerPanel = new PlayerPanel();
				playerPanel.CreateAndBind(uiParent);
				playerPanel.Populate(playerData, position);
				return playerPanel;
			}
			#endregion

			#region Populate
			/// <summary>
			/// Passes the slot's fields to PlayerInfoPanel.Populate by position, with the
			/// player-league atlas and small icon. The last argument is false only for the row
			/// whose ProfileID equals ProfileManager.Instance.GetAnalID().
			/// </summary>
			public void Populate(MetaPersonalLBSlot playerData, string position)
			{
				this.playerData = playerData;
				
				Populate(
					playerData.Name,
					MenuController.Instance.uiAtlases.atlasLeagueIcons,
					MenuMode_Helpers.GetPlayerLeagueIconFromIndex_Small(playerData.IconLeaguePersonal),
					playerData.CartelName,
					MenuController.Instance.uiAtlases.atlasCartelIcons,
					MenuMode_Helpers.GetCartelIconFromIndex(playerData.CartelIcon),
					playerData.XP,
					playerData.Trophies,
					playerData.ProfileID,
					playerData.FaceBookID,
					playerData.VIPTokens,
					playerData.HeadExternalID,
					position,
					playerData.ProfileID != ProfileManager.Instance.GetAnalID());

				// The Top_Player overlay is added only while HaloPersonal lies in the future.
				bool top = playerData.HaloPersonal.IsInTheFuture();
				if(top)
				{
					PopulateAvatarOverlay(MenuController.Instance.uiAtlases.atlasUIElementsHeist, "Top_Player");
				}
			}
			#endregion

			#region OnClickMenu
			override protected void OnClickMenu(UIControl uiControl)
			{
				MenuMode_ProfileExternal.ShowProfileForPlayer(playerData.ProfileID);
			}
			#endregion
		}
		#endregion
	}
	#endregion

	#region class PageCartelKings
	/// <summary>
	/// Cartel league page. It shows a header with the league name, a countdown and the reward for
	/// the cartel's league, and seven league icons with the current one enlarged and glowing. Below
	/// them come ranked member rows, with promote and demote edge colours.
	/// </summary>
	class PageCartelKings : PageBase
	{
		/// <summary>
		/// The Available grid is shown once league data has loaded; the Disabled grid is shown
		/// until then.
		/// </summary>
		GameObject goSectionAvailable;
		GameObject goSectionDisabled;
		UIImage uiImageReward;
		/// <summary>
		/// Bind fills both lists in order 0 to 6, so a list index equals the league index compared
		/// with LeagueIndex.
		/// </summary>
		List<UIImage> leagueImageList = new List<UIImage>();
		List<UIImage> leagueGlowImageList = new List<UIImage>();
		UITextBlock uiTextBlockName;
		UITextBlock uiTextBlockTime;
		UITextBlock uiTextBlockRewardPrompt;
		UITextBlock uiTextBlockRewardValue;
		UITextBlock uiTextBlockDisabled;
		UIScrollViewer uiScrollViewer;
		UIStackPanel uiStackPanel;
		List<CartelPanel> cartelPanels = new List<CartelPanel>();
		bool populated;
		bool asyncPopulateActive;
		Vector2 lastGoodScrollPos = Vector2.zero;
		/// <summary>
		/// True when GetActive found a running league, false when the page falls back to the
		/// previous one.
		/// </summary>
		bool leagueIsActive;
		/// <summary>
		/// The league shown (active, else previous) and the next scheduled one, both read by the
		/// countdown in Update.
		/// </summary>
		CartelLeagueManager.Info leagueInfo;
		CartelLeagueManager.Info nextLeagueInfo;
		/// <summary>
		/// Static and shared by this page class, used the same way as in the Best Criminals page.
		/// </summary>
		static bool populateNow = false;

		/// <summary>
		/// The current league's icon is drawn at full size; the others at 0.8.
		/// </summary>
		static readonly Vector2 scaleCurrentLeagueIcon = new Vector2(1.0f, 1.0f);
		static readonly Vector2 scaleDefaultLeagueIcon = new Vector2(0.8f, 0.8f);

		/// <summary>
		/// Green edge for rows that promote, red for rows that demote.
		/// </summary>
		static readonly Color colorAvatarEdgePromote = new Color32(37, 173, 96, 255);
		static readonly Color colorAvatarEdgeDemote = new Color32(192, 57, 43, 255);

		#region Bind
		public override void Bind(MenuMode_Leaderboards parentObject, GameObject goParent)
		{
			base.Bind(parentObject, goParent);

			goSectionAvailable = goParent.FindInChildren("Grid: Available");
			goSectionDisabled = goParent.FindInChildren("Grid: Disabled");
			uiImageReward = goParent.FindInChildren<UIImage>("Image: Reward");
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 0"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 1"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 2"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 3"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 4"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 5"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 6"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 0"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 1"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 2"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 3"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 4"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 5"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 6"));
			uiTextBlockName = goParent.FindInChildren<UITextBlock>("TextBlock: Name");
			uiTextBlockTime = goParent.FindInChildren<UITextBlock>("TextBlock: Time");
			uiTextBlockRewardPrompt = goParent.FindInChildren<UITextBlock>("TextBlock: Reward Prompt");
			uiTextBlockRewardValue = goParent.FindInChildren<UITextBlock>("TextBlock: Reward Value");
			uiTextBlockDisabled = goParent.FindInChildren<UITextBlock>("TextBlock: Disabled");

			uiScrollViewer = goParent.FindInChildren<UIScrollViewer>("ScrollViewer");
			uiStackPanel = goParent.FindInChildren<UIStackPanel>("StackPanel");
		}
		#endregion

		#region Populate
		/// <summary>
		/// Picks which league to show: the active one, else the previous one; the next one is
		/// always read. When a league is found, its name is set and the page is reset to the
		/// Disabled grid with its message hidden, so old Available content stays hidden until data
		/// arrives. If no league exists, the header is left untouched and Update shows no
		/// countdown.
		/// </summary>
		public override void Populate()
		{
			base.Populate();

			populateNow = false;

			leagueInfo = CartelLeagueManager.Instance.GetActive();
			leagueIsActive = (leagueInfo != null);
			if(leagueInfo == null)
			{
				leagueInfo = CartelLeagueManager.Instance.GetPrevious();
			}
			nextLeagueInfo = CartelLeagueManager.Instance.GetNext();

			if(leagueInfo != null)
			{
				uiTextBlockName.Text = TextManager.Msg(leagueInfo.name);
				goSectionAvailable.SetActive(false);
				goSectionDisabled.SetActive(true);
				uiTextBlockDisabled.Visibility = UIElement.VisibilityType.Hidden;
			}
		}
		#endregion

		#region OnGainFocus
		/// <summary>
		/// Same stale-cache rule as the other pages, using LeagueCartel and the Cartel Kings
		/// timestamp and hour limit.
		/// </summary>
		public override void OnGainFocus()
		{
			base.OnGainFocus();
			if(!populated)
			{
				populated = true;

				TimeSpan lastFetchElapsed = (DateTime.Now - LeaderboardUIManager.Instance.lastServerFetch_CartelKings);
				if(lastFetchElapsed.TotalHours > MetaConstsManager.metaConsts.leaderboardsValidHours_CartelKings)
				{
					ProfileManager.Instance.RequestCartelLeague((errorOccurred) =>
					{
						if(!errorOccurred)
						{
							if(ProfileManager.Instance.LeagueCartel != null)
							{
								LeaderboardUIManager.Instance.lastServerFetch_CartelKings = DateTime.Now;
							}
							populateNow = true;
						}
						else
						{
							ServerErrorHandler.ProcessServerError();
						}
					});
				}
				else
				{
					populateNow = true;
				}
			}
		}
		#endregion

		#region Update
		/// <summary>
		/// Countdown: while the end date is ahead, it shows the time remaining. After the end, it
		/// shows the time until the next league starts. Once the next league has started, it clears
		/// the rows and reruns Populate so the new league is chosen; that call requests no data,
		/// and rows return only after CleanUp and a new focus. With no next league, it shows the
		/// finished text.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if(populateNow)
			{
				populateNow = false;
				MenuController.Instance.StartCoroutine(Populate_Async());
			}

			if(leagueInfo != null)
			{
				TimeSpan remainingTime = leagueInfo.EndDate().SpanToServer();
				if(remainingTime.TotalSeconds > 0.0)
				{
					uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeRemaining").Replace("<VALUE>", MenuMode_Helpers.FormatTime(remainingTime));
				}
				else if(nextLeagueInfo != null)
				{
					TimeSpan remainingTimeUntilNext = nextLeagueInfo.StartDate().SpanToServer();
					if(remainingTimeUntilNext.TotalSeconds > 0.0)
					{
						uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeToNext").Replace("<VALUE>", MenuMode_Helpers.FormatTime(remainingTimeUntilNext));
					}
					else
					{
						RemovePanels();
						Populate();
					}
				}
				else
				{
					uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeFinished");
				}
			}
		}
		#endregion

		#region CleanUp
		public override void CleanUp()
		{
			base.CleanUp();

			asyncPopulateActive = false;
			lastGoodScrollPos = uiScrollViewer.ScrollPosition;

			RemovePanels();

			populated = false;
		}
		#endregion

		#region FocusOnLastGoodScroll
		void FocusOnLastGoodScroll()
		{
			uiScrollViewer.ScrollPosition = lastGoodScrollPos;
			uiScrollViewer.SetTargetPosition(lastGoodScrollPos, true);
			uiScrollViewer.SetFocusPosition(lastGoodScrollPos);
		}
		#endregion

		#region RemovePanels
		/// <summary>
		/// Drops the row list and destroys the stack's child elements.
		/// </summary>
		void RemovePanels()
		{
			cartelPanels.Clear();
			uiStackPanel.DestroyChildElements();
		}
		#endregion

		#region Populate_Async
		/// <summary>
		/// The header is filled only when data exists and LeagueIndex is not negative; a negative
		/// index is treated as the cartel having no place in a league. leagueInfo is read here, so
		/// Populate must have found a league first.
		/// </summary>
		IEnumerator Populate_Async()
		{
			asyncPopulateActive = true;
			
			MetaCartelLeague lbData = ProfileManager.Instance.LeagueCartel;
			if(lbData != null && lbData.LeagueIndex >= 0)
			{
				// Once the league's end date has passed, the prompt switches to collecting
				// rewards, the reward icon collapses and the value is cleared.
				bool onGoing = leagueInfo.EndDate().IsInTheFuture();
				if(onGoing)
				{
					// Ongoing
					string leagueName = TextManager.Msg(string.Format("LEADERBOARDS_LeagueName_{0}", lbData.LeagueIndex));
					uiTextBlockRewardPrompt.Text = TextManager.Msg("LEADERBOARDS_CartelKings_Reward").Replace("<LEAGUE>", leagueName);
					// Rewards are indexed by league, so LeagueIndex 2 shows rewards[2].
					PopulateRewardIconAndValue(leagueInfo.rewards[lbData.LeagueIndex], uiImageReward, uiTextBlockRewardValue);
				}
				else
				{
					// Collect
					uiTextBlockRewardPrompt.Text = TextManager.Msg("LEADERBOARDS_CartelKings_CollectRewards");
					uiImageReward.Visibility = UIElement.VisibilityType.Collapsed;
					uiTextBlockRewardValue.Text = string.Empty;
				}

				// Largest icon
				for(int leagueIndex = 0; leagueIndex < leagueImageList.Count; ++leagueIndex)
				{
					UIImage uiImage = leagueImageList[leagueIndex];
					uiImage.Scale = (leagueIndex == lbData.LeagueIndex) ? scaleCurrentLeagueIcon : scaleDefaultLeagueIcon;
				}

				// Show glow behind leage
				for(int leagueIndex = 0; leagueIndex < leagueGlowImageList.Count; ++leagueIndex)
				{
					UIImage uiImage = leagueGlowImageList[leagueIndex];
					uiImage.Visibility = (leagueIndex == lbData.LeagueIndex) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden;
				}

				// Shows the filled header grid in place of the placeholder.
				goSectionAvailable.SetActive(true);
				goSectionDisabled.SetActive(false);
			}
			else if(leagueIsActive)
			{
				uiTextBlockDisabled.Visibility = UIElement.VisibilityType.Visible;
			}
			
			// The rows are filled even when the header was not.
			yield return MenuController.Instance.StartCoroutine(PopulateWithPlayers_Async());
			asyncPopulateActive = false;
		}
		#endregion

		#region PopulateWithPlayers_Async
		IEnumerator PopulateWithPlayers_Async()
		{
			RemovePanels();

			MetaCartelLeague lbData = ProfileManager.Instance.LeagueCartel;
			if(lbData != null && lbData.Members != null)
			{
				// Placement decorations
				const int maxPersonalLeagues = 7;
				// Example: leagueSize 30 and movePlaces {3, 5} give promoteIndex 3, so zero-based
				// rows 0 to 2 (labels "1." to "3.") turn green. They also give demoteIndex 25, so
				// rows 25 to 29 (labels "26." to "30.") turn red.
				int promoteIndex = leagueInfo.movePlaces[0];
				int demoteIndex = leagueInfo.leagueSize - leagueInfo.movePlaces[1];

				for(int position = 0; position < lbData.Members.Count; ++position)
				{
					if(!asyncPopulateActive)
					{
						yield break;
					}
					MetaCartelLBSlot cartelData = lbData.Members[position];
					CartelPanel panel = CartelPanel.Create(uiStackPanel, cartelData, string.Format("{0}.", position+1));
					cartelPanels.Add(panel);

					// League 0 never gets demotion edges.
					if(lbData.LeagueIndex != 0 && position >= demoteIndex)
					{
						panel.PopulateAvatarEdge(colorAvatarEdgeDemote);
					}

					// League 6, the highest of the seven, never gets promotion edges. If both
					// ranges cover a row, the promote call comes second.
					if(lbData.LeagueIndex != maxPersonalLeagues-1 && position < promoteIndex)
					{
						panel.PopulateAvatarEdge(colorAvatarEdgePromote);
					}
					
					yield return Core.WaitForEndOfFrame;
					FocusOnLastGoodScroll();
				}
			}
		}
		#endregion

		#region CartelPanel
		/// <summary>
		/// One member-cartel row in the Cartel Kings list.
		/// </summary>
		class CartelPanel : CartelInfoPanel
		{
			MetaCartelLBSlot cartelData;
			
			#region Create
			public static CartelPanel Create(UIStackPanel uiParent, MetaCartelLBSlot cartelData, string position)
			{
				CartelPanel cartelPanel = new CartelPanel();
				cartelPanel.CreateAndBind(uiParent);
				cartelPanel.Populate(cartelData, position);
				return cartelPanel;
			}
			#endregion

			#region Populate
			public void Populate(MetaCartelLBSlot cartelData, string position)
			{
				this.cartelData = cartelData;

				// Membership text replaces <VALUE> with NumMembers and <MAX> with
				// cartelMaxMembers. This row passes no avatar item (null atlas, empty sprite).
				Populate(
					cartelData.CartelKey,
					cartelData.CartelName,
					MenuController.Instance.uiAtlases.atlasLeagueIcons,
					MenuMode_Helpers.GetCartelLeagueIconFromIndex_Small(cartelData.IconLeagueCartel),
				    TextManager.Msg("CARTEL_Info_Membership").Replace("<VALUE>", cartelData.NumMembers.ToString()).Replace("<MAX>", MetaConstsManager.metaConsts.cartelMaxMembers.ToString()),
					cartelData.CartelIcon,
					0,
					cartelData.Trophies,
					0,
					position,
					null,
					string.Empty,
					true,
					true);

				// The Top_Cartel overlay is added only while HaloCartel lies in the future.
				bool top = cartelData.HaloCartel.IsInTheFuture();
				if(top)
				{
					PopulateAvatarOverlay(MenuController.Instance.uiAtlases.atlasUIElementsHeist, "Top_Cartel");
				}
			}
			#endregion

			#region OnClick
			/// <summary>
			/// A cartel with no members does nothing when clicked; the base handler runs only when
			/// NumMembers is above zero.
			/// </summary>
			override protected void OnClick(UIControl uiControl)
			{
				if(cartelData.NumMembers > 0)
				{
					base.OnClick(uiControl);
				}
			}
			#endregion
		}
		#endregion
	}
	#endregion

	#region class PageCrimeLeague
	/// <summary>
	/// Personal-league version of the Cartel Kings page. It uses the same header, icon and edge
	/// rules, driven by LeaguePersonal. The rows are players, and their VIP display flips every
	/// five seconds.
	/// </summary>
	class PageCrimeLeague : PageBase
	{
		GameObject goSectionAvailable;
		GameObject goSectionDisabled;
		UIImage uiImageReward;
		List<UIImage> leagueImageList = new List<UIImage>();
		List<UIImage> leagueGlowImageList = new List<UIImage>();
		UITextBlock uiTextBlockName;
		UITextBlock uiTextBlockTime;
		UITextBlock uiTextBlockRewardPrompt;
		UITextBlock uiTextBlockRewardValue;
		UITextBlock uiTextBlockDisabled;
		UIScrollViewer uiScrollViewer;
		UIStackPanel uiStackPanel;
		List<PlayerPanel> playerPanels = new List<PlayerPanel>();
		bool populated;
		bool asyncPopulateActive;
		Vector2 lastGoodScrollPos = Vector2.zero;
		bool leagueIsActive;
		CrimeLeagueManager.Info leagueInfo;
		CrimeLeagueManager.Info nextLeagueInfo;
		static bool populateNow = false;
		float toggleTimer;
		bool toggleVip;

		static readonly Vector2 scaleCurrentLeagueIcon = new Vector2(1.0f, 1.0f);
		static readonly Vector2 scaleDefaultLeagueIcon = new Vector2(0.8f, 0.8f);

		static readonly Color colorAvatarEdgePromote = new Color32(37, 173, 96, 255);
		static readonly Color colorAvatarEdgeDemote = new Color32(192, 57, 43, 255);

		#region Bind
		public override void Bind(MenuMode_Leaderboards parentObject, GameObject goParent)
		{
			base.Bind(parentObject, goParent);

			goSectionAvailable = goParent.FindInChildren("Grid: Available");
			goSectionDisabled = goParent.FindInChildren("Grid: Disabled");
			uiImageReward = goParent.FindInChildren<UIImage>("Image: Reward");
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 0"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 1"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 2"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 3"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 4"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 5"));
			leagueImageList.Add(goParent.FindInChildren<UIImage>("Image: League 6"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 0"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 1"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 2"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 3"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 4"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 5"));
			leagueGlowImageList.Add(goParent.FindInChildren<UIImage>("Image: League Glow 6"));
			uiTextBlockName = goParent.FindInChildren<UITextBlock>("TextBlock: Name");
			uiTextBlockTime = goParent.FindInChildren<UITextBlock>("TextBlock: Time");
			uiTextBlockRewardPrompt = goParent.FindInChildren<UITextBlock>("TextBlock: Reward Prompt");
			uiTextBlockRewardValue = goParent.FindInChildren<UITextBlock>("TextBlock: Reward Value");
			uiTextBlockDisabled = goParent.FindInChildren<UITextBlock>("TextBlock: Disabled");

			uiScrollViewer = goParent.FindInChildren<UIScrollViewer>("ScrollViewer");
			uiStackPanel = goParent.FindInChildren<UIStackPanel>("StackPanel");
		}
		#endregion

		#region Populate
		/// <summary>
		/// Picks the active league, else the previous one, as in the Cartel Kings page, and resets
		/// the header to the Disabled grid until data arrives.
		/// </summary>
		public override void Populate()
		{
			base.Populate();

			populateNow = false;

			leagueInfo = CrimeLeagueManager.Instance.GetActive();
			leagueIsActive = (leagueInfo != null);
			if(leagueInfo == null)
			{
				leagueInfo = CrimeLeagueManager.Instance.GetPrevious();
			}
			nextLeagueInfo = CrimeLeagueManager.Instance.GetNext();

			if(leagueInfo != null)
			{
				uiTextBlockName.Text = TextManager.Msg(leagueInfo.name);
				goSectionAvailable.SetActive(false);
				goSectionDisabled.SetActive(true);
				uiTextBlockDisabled.Visibility = UIElement.VisibilityType.Hidden;
			}
		}
		#endregion

		#region OnGainFocus
		/// <summary>
		/// Stale-cache check against the Crime League timestamp and hour limit; a fetch fills
		/// LeaguePersonal.
		/// </summary>
		public override void OnGainFocus()
		{
			base.OnGainFocus();
			if(!populated)
			{
				populated = true;

				TimeSpan lastFetchElapsed = (DateTime.Now - LeaderboardUIManager.Instance.lastServerFetch_CrimeLeague);
				if(lastFetchElapsed.TotalHours > MetaConstsManager.metaConsts.leaderboardsValidHours_CrimeLeague)
				{
					ProfileManager.Instance.RequestPersonalLeague((errorOccurred) =>
					{
						if(!errorOccurred)
						{
							if(ProfileManager.Instance.LeaguePersonal != null)
							{
								LeaderboardUIManager.Instance.lastServerFetch_CrimeLeague = DateTime.Now;
							}
							populateNow = true;
						}
						else
						{
							ServerErrorHandler.ProcessServerError();
						}
					});
				}
				else
				{
					populateNow = true;
				}
			}
		}
		#endregion

		#region Update
		/// <summary>
		/// Combines the VIP flip of the leaderboard pages with the league countdown; reaching the
		/// next league's start clears the rows and reruns Populate.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if(populateNow)
			{
				populateNow = false;
				MenuController.Instance.StartCoroutine(Populate_Async());
			}

			toggleTimer += Time.deltaTime;
			if(toggleTimer > 5.0f)
			{
				toggleTimer = 0.0f;

				toggleVip = !toggleVip;

				foreach(var playerPanel in playerPanels)
				{
					playerPanel.ToggleRespectVIP(toggleVip);
				}
			}

			if(leagueInfo != null)
			{
				TimeSpan remainingTime = leagueInfo.EndDate().SpanToServer();
				if(remainingTime.TotalSeconds > 0.0)
				{
					uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeRemaining").Replace("<VALUE>", MenuMode_Helpers.FormatTime(remainingTime));
				}
				else if(nextLeagueInfo != null)
				{
					TimeSpan remainingTimeUntilNext = nextLeagueInfo.StartDate().SpanToServer();
					if(remainingTimeUntilNext.TotalSeconds > 0.0)
					{
						uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeToNext").Replace("<VALUE>", MenuMode_Helpers.FormatTime(remainingTimeUntilNext));
					}
					else
					{
						RemovePanels();
						Populate();
					}
				}
				else
				{
					uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeFinished");
				}
			}

		}
		#endregion

		#region CleanUp
		public override void CleanUp()
		{
			base.CleanUp();

			asyncPopulateActive = false;
			lastGoodScrollPos = uiScrollViewer.ScrollPosition;

			RemovePanels();

			populated = false;
		}
		#endregion

		#region FocusOnLastGoodScroll
		void FocusOnLastGoodScroll()
		{
			uiScrollViewer.ScrollPosition = lastGoodScrollPos;
			uiScrollViewer.SetTargetPosition(lastGoodScrollPos, true);
			uiScrollViewer.SetFocusPosition(lastGoodScrollPos);
		}
		#endregion

		#region RemovePanels
		void RemovePanels()
		{
			foreach(var playerPanel in playerPanels)
			{
				playerPanel.CleanUp();
			}
			playerPanels.Clear();
			uiStackPanel.DestroyChildElements();
		}
		#endregion

		#region Populate_Async
		/// <summary>
		/// The header needs LeaguePersonal with a non-negative LeagueIndex; otherwise a running
		/// league only reveals the Disabled message.
		/// </summary>
		IEnumerator Populate_Async()
		{
			asyncPopulateActive = true;
			
			MetaPersonalLeague lbData = ProfileManager.Instance.LeaguePersonal;
			if(lbData != null && lbData.LeagueIndex >= 0)
			{
				bool onGoing = leagueInfo.EndDate().IsInTheFuture();
				if(onGoing)
				{
					// Ongoing
					string leagueName = TextManager.Msg(string.Format("LEADERBOARDS_LeagueName_{0}", lbData.LeagueIndex));
					uiTextBlockRewardPrompt.Text = TextManager.Msg("LEADERBOARDS_CrimeLeague_Reward").Replace("<LEAGUE>", leagueName);
					PopulateRewardIconAndValue(leagueInfo.rewards[lbData.LeagueIndex], uiImageReward, uiTextBlockRewardValue);
				}
				else
				{
					// Collect
					uiTextBlockRewardPrompt.Text = TextManager.Msg("LEADERBOARDS_CrimeLeague_CollectRewards");
					uiImageReward.Visibility = UIElement.VisibilityType.Collapsed;
					uiTextBlockRewardValue.Text = string.Empty;
				}

				// Largest icon
				for(int leagueIndex = 0; leagueIndex < leagueImageList.Count; ++leagueIndex)
				{
					UIImage uiImage = leagueImageList[leagueIndex];
					uiImage.Scale = (leagueIndex == lbData.LeagueIndex) ? scaleCurrentLeagueIcon : scaleDefaultLeagueIcon;
				}

				// Show glow behind leage
				for(int leagueIndex = 0; leagueIndex < leagueGlowImageList.Count; ++leagueIndex)
				{
					UIImage uiImage = leagueGlowImageList[leagueIndex];
					uiImage.Visibility = (leagueIndex == lbData.LeagueIndex) ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden;
				}

				goSectionAvailable.SetActive(true);
				goSectionDisabled.SetActive(false);
			}
			else if(leagueIsActive)
			{
				uiTextBlockDisabled.Visibility = UIElement.VisibilityType.Visible;
			}
			
			yield return MenuController.Instance.StartCoroutine(PopulateWithPlayers_Async());
			asyncPopulateActive = false;
		}
		#endregion

		#region PopulateWithPlayers_Async
		IEnumerator PopulateWithPlayers_Async()
		{
			RemovePanels();

			MetaPersonalLeague lbData = ProfileManager.Instance.LeaguePersonal;
			if(lbData != null && lbData.Members != null)
			{
				// Placement decorations
				const int maxPersonalLeagues = 7;
				// Same promote and demote ranges as the Cartel Kings page, computed from this
				// league's movePlaces and leagueSize.
				int promoteIndex = leagueInfo.movePlaces[0];
				int demoteIndex = leagueInfo.leagueSize - leagueInfo.movePlaces[1];

				for(int position = 0; position < lbData.Members.Count; ++position)
				{
					if(!asyncPopulateActive)
					{
						yield break;
					}
					MetaPersonalLBSlot playerData = lbData.Members[position];
					PlayerPanel panel = PlayerPanel.Create(uiStackPanel, playerData, string.Format("{0}.", position+1));
					playerPanels.Add(panel);

					if(lbData.LeagueIndex != 0 && position >= demoteIndex)
					{
						panel.PopulateAvatarEdge(colorAvatarEdgeDemote);
					}

					if(lbData.LeagueIndex != maxPersonalLeagues-1 && position < promoteIndex)
					{
						panel.PopulateAvatarEdge(colorAvatarEdgePromote);
					}

					yield return Core.WaitForEndOfFrame;
					FocusOnLastGoodScroll();
				}
			}
		}
		#endregion

		#region PlayerPanel
		/// <summary>
		/// One player row in the crime league list.
		/// </summary>
		class PlayerPanel : PlayerInfoPanel
		{
			MetaPersonalLBSlot playerData;
			
			#region Create
			public static PlayerPanel Create(UIStackPanel uiParent, MetaPersonalLBSlot playerData, string position)
			{
				PlayerPanel playerPanel = new PlayerPanel();
				playerPanel.CreateAndBind(uiParent);
				playerPanel.Populate(playerData, position);
				return playerPanel;
			}
			#endregion

			#region Populate
			public void Populate(MetaPersonalLBSlot playerData, string position)
			{
				this.playerData = playerData;
				// Unlike the other player rows, this one passes no league icon (null atlas, empty
				// sprite). The last argument is false only for the player's own row.
				Populate(
					playerData.Name,
					null,
					string.Empty,
					playerData.CartelName,
					MenuController.Instance.uiAtlases.atlasCartelIcons,
					MenuMode_Helpers.GetCartelIconFromIndex(playerData.CartelIcon),
					playerData.XP,
					playerData.Trophies,
					playerData.ProfileID,
					playerData.FaceBookID,
					playerData.VIPTokens,
					playerData.HeadExternalID,
					position,
					playerData.ProfileID != ProfileManager.Instance.GetAnalID());

				bool top = playerData.HaloPersonal.IsInTheFuture();
				if(top)
				{
					PopulateAvatarOverlay(MenuController.Instance.uiAtlases.atlasUIElementsHeist, "Top_Player");
				}
			}
			#endregion

			#region OnClickMenu
			override protected void OnClickMenu(UIControl uiControl)
			{
				MenuMode_ProfileExternal.ShowProfileForPlayer(playerData.ProfileID);
			}
			#endregion
		}
		#endregion
	}
	#endregion

	#region class PageTopCartels
	/// <summary>
	/// Cartel leaderboard from LBCartel: the top entries, an around-us block, and the current
	/// tournament's name, countdown and three reward slots.
	/// </summary>
	class PageTopCartels : PageBase
	{
		UITextBlock uiTextBlockName;
		UITextBlock uiTextBlockTime;
		/// <summary>
		/// Index 0 to 2 matches "Grid: Reward 1" to "Grid: Reward 3".
		/// </summary>
		List<UIImage> listUIImageRewards = new List<UIImage>();
		List<UITextBlock> listUITextBlockRewards = new List<UITextBlock>();
		UIScrollViewer uiScrollViewer;
		UIStackPanel uiStackPanel;
		List<CartelPanel> cartelPanels = new List<CartelPanel>();
		bool populated;
		bool asyncPopulateActive;
		Vector2 lastGoodScrollPos = Vector2.zero;
		/// <summary>
		/// The tournament shown (active, else previous) and the next one, used by the countdown.
		/// </summary>
		CartelTournamentManager.Info leagueInfo;
		CartelTournamentManager.Info nextLeagueInfo;
		static bool populateNow;

		static readonly int spacerAroundUs = 80;

		#region Bind
		public override void Bind(MenuMode_Leaderboards parentObject, GameObject goParent)
		{
			base.Bind(parentObject, goParent);

			uiTextBlockName = goParent.FindInChildren<UITextBlock>("TextBlock: Name");
			uiTextBlockTime = goParent.FindInChildren<UITextBlock>("TextBlock: Time");
			UIGrid uiGridReward = goParent.FindInChildren<UIGrid>("Grid: Reward 1");
			listUIImageRewards.Add(uiGridReward.FindInChildren<UIImage>("Image: Reward Type"));
			listUITextBlockRewards.Add(uiGridReward.FindInChildren<UITextBlock>("TextBlock: Reward Value"));
			uiGridReward = goParent.FindInChildren<UIGrid>("Grid: Reward 2");
			listUIImageRewards.Add(uiGridReward.FindInChildren<UIImage>("Image: Reward Type"));
			listUITextBlockRewards.Add(uiGridReward.FindInChildren<UITextBlock>("TextBlock: Reward Value"));
			uiGridReward = goParent.FindInChildren<UIGrid>("Grid: Reward 3");
			listUIImageRewards.Add(uiGridReward.FindInChildren<UIImage>("Image: Reward Type"));
			listUITextBlockRewards.Add(uiGridReward.FindInChildren<UITextBlock>("TextBlock: Reward Value"));

			uiScrollViewer = goParent.FindInChildren<UIScrollViewer>("ScrollViewer");
			uiStackPanel = goParent.FindInChildren<UIStackPanel>("StackPanel");
		}
		#endregion

		#region Populate
		/// <summary>
		/// Fills the name and the three reward slots from rewards[0] to rewards[2], so a tournament
		/// needs at least three reward entries. This page keeps no active flag; a previous
		/// tournament is shown the same way.
		/// </summary>
		public override void Populate()
		{
			base.Populate();
			
			populateNow = false;

			leagueInfo = CartelTournamentManager.Instance.GetActive();
			if(leagueInfo == null)
			{
				leagueInfo = CartelTournamentManager.Instance.GetPrevious();
			}
			nextLeagueInfo = CartelTournamentManager.Instance.GetNext();

			if(leagueInfo != null)
			{
				uiTextBlockName.Text = TextManager.Msg(leagueInfo.name);

				for(int itemIndex = 0; itemIndex < 3; ++itemIndex)
				{
					UIImage uiImageReward = listUIImageRewards[itemIndex];
					UITextBlock uiTextBlockRewardValue = listUITextBlockRewards[itemIndex];
					PopulateRewardIconAndValue(leagueInfo.rewards[itemIndex], uiImageReward, uiTextBlockRewardValue);
				}
			}
		}
		#endregion

		#region OnGainFocus
		/// <summary>
		/// Stale-cache check against the Top Cartels timestamp and hour limit; a fetch fills
		/// LBCartel.
		/// </summary>
		public override void OnGainFocus()
		{
			base.OnGainFocus();
			if(!populated)
			{
				populated = true;

				TimeSpan lastFetchElapsed = (DateTime.Now - LeaderboardUIManager.Instance.lastServerFetch_TopCartels);
				if(lastFetchElapsed.TotalHours > MetaConstsManager.metaConsts.leaderboardsValidHours_TopCartels)
				{
					ProfileManager.Instance.RequestCartelLB((errorOccurred) =>
					{
						if(!errorOccurred)
						{
							if(ProfileManager.Instance.LBCartel != null)
							{
								LeaderboardUIManager.Instance.lastServerFetch_TopCartels = DateTime.Now;
							}
							populateNow = true;
						}
						else
						{
							ServerErrorHandler.ProcessServerError();
						}
					});
				}
				else
				{
					populateNow = true;
				}
			}
		}
		#endregion

		#region Populate_Async
		IEnumerator Populate_Async()
		{
			asyncPopulateActive = true;
			yield return MenuController.Instance.StartCoroutine(PopulateWithCartels_Async());
			asyncPopulateActive = false;
		}
		#endregion

		#region PopulateWithCartels_Async
		IEnumerator PopulateWithCartels_Async()
		{
			RemovePanels();
			MetaCartelLB lbData = ProfileManager.Instance.LBCartel;
			if(lbData != null && lbData.Top50 != null)
			{
				for(int position = 0; position < lbData.Top50.Count(); ++position)
				{
					if(!asyncPopulateActive)
					{
						yield break;
					}
					MetaCartelLBSlot cartelData = lbData.Top50[position];
					// The rank goes in as an int, and the row decides its own label.
					CartelPanel panel = CartelPanel.Create(uiStackPanel, cartelData, position+1);
					cartelPanels.Add(panel);

					yield return Core.WaitForEndOfFrame;
					FocusOnLastGoodScroll();
				}

				if(lbData.AroundUs != null && lbData.OurPosition >= lbData.Top50.Count())
				{
					for(int position = 0; position < lbData.AroundUs.Count(); ++position)
					{
						if(!asyncPopulateActive)
						{
							yield break;
						}
						MetaCartelLBSlot cartelData = lbData.AroundUs[position];
						// Same numbering as the player boards: OurPosition 120 gives 119 for the
						// first around-us row.
						CartelPanel panel = CartelPanel.Create(uiStackPanel, cartelData, lbData.OurPosition + position - 1);
						if(position == 0)
						{
							panel.AddSpacerAbove(spacerAroundUs);
						}
						cartelPanels.Add(panel);
						yield return Core.WaitForEndOfFrame;
						FocusOnLastGoodScroll();
					}
				}
			}
		}
		#endregion

		#region Update
		/// <summary>
		/// Starts a pending fill and runs the tournament countdown, with the same rules as the
		/// league pages.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if(populateNow)
			{
				populateNow = false;
				MenuController.Instance.StartCoroutine(Populate_Async());
			}

			if(leagueInfo != null)
			{
				TimeSpan remainingTime = leagueInfo.EndDate().SpanToServer();
				if(remainingTime.TotalSeconds > 0.0)
				{
					uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeRemaining").Replace("<VALUE>", MenuMode_Helpers.FormatTime(remainingTime));
				}
				else if(nextLeagueInfo != null)
				{
					TimeSpan remainingTimeUntilNext = nextLeagueInfo.StartDate().SpanToServer();
					if(remainingTimeUntilNext.TotalSeconds > 0.0)
					{
						uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeToNext").Replace("<VALUE>", MenuMode_Helpers.FormatTime(remainingTimeUntilNext));
					}
					else
					{
						RemovePanels();
						Populate();
					}
				}
				else
				{
					uiTextBlockTime.Text = TextManager.Msg("LEADERBOARDS_TimeFinished");
				}
			}
		}
		#endregion

		#region CleanUp
		public override void CleanUp()
		{
			base.CleanUp();

			asyncPopulateActive = false;
			lastGoodScrollPos = uiScrollViewer.ScrollPosition;

			RemovePanels();

			populated = false;
		}
		#endregion

		#region FocusOnLastGoodScroll
		void FocusOnLastGoodScroll()
		{
			uiScrollViewer.ScrollPosition = lastGoodScrollPos;
			uiScrollViewer.SetTargetPosition(lastGoodScrollPos, true);
			uiScrollViewer.SetFocusPosition(lastGoodScrollPos);
		}
		#endregion

		#region RemovePanels
		void RemovePanels()
		{
			cartelPanels.Clear();
			uiStackPanel.DestroyChildElements();
		}
		#endregion

		#region CartelPanel
		class CartelPanel : CartelInfoPanel
		{
			MetaCartelLBSlot cartelData;

			#region Create
			public static CartelPanel Create(UIStackPanel uiParent, MetaCartelLBSlot cartelData, int position)
			{
				CartelPanel cartelPanel = new CartelPanel();
				cartelPanel.CreateAndBind(uiParent);
				cartelPanel.Populate(cartelData, position);
				return cartelPanel;
			}
			#endregion

			#region Populate
			/// <summary>
			/// Ranks 1 to 3 get no number label but a large league sprite: 1 uses
			/// LeagueTopCartelLarge_2, 2 uses _1 and 3 uses _0. Rank 4 and above show "4." and so
			/// on, with no avatar item.
			/// </summary>
			public void Populate(MetaCartelLBSlot cartelData, int position)
			{
				this.cartelData = cartelData;
				
				string colonPosition = (position > 3) ? string.Format("{0}.", position) : string.Empty;
				UIAtlas uiAtlasAvatarItem = (position > 3) ? null : MenuController.Instance.uiAtlases.atlasLeagueIcons;
				string strAvatarItem = (position > 3) ? null : string.Format("LeagueTopCartelLarge_{0}", 3-position);
				Populate(
					cartelData.CartelKey,
					cartelData.CartelName,
					MenuController.Instance.uiAtlases.atlasLeagueIcons,
					MenuMode_Helpers.GetCartelLeagueIconFromIndex_Small(cartelData.IconLeagueCartel),
				    TextManager.Msg("CARTEL_Info_Membership").Replace("<VALUE>", cartelData.NumMembers.ToString()).Replace("<MAX>", MetaConstsManager.metaConsts.cartelMaxMembers.ToString()),
					cartelData.CartelIcon,
					0,
					cartelData.Trophies,
					0,
					colonPosition,
					uiAtlasAvatarItem,
					strAvatarItem,
					true,
					true);

				bool top = cartelData.HaloCartel.IsInTheFuture();
				if(top)
				{
					PopulateAvatarOverlay(MenuController.Instance.uiAtlases.atlasUIElementsHeist, "Top_Cartel");
				}
			}
			#endregion

			#region OnClick
			override protected void OnClick(UIControl uiControl)
			{
				if(cartelData.NumMembers > 0)
				{
					base.OnClick(uiControl);
				}
			}	
			#endregion
		}
		#endregion
	}
	#endregion

	#region class PageHighestRank
	/// <summary>
	/// Same as the Best Criminals page, but it reads LBRank with its own timestamp and hour limit.
	/// </summary>
	class PageHighestRank : PageBase
	{
		UIScrollViewer uiScrollViewer;
		UIStackPanel uiStackPanel;
		List<PlayerPanel> playerPanels = new List<PlayerPanel>();
		bool populated;
		bool asyncPopulateActive;
		Vector2 lastGoodScrollPos = Vector2.zero;
		float toggleTimer;
		bool toggleVip;

		static readonly int spacerAroundUs = 80;

		#region Bind
		public override void Bind(MenuMode_Leaderboards parentObject, GameObject goParent)
		{
			base.Bind(parentObject, goParent);

			uiScrollViewer = goParent.FindInChildren<UIScrollViewer>("ScrollViewer");
			uiStackPanel = goParent.FindInChildren<UIStackPanel>("StackPanel");
		}
		#endregion

		#region Populate
		public override void Populate()
		{
			base.Populate();
			
			populateNow = false;
		}
		#endregion

		#region OnGainFocus
		public override void OnGainFocus()
		{
			base.OnGainFocus();
			if(!populated)
			{
				populated = true;

				TimeSpan lastFetchElapsed = (DateTime.Now - LeaderboardUIManager.Instance.lastServerFetch_HighestRank);
				if(lastFetchElapsed.TotalHours > MetaConstsManager.metaConsts.leaderboardsValidHours_HighestRank)
				{
					ProfileManager.Instance.RequestRankLB((errorOccurred) =>
					{
						if(!errorOccurred)
						{
							if(ProfileManager.Instance.LBRank != null)
							{
								LeaderboardUIManager.Instance.lastServerFetch_HighestRank = DateTime.Now;
							}
							populateNow = true;
						}
						else
						{
							ServerErrorHandler.ProcessServerError();
						}
					});
				}
				else
				{
					populateNow = true;
				}
			}
		}
		#endregion

		/// <summary>
		/// Static and shared by this page class; set on focus or by the reply, and consumed by
		/// Update.
		/// </summary>
		static bool populateNow;

		#region Populate_Async
		IEnumerator Populate_Async()
		{
			asyncPopulateActive = true;
			yield return MenuController.Instance.StartCoroutine(PopulateWithPlayers_Async());
			asyncPopulateActive = false;
		}
		#endregion

		#region PopulateWithPlayers_Async
		IEnumerator PopulateWithPlayers_Async()
		{
			RemovePanels();
			MetaPersonalLB lbData = ProfileManager.Instance.LBRank;
			if(lbData != null && lbData.Top50 != null)
			{
				for(int position = 0; position < lbData.Top50.Count(); ++position)
				{
					if(!asyncPopulateActive)
					{
						yield break;
					}
					MetaPersonalLBSlot playerData = lbData.Top50[position];
					PlayerPanel panel = PlayerPanel.Create(uiStackPanel, playerData, string.Format("{0}.", position+1));
					playerPanels.Add(panel);
					yield return Core.WaitForEndOfFrame;
					FocusOnLastGoodScroll();
				}

				if(lbData.AroundUs != null && lbData.OurPosition >= lbData.Top50.Count())
				{
					for(int position = 0; position < lbData.AroundUs.Count(); ++position)
					{
						if(!asyncPopulateActive)
						{
							yield break;
						}
						MetaPersonalLBSlot playerData = lbData.AroundUs[position];
						// OurPosition 120 gives "119." for the first around-us row.
						PlayerPanel panel = PlayerPanel.Create(uiStackPanel, playerData, string.Format("{0}.", lbData.OurPosition + position -1));
						if(position == 0)
						{
							panel.AddSpacerAbove(spacerAroundUs);
						}
						playerPanels.Add(panel);
						yield return Core.WaitForEndOfFrame;
						FocusOnLastGoodScroll();
					}
				}
			}
		}
		#endregion

		#region Update
		/// <summary>
		/// Starts a pending fill and flips the VIP display on every row every five seconds.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if(populateNow)
			{
				populateNow = false;
				MenuController.Instance.StartCoroutine(Populate_Async());
			}

			toggleTimer += Time.deltaTime;
			if(toggleTimer > 5.0f)
			{
				toggleTimer = 0.0f;

				toggleVip = !toggleVip;

				foreach(var playerPanel in playerPanels)
				{
					playerPanel.ToggleRespectVIP(toggleVip);
				}
			}
		}
		#endregion

		#region CleanUp
		public override void CleanUp()
		{
			base.CleanUp();

			asyncPopulateActive = false;
			lastGoodScrollPos = uiScrollViewer.ScrollPosition;

			RemovePanels();

			populated = false;
		}
		#endregion

		#region FocusOnLastGoodScroll
		void FocusOnLastGoodScroll()
		{
			uiScrollViewer.ScrollPosition = lastGoodScrollPos;
			uiScrollViewer.SetTargetPosition(lastGoodScrollPos, true);
			uiScrollViewer.SetFocusPosition(lastGoodScrollPos);
		}
		#endregion

		#region RemovePanels
		void RemovePanels()
		{
			foreach(var playerPanel in playerPanels)
			{
				playerPanel.CleanUp();
			}
			playerPanels.Clear();
			uiStackPanel.DestroyChildElements();
		}
		#endregion

		#region PlayerPanel
		class PlayerPanel : PlayerInfoPanel
		{
			MetaPersonalLBSlot playerData;
			
			#region Create
			public static PlayerPanel Create(UIStackPanel uiParent, MetaPersonalLBSlot playerData, string position)
			{
				PlayerPanel playerPanel = new PlayerPanel();
				playerPanel.CreateAndBind(uiParent);
				playerPanel.Populate(playerData, position);
				return playerPanel;
			}
			#endregion

			#region Populate
			public void Populate(MetaPersonalLBSlot playerData, string position)
			{
				this.playerData = playerData;
				
				Populate(
					playerData.Name,
					MenuController.Instance.uiAtlases.atlasLeagueIcons,
					MenuMode_Helpers.GetPlayerLeagueIconFromIndex_Small(playerData.IconLeaguePersonal),
					playerData.CartelName,
					MenuController.Instance.uiAtlases.atlasCartelIcons,
					MenuMode_Helpers.GetCartelIconFromIndex(playerData.CartelIcon),
					playerData.XP,
					playerData.Trophies,
					playerData.ProfileID,
					playerData.FaceBookID,
					playerData.VIPTokens,
					playerData.HeadExternalID,
					position,
					playerData.ProfileID != ProfileManager.Instance.GetAnalID());

				bool top = playerData.HaloPersonal.IsInTheFuture();
				if(top)
				{
					PopulateAvatarOverlay(MenuController.Instance.uiAtlases.atlasUIElementsHeist, "Top_Player");
				}
			}
			#endregion

			#region OnClickMenu
			override protected void OnClickMenu(UIControl uiControl)
			{
				MenuMode_ProfileExternal.ShowProfileForPlayer(playerData.ProfileID);
			}
			#endregion
		}
		#endregion
	}
	#endregion

	#region class PageHallOfFame

	/// <summary>
	/// Builds a list of headings and text items from meta constants on first focus, with no server
	/// request and no coroutine.
	/// </summary>
	class PageHallOfFame : PageBase
	{
		UIStackPanel uiStackPanel;

		bool populated;

		public override void Bind(MenuMode_Leaderboards parentObject, GameObject goParent)
		{
			base.Bind(parentObject, goParent);

			uiStackPanel = goParent.FindInChildren<UIStackPanel>("StackPanel");
		}

		/// <summary>
		/// Reads a hex colour: "FF8000" gives r 1, g 128/255 ≈ 0.5, b 0. Alpha always comes from
		/// the fallback. Only the low 24 bits are used, so two extra leading digits are ignored.
		/// Text that fails to parse, including more than eight digits, which overflows uint,
		/// returns the fallback unchanged because the channels are set only after Parse succeeds.
		/// </summary>
		Color ExtractRGB(string cString, Color fallback)
		{
			Color CC = fallback;

			try {
				uint valu = uint.Parse(cString, System.Globalization.NumberStyles.HexNumber);
				CC.r = (float)(valu >> 16 & (uint)byte.MaxValue) / (float)byte.MaxValue;
				CC.g = (float)(valu >> 8 & (uint)byte.MaxValue) / (float)byte.MaxValue;
				CC.b = (float)(valu & (uint)byte.MaxValue) / (float)byte.MaxValue;
			} catch {}

			return CC;
		}

		/// <summary>
		/// Entries are "code:number:colour...". "E" adds a title and content item, with colours for
		/// the title and content; "H" adds a heading, with colours for the border, text and bottom
		/// border. Any other code is ignored, and items are added in array order. populated keeps
		/// the list from being built twice until CleanUp.
		/// </summary>
		public override void OnGainFocus()
		{
			base.OnGainFocus();
			if (!populated) {
				populated = true;

				string[] HOF_content = MetaConstsManager.metaConsts.leaderboardsHOF_Content;
				foreach (string all in HOF_content) {

					string[] clip = all.Split (':');
					// Skips entries without a colon and entries whose code is longer than one
					// character.
					if (clip.Length > 1 && clip[0].Length == 1) {
						if (clip[0] == "E") {
							// Any exception, such as a number that isn't numeric, skips only this
							// entry and the loop goes on.
							try {
								int header_Num = Convert.ToInt32 (clip [1]);
								string textTitle = string.Format ("LEADERBOARDS_HallOfFrame_Title_{0}", header_Num);
								string textContent = string.Format ("LEADERBOARDS_HallOfFrame_Content_{0}", header_Num);

								Color titleClr =  clip.Length >2 ? ExtractRGB(clip[2],Color.white) : Color.white;
								Color contentClr = clip.Length >3 ? ExtractRGB(clip[3],Color.white) : Color.white;

								// The item is added only if both its title and content texts
								// exist.
								if(TextManager.GetHasMessage(textTitle) && TextManager.GetHasMessage(textContent))
								{
									GameObject newItem = UnityEngine.Object.Instantiate(MenuController.Instance.uiPrefabs.prefabLeaderboardHallOfFameItem) as GameObject;
									if(newItem != null)
									{
										UITextBlock titleBlock = newItem.FindInChildren<UITextBlock>("TextBlock: Title");
										titleBlock.Text = TextManager.Msg(textTitle);
										titleBlock.FontColour = titleClr;
										
										UISystemText contentText = newItem.FindInChildren<UISystemText>("SystemText: Content");
										contentText.Text = TextManager.Msg(textContent);
										contentText.FontColour = contentClr;

										uiStackPanel.AddChild(newItem.GetComponent<UIElement>());
									}
								}
							} catch{}
						} else if (clip[0] == "H") {
							try {
								int header_Num = Convert.ToInt32 (clip [1]);
								string textTitle = string.Format ("LEADERBOARDS_HallOfFame_Heading_{0}", header_Num);
								
								// With only "H:2" given, the heading gets a black border, white
								// text and a black bottom border.
								Color border_Clr =  clip.Length >2 ? ExtractRGB(clip[2],Color.black) : Color.black;
								Color text_Clr = clip.Length >3 ? ExtractRGB(clip[3],Color.white) : Color.white;
								Color bottom_Clr = clip.Length >4 ? ExtractRGB(clip[4],Color.black) : Color.black;

								// A heading whose text is missing adds nothing.
								if(TextManager.GetHasMessage(textTitle))
								{
									GameObject newItem = UnityEngine.Object.Instantiate(MenuController.Instance.uiPrefabs.prefabJobListHeading) as GameObject;
									if(newItem != null)
									{
										UIBorder uiBo = newItem.FindInChildren<UIBorder>("Border");
										uiBo.Colour = border_Clr;
										uiBo = newItem.FindInChildren<UIBorder>("Border:Bottom");
										uiBo.Colour = bottom_Clr;


										UITextBlock titleBlock = newItem.FindInChildren<UITextBlock>("TextBlock");
										titleBlock.Text = TextManager.Msg(textTitle);
										titleBlock.FontColour = text_Clr;
										
										uiStackPanel.AddChild(newItem.GetComponent<UIElement>());
									}
								}
							} catch{}
						}
					}
				}
			}
		}

		/// <summary>
		/// Destroys the built items and clears populated, so the next focus rebuilds the list from
		/// the current meta constants.
		/// </summary>
		public override void CleanUp()
		{
			base.CleanUp();

			RemovePanels();

			populated = false;
		}
		
		void RemovePanels()
		{
			uiStackPanel.DestroyChildElements();
		}
	}

	#endregion

	#region enum ActiveTab
	/// <summary>
	/// These values are also the tab button IDs given to AddTabButton, the indices used with
	/// SetTabButtonVisibility and the int stored in prefs, so renumbering them changes all three.
	/// </summary>
	public enum ActiveTab
	{
		TopCartels = 0,
		CartelKings = 1,
		BestCriminals = 2,
		CrimeLeague = 3,
		HighestRank = 4,
		HallOfFame = 5,
	}
	#endregion

	#region Variables

	/// <summary>
	/// The scene name used to find the root node, camera and UI root, and returned by
	/// DoEnumerateScenes.
	/// </summary>
	public static readonly string modeScene = "MenuScene_Leaderboards";

	UIGrid uiGridMainRoot;
	/// <summary>
	/// Badge on the Hall Of Fame tab; Update shows it when LeaderboardUIManager reports a pending
	/// notice.
	/// </summary>
	NotificationIcon notificationIconHallOfFame;

	#region Wrap Buttons
	UIScrollViewer uiScrollViewerButtons;
	UIStackPanel uiStackPanelButtons;
	XUITabBar uiTabBar = new XUITabBar();
	#endregion

	#region Pages
	/// <summary>
	/// Page content viewer. Each page is one RenderSize.width wide, so page index n starts at x = n
	/// × width.
	/// </summary>
	UIScrollViewer uiScrollViewer;
	XUIProgressBar progressBarOverall = new XUIProgressBar();
	UITextBlock uiTextBlockOverall;

	PageTopCartels pageTopCartels = new PageTopCartels();

	PageCartelKings pageCartelKings = new PageCartelKings();

	PageBestCriminals pageBestCriminals = new PageBestCriminals();

	PageCrimeLeague pageCrimeLeague = new PageCrimeLeague();

	PageHighestRank pageHighestRank = new PageHighestRank();

	PageHallOfFame pageHallOfFame = new PageHallOfFame();

	#endregion
	
	#region Data

	/// <summary>
	/// The board in view, or the preferred one before first focus; it is saved to prefs whenever it
	/// changes.
	/// </summary>
	ActiveTab activeTab;
	/// <summary>
	/// The only page that gets Update calls; Populate sets it to null so the first frame sets focus
	/// again.
	/// </summary>
	PageBase activePage;

	#region PageTable
	/// <summary>
	/// Holds all six pages whether enabled or not.
	/// </summary>
	Dictionary<ActiveTab, PageBase> pageTable = new Dictionary<ActiveTab, PageBase>();
	/// <summary>
	/// Rebuilt by Populate to cover only enabled boards: with Cartel Kings off, Top Cartels is
	/// index 0 and Best Criminals index 1.
	/// </summary>
	Dictionary<ActiveTab, int> activeTabToPageIndex = new Dictionary<ActiveTab, int>();
	Dictionary<int, ActiveTab> pageIndexToActiveTab = new Dictionary<int, ActiveTab>();
	/// <summary>
	/// -1 means no jump is pending; while one is pending, Update skips its focus logic.
	/// </summary>
	int deferredFocusTab = -1;
	#endregion

	#endregion

	#region Preferences
	static readonly string prefKeyActiveTab = "LeaderboardsActiveTab";
	#endregion

	#endregion

	#region PerformInit
	/// <summary>
	/// One-time setup. It finds the viewers, registers each tab button under its enum ID, binds
	/// every page to its grid and fills pageTable. The saved tab is read with a default of 0 (Top
	/// Cartels) and cast unchecked; Populate falls back to the first enabled board if the saved
	/// value is not one.
	/// </summary>
	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		// Find elements
		GameObject rootNode = MenuController.GetSceneRootNode(modeScene);

		uiGridMainRoot = rootNode.FindInChildren<UIGrid>("Grid: Main Root");
		uiScrollViewerButtons = rootNode.FindInChildren<UIScrollViewer>("ScrollViewer: Tab Buttons");
		uiStackPanelButtons = uiScrollViewerButtons.FindInChildren<UIStackPanel>("StackPanel");
		uiScrollViewer = rootNode.FindInChildren<UIScrollViewer>("ScrollViewer: Tab Content");

		// Button events
		uiTabBar.SetEventHandler(OnClickTab);
		uiTabBar.AddTabButton(rootNode.FindInChildren<UIButton>("Button: Top Cartels"), (int)ActiveTab.TopCartels);
		uiTabBar.AddTabButton(rootNode.FindInChildren<UIButton>("Button: Cartel Kings"), (int)ActiveTab.CartelKings);
		uiTabBar.AddTabButton(rootNode.FindInChildren<UIButton>("Button: Best Criminals"), (int)ActiveTab.BestCriminals);
		uiTabBar.AddTabButton(rootNode.FindInChildren<UIButton>("Button: Crime League"), (int)ActiveTab.CrimeLeague);
		uiTabBar.AddTabButton(rootNode.FindInChildren<UIButton>("Button: Highest Rank"), (int)ActiveTab.HighestRank);
		UIButton uiButtonHallOfFame = rootNode.FindInChildren<UIButton>("Button: Hall Of Fame");
		uiTabBar.AddTabButton(uiButtonHallOfFame, (int)ActiveTab.HallOfFame);
		notificationIconHallOfFame = new NotificationIcon(rootNode.FindInChildren<UIElement>("Grid: Hall Of Fame NIcon"), uiScrollViewerButtons, uiButtonHallOfFame);

		// Pages
		pageTopCartels.Bind(this, MenuController.GetSceneRootNode(modeScene).FindInChildren("Grid: Top Cartels"));
		pageCartelKings.Bind(this, MenuController.GetSceneRootNode(modeScene).FindInChildren("Grid: Cartel Kings"));
		pageBestCriminals.Bind(this, MenuController.GetSceneRootNode(modeScene).FindInChildren("Grid: Best Criminals"));
		pageCrimeLeague.Bind(this, MenuController.GetSceneRootNode(modeScene).FindInChildren("Grid: Crime League"));
		pageHighestRank.Bind(this, MenuController.GetSceneRootNode(modeScene).FindInChildren("Grid: Highest Rank"));
		pageHallOfFame.Bind(this, MenuController.GetSceneRootNode(modeScene).FindInChildren("Grid: Hall Of Fame"));

		pageTable.Add(ActiveTab.TopCartels, pageTopCartels);
		pageTable.Add(ActiveTab.CartelKings, pageCartelKings);
		pageTable.Add(ActiveTab.BestCriminals, pageBestCriminals);
		pageTable.Add(ActiveTab.CrimeLeague, pageCrimeLeague);
		pageTable.Add(ActiveTab.HighestRank, pageHighestRank);
		pageTable.Add(ActiveTab.HallOfFame, pageHallOfFame);

		// Read pref
		activeTab = (ActiveTab)PlayerPrefsHelper.ReadInt(prefKeyActiveTab, 0);
	}
	#endregion

	#region Begin
	/// <summary>
	/// Runs each time the mode is entered: scene and pages are set up first, then the tab strip is
	/// scrolled so the saved tab's button is in view.
	/// </summary>
	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		// Register Events
		RegisterEventListeners();

		// Init menu scene
		InitMenuScene(menuController);

		// Add button handlers
		AddButtonHandlers();

		ModalTopStripDialog.ShowBackButton(null);

		MenuController.EnableSkyboxCamera(true);

		// Set per-beginning so we can act at correct end point after UIRoot has been updated
		Vector3 focusPos = Vector3.zero;
		Vector2 targetPos = Vector2.zero;
		UIButton uiButtonTab = uiTabBar.GetTabButtonUI((int)activeTab);
		if(uiButtonTab != null)
		{
			Rect tabButtonRect = uiButtonTab.FinalRect;
			float maxScrollPositionX = uiStackPanelButtons.FinalRect.width;
			float currentScrollPositionX = uiScrollViewerButtons.FinalRect.width;
			// Example: strip viewer 600 wide, buttons 1000 wide, tab button from 700 to 850 (width
			// 150): 850 + 75 - 600 = 325, capped at 1000 - 600 = 400, so the strip starts at 325.
			if(currentScrollPositionX < maxScrollPositionX && tabButtonRect.xMax > currentScrollPositionX)
			{
				float offScrolledRightHalf = (tabButtonRect.xMax+(tabButtonRect.width*0.5f) - currentScrollPositionX);
				float rightMostPosition = maxScrollPositionX-currentScrollPositionX;
				float snapBackPositionX = Mathf.Min(rightMostPosition, offScrolledRightHalf);
				focusPos = new Vector3(snapBackPositionX, 0.0f, 0.0f);
				targetPos = new Vector2(snapBackPositionX, 0.0f);
			}
		}
		// When the button already fits, all three positions stay zero and the strip starts at its
		// left edge.
		uiScrollViewerButtons.SetFocusPosition(focusPos);
		uiScrollViewerButtons.SetTargetPosition(focusPos);
		uiScrollViewerButtons.ScrollPosition = targetPos;

		// Layout is updated, the content viewer's hit areas are invalidated, and layout is updated
		// again, so the new scroll positions are applied before the first frame.
		MenuController.ForceUIRootUpdate(modeScene);
		uiScrollViewer.InvalidateRecursive(UIElement.InvalidateFlags.HitTestArea);
		MenuController.ForceUIRootUpdate(modeScene);
	}
	#endregion

	#region Update
	/// <summary>
	/// Per-frame driver. It updates the Hall Of Fame badge, then, unless a deferred jump is
	/// pending, highlights a tab, moves focus between pages and ticks the page in view.
	/// </summary>
	public override void Update(MenuController menuController)
	{
		base.Update(menuController);

		notificationIconHallOfFame.Update(LeaderboardUIManager.Instance.GetShowNotify_HallOfFame());

		if(uiScrollViewer != null && deferredFocusTab == -1)
		{
			// The highlight follows the target position, so a tab lights up as soon as a swipe or
			// click aims at its page: with width 1080, target x 2000 gives 1.85, which rounds to
			// 2.
			int scrollPositionIndex = Mathf.RoundToInt(uiScrollViewer.GetTargetPosition().x/uiScrollViewer.RenderSize.width);
			// Clamped to 0 to 5 whatever number of boards is enabled; an index with no enabled
			// page fails the lookup and leaves the highlight as it was.
			scrollPositionIndex = Mathf.Clamp(scrollPositionIndex, 0, pageTable.Count - 1);

			ActiveTab highlightTabID;
			if (pageIndexToActiveTab.TryGetValue(scrollPositionIndex, out highlightTabID)) {
				uiTabBar.HighlightTab((int)highlightTabID);
			}

			// Determine the activeTab with smoothPosition
			{
				// Focus follows the actual scroll position, so the page changes only after the
				// view has moved more than halfway.
				int targetPositionIndex = Mathf.RoundToInt(uiScrollViewer.ScrollPosition.x/uiScrollViewer.RenderSize.width);
				targetPositionIndex = Mathf.Clamp(targetPositionIndex, 0, pageTable.Count - 1);
				
				ActiveTab targetTabID;
				if (pageIndexToActiveTab.TryGetValue(targetPositionIndex, out targetTabID))
				{
					PageBase targetPage;
					if(pageTable.TryGetValue(targetTabID, out targetPage))
					{
						// On a change, the old page loses focus before the new one gains it; the
						// new page's OnGainFocus starts its fetch or fill.
						if(targetPage != activePage)
						{
							// Focus change
							if(activePage != null)
							{
								activePage.OnLoseFocus();
							}
							
							if(targetPage != null)
							{
								targetPage.OnGainFocus();
							}
							
							// Transition
							if(activeTab != targetTabID)
							{
								Fabric.EventManager.Instance.PostEvent("Hud/Swipe");
							}
							
							// Assign
							activePage = targetPage;
							activeTab = pageIndexToActiveTab[targetPositionIndex];

							// Keeps the highlighted tab button inside the strip. Past the left
							// edge, the strip scrolls to half a button before it: xMin 100 with
							// width 150 gives 25, never below 0. Past the right edge, it uses the
							// same formula as Begin.
							UIButton uiButtonTab = uiTabBar.GetTabButtonUI((int)highlightTabID);
							if(uiButtonTab != null)
							{
								Rect tabButtonRect = uiButtonTab.FinalRect;
								float maxScrollPositionX = uiStackPanelButtons.FinalRect.width;
								float currentScrollPositionX = uiScrollViewerButtons.FinalRect.width;
								if(currentScrollPositionX < maxScrollPositionX)
								{
									float scrollPositionX = uiScrollViewerButtons.ScrollPosition.x;
									float belowScrollPositionX = scrollPositionX;
									float aboveScrollPositionX = scrollPositionX + currentScrollPositionX;
									if(tabButtonRect.xMin < belowScrollPositionX)
									{
										float halfOffScrollLeft = (tabButtonRect.xMin-(tabButtonRect.width*0.5f));
										float snapBackPositionX = Mathf.Max(0, halfOffScrollLeft);
										uiScrollViewerButtons.SetTargetPosition(new Vector3(snapBackPositionX, 0.0f, 0.0f));
									}
									else if(tabButtonRect.xMax > aboveScrollPositionX)
									{
										float offScrolledRightHalf = (tabButtonRect.xMax+(tabButtonRect.width*0.5f) - currentScrollPositionX);
										float rightMostPosition = maxScrollPositionX-currentScrollPositionX;
										float snapBackPositionX = Mathf.Min(rightMostPosition, offScrolledRightHalf);
										uiScrollViewerButtons.SetTargetPosition(new Vector3(snapBackPositionX, 0.0f, 0.0f));
									}
									else
									{
										// This one is fully on screen, don't need to adjust
									}
								}
								else
								{
									// The scroll viewer is all one page, don't need to adjust
								}
							}

							// Store the players active tab for next boot
							PlayerPrefsHelper.WriteInt(prefKeyActiveTab, (int)activeTab);
						}
						// Update active
						activePage.Update();
					}
				}
			}
		}
	}
	#endregion

	#region LateUpdate
	/// <summary>
	/// The deferred jump runs after Update, so the layout from Populate is in place when the page
	/// offset is computed.
	/// </summary>
	public override void LateUpdate(MenuController menuController)
	{
		base.LateUpdate(menuController);
		UpdateDeferredFocusTab();

	}
	#endregion

	#region End
	/// <summary>
	/// Each page CleanUp stops its fill, saves its scroll offset, clears its rows and resets
	/// populated, so the next visit fetches again or refills.
	/// </summary>
	public override void End(MenuController menuController, int nextMode)
	{
		pageTopCartels.CleanUp();
		pageCartelKings.CleanUp();
		pageBestCriminals.CleanUp();
		pageCrimeLeague.CleanUp();
		pageHighestRank.CleanUp();
		pageHallOfFame.CleanUp();

		ModalTopStripDialog.HideBackButton();

		// Remove the button handlers
		RemoveButtonHandlers();

		// Unregister events
		RemoveEventListeners();
	}
	#endregion

	#region Shutdown
	public override void Shutdown(MenuController menuController)
	{
		pageTopCartels.Shutdown();
		pageCartelKings.Shutdown();
		pageBestCriminals.Shutdown();
		pageCrimeLeague.Shutdown();
		pageHighestRank.Shutdown();
		pageHallOfFame.Shutdown();

		base.Shutdown(menuController);
	}
	#endregion
	
	#region SetDefaultTab
	/// <summary>
	/// Takes effect at the next Populate, which selects and jumps to the tab, or falls back if it
	/// is disabled; Update overwrites it once the view moves.
	/// </summary>
	public void SetDefaultTab(ActiveTab tab)
	{
		activeTab = tab;
	}
	#endregion

	#region AddButtonHandlers
	void AddButtonHandlers()
	{
	}
	#endregion
	
	#region RemoveButtonHandlers
	void RemoveButtonHandlers()
	{
	}
	#endregion

	#region OnClickTab
	/// <summary>
	/// Starts an animated scroll to the clicked board. Index 2 with width 1080 targets x 2160.
	/// Focus moves later, in Update, once the view passes halfway. The tab strip aims 0.6 button
	/// widths before the button: xMin 400 with width 150 gives 310. A tab with no enabled page is
	/// ignored.
	/// </summary>
	void OnClickTab(int tabID)
	{
		int activeTabIndex;
		if(activeTabToPageIndex.TryGetValue((ActiveTab)tabID, out activeTabIndex))
		{
			// Target scroll position of page content
			Vector2 scrollPosition = new Vector2(((float)activeTabIndex*uiScrollViewer.RenderSize.width), 0.0f);
			uiScrollViewer.SetTargetPosition(scrollPosition);	// Note: Setting a focus position as well does the immediate jump
			
			// Target scroll position of the tab buttons themselves
			Rect tabButtonRect = uiTabBar.GetTabButtonUI(tabID).FinalRect;
			float snapBackPositionX = Mathf.Max(0, tabButtonRect.xMin-(tabButtonRect.width*0.6f));
			uiScrollViewerButtons.SetTargetPosition(new Vector2(snapBackPositionX, 0.0f));

			switch((ActiveTab)tabID)
			{
			case ActiveTab.HallOfFame:
			{
				// Opening Hall Of Fame clears its notification, which hides the badge on the next
				// Update.
				LeaderboardUIManager.Instance.ResetNotify_HallOfFame();
				break;
			}
			}
		}
	}
	#endregion

	#region PerformOnGUI
	/// <summary>
	/// Draws the shared debug menu, passing the main menu mode.
	/// </summary>
	public void PerformOnGUI()
	{
		MenuController.OnGUI_TestDebugMenu(MenuController.MenuModes.mainMenu);
	}
	#endregion

	#region InitMenuScene
	/// <summary>
	/// Cameras are switched and the UI root is set before Populate, so the pages are laid out under
	/// this scene's root.
	/// </summary>
	void InitMenuScene(MenuController menuController)
	{
		// Disable all cameras
		MenuController.DisableAllCameras();

		// Enable scene camera
		Camera sceneCamera = MenuController.GetSceneCamera(modeScene);
		sceneCamera.GetComponent<Camera>().enabled = true;

		// Activate scenes UI root 
		MenuController.SetUIRootCamera(modeScene);

		// Initialise ui
		Populate();

		Update();
	}
	#endregion

	#region Populate
	/// <summary>
	/// Rebuilds the tab-to-page maps. The blocks run in enum order, so enabled boards get
	/// consecutive page indices in that order. Each enabled page is made visible, populated and
	/// updated once at once; each disabled page and its tab button are collapsed.
	/// </summary>
	void Populate()
	{
		activePage = null;
		activeTabToPageIndex.Clear();
		pageIndexToActiveTab.Clear();
		int validTabNum = 0;

		// Enum in order
		if(MetaConstsManager.metaConsts.leaderboardsActive_TopCartels)
		{
			// Button IDs 0 to 5 match the ActiveTab values.
			uiTabBar.SetTabButtonVisibility(0, UIElement.VisibilityType.Visible);
			pageTopCartels.SetActive(true);
			pageTopCartels.SetVisibility(UIElement.VisibilityType.Visible);
			pageTopCartels.Populate();
			pageTopCartels.Update();
			
			activeTabToPageIndex.Add(ActiveTab.TopCartels, validTabNum);
			pageIndexToActiveTab.Add(validTabNum, ActiveTab.TopCartels);

			++validTabNum;
		}
		else
		{
			uiTabBar.SetTabButtonVisibility(0, UIElement.VisibilityType.Collapsed);
			pageTopCartels.SetActive(false);
			pageTopCartels.SetVisibility(UIElement.VisibilityType.Collapsed);
		}

		if(MetaConstsManager.metaConsts.leaderboardsActive_CartelKings)
		{
			uiTabBar.SetTabButtonVisibility(1, UIElement.VisibilityType.Visible);
			pageCartelKings.SetActive(true);
			pageCartelKings.SetVisibility(UIElement.VisibilityType.Visible);
			pageCartelKings.Populate();
			pageCartelKings.Update();
			activeTabToPageIndex.Add(ActiveTab.CartelKings, validTabNum);
			pageIndexToActiveTab.Add(validTabNum, ActiveTab.CartelKings);

			++validTabNum;
		}
		else
		{
			uiTabBar.SetTabButtonVisibility(1, UIElement.VisibilityType.Collapsed);
			pageCartelKings.SetActive(false);
			pageCartelKings.SetVisibility(UIElement.VisibilityType.Collapsed);
		}

		if(MetaConstsManager.metaConsts.leaderboardsActive_BestCriminals)
		{
			uiTabBar.SetTabButtonVisibility(2, UIElement.VisibilityType.Visible);
			pageBestCriminals.SetActive(true);
			pageBestCriminals.SetVisibility(UIElement.VisibilityType.Visible);
			pageBestCriminals.Populate();
			pageBestCriminals.Update();
			activeTabToPageIndex.Add(ActiveTab.BestCriminals, validTabNum);
			pageIndexToActiveTab.Add(validTabNum, ActiveTab.BestCriminals);
			
			++validTabNum;
		}
		else
		{
			uiTabBar.SetTabButtonVisibility(2, UIElement.VisibilityType.Collapsed);
			pageBestCriminals.SetActive(false);
			pageBestCriminals.SetVisibility(UIElement.VisibilityType.Collapsed);
		}

		if(MetaConstsManager.metaConsts.leaderboardsActive_CrimeLeague)
		{
			uiTabBar.SetTabButtonVisibility(3, UIElement.VisibilityType.Visible);
			pageCrimeLeague.SetActive(true);
			pageCrimeLeague.SetVisibility(UIElement.VisibilityType.Visible);
			pageCrimeLeague.Populate();
			pageCrimeLeague.Update();
			activeTabToPageIndex.Add(ActiveTab.CrimeLeague, validTabNum);
			pageIndexToActiveTab.Add(validTabNum, ActiveTab.CrimeLeague);
			
			++validTabNum;
		}
		else
		{
			uiTabBar.SetTabButtonVisibility(3, UIElement.VisibilityType.Collapsed);
			pageCrimeLeague.SetActive(false);
			pageCrimeLeague.SetVisibility(UIElement.VisibilityType.Collapsed);
		}

		if(MetaConstsManager.metaConsts.leaderboardsActive_HighestRank)
		{
			uiTabBar.SetTabButtonVisibility(4, UIElement.VisibilityType.Visible);
			pageHighestRank.SetActive(true);
			pageHighestRank.SetVisibility(UIElement.VisibilityType.Visible);
			pageHighestRank.Populate();
			pageHighestRank.Update();
			activeTabToPageIndex.Add(ActiveTab.HighestRank, validTabNum);
			pageIndexToActiveTab.Add(validTabNum, ActiveTab.HighestRank);
			
			++validTabNum;
		}
		else
		{
			uiTabBar.SetTabButtonVisibility(4, UIElement.VisibilityType.Collapsed);
			pageHighestRank.SetActive(false);
			pageHighestRank.SetVisibility(UIElement.VisibilityType.Collapsed);
		}

		if(MetaConstsManager.metaConsts.leaderboardsActive_HallOfFame)
		{
			uiTabBar.SetTabButtonVisibility(5, UIElement.VisibilityType.Visible);
			pageHallOfFame.SetActive(true);
			pageHallOfFame.SetVisibility(UIElement.VisibilityType.Visible);
			pageHallOfFame.Populate();
			pageHallOfFame.Update();
			activeTabToPageIndex.Add(ActiveTab.HallOfFame, validTabNum);
			pageIndexToActiveTab.Add(validTabNum, ActiveTab.HallOfFame);
			
			++validTabNum;
		}
		else
		{
			uiTabBar.SetTabButtonVisibility(5, UIElement.VisibilityType.Collapsed);
			pageHallOfFame.SetActive(false);
			pageHallOfFame.SetVisibility(UIElement.VisibilityType.Collapsed);
		}

		// Needs at least one enabled board, since ElementAt(0) reads the first entry.
		if(!activeTabToPageIndex.ContainsKey(activeTab))
		{
			activeTab = activeTabToPageIndex.ElementAt(0).Key;
		}

		// The tab is selected now; the page jump waits for LateUpdate through the deferred tab.
		uiTabBar.SelectTab((int)activeTab);			
		SetDeferredFocusTab((int)activeTab);
	}
	#endregion

	#region SetDeferredFocusTab
	void SetDeferredFocusTab(int tabID)
	{
		deferredFocusTab = tabID;
	}
	#endregion

	#region UpdateDeferredFocusTab
	/// <summary>
	/// Jumps with pageOnly true, because Begin has already placed the tab strip; the pending value
	/// is then cleared either way.
	/// </summary>
	void UpdateDeferredFocusTab()
	{
		if(deferredFocusTab != -1)
		{
			FocusTab(deferredFocusTab, true);
	        MenuController.ForceUIRootUpdate(modeScene);
		}
		deferredFocusTab = -1;
	}
	#endregion

	#region FocusTab
	/// <summary>
	/// Sets focus, target and current position to the same page offset, so the view jumps without
	/// animating: index 2 with width 1080 puts x at 2160. When pageOnly is false, the tab strip
	/// jumps too, to 0.6 button widths before the button, never below 0.
	/// </summary>
	void FocusTab(int tabID, bool pageOnly)
	{
		int activeTabIndex;
		if(activeTabToPageIndex.TryGetValue((ActiveTab)tabID, out activeTabIndex))
		{
			Vector3 focusPos = new Vector3((float)(activeTabIndex*uiScrollViewer.RenderSize.width), 0.0f, 0.0f);
			uiScrollViewer.SetFocusPosition(focusPos);
			uiScrollViewer.SetTargetPosition(focusPos);
			uiScrollViewer.ScrollPosition = new Vector2(focusPos.x, focusPos.y);

			if(!pageOnly)
			{
				Rect tabButtonRect = uiTabBar.GetTabButtonUI(tabID).FinalRect;
				float snapBackPositionX = Mathf.Max(0, tabButtonRect.xMin-(tabButtonRect.width*0.6f));
				Vector3 focusPosTab = new Vector3(snapBackPositionX, 0.0f, 0.0f);
				uiScrollViewerButtons.SetFocusPosition(focusPosTab);
				uiScrollViewerButtons.SetTargetPosition(focusPosTab);
				uiScrollViewerButtons.ScrollPosition = new Vector2(focusPosTab.x, focusPosTab.y);
			}
		}
	}
	#endregion
	
	#region RegisterEventListeners
	void RegisterEventListeners()
	{
	}
	#endregion
	
	#region RemoveEventListeners
	void RemoveEventListeners()
	{
	}
	#endregion
	
	#region DoEnumerateScenes
	/// <summary>
	/// Lists the one scene this mode needs.
	/// </summary>
	protected override string[] DoEnumerateScenes()
	{
		return new string[]
		{
			modeScene,
		};
	}
	#endregion
}
