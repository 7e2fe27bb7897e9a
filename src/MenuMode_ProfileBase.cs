/*
 * Shared part of the own profile screen (MenuMode_Profile) and another player's profile screen
 * (MenuMode_ProfileExternal): binding the scene, filling the player and cartel panels, the link
 * buttons (cartel, attributes, card collection, income) whose clicks each screen handles, the
 * 3D character and the halo timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class MenuMode_ProfileBase : MenuMode
{
	/// <summary>
	/// A link panel of the profile screen with its notification badge.
	/// </summary>
	protected class LinkPanel
	{
		public void UpdateNotification(bool state)
		{
			throw new NotImplementedException();
		}
	}

	protected LinkPanel linkPanelAttributes = new LinkPanel();
	protected ServerTime haloPersonalTime;
	protected ServerTime haloCartelTime;

	protected void Bind(string modeScene)
	{
		throw new NotImplementedException();
	}

	protected virtual void InitMenuScene(MenuController menuController)
	{
		throw new NotImplementedException();
	}

	protected virtual void AddButtonHandlers()
	{
		throw new NotImplementedException();
	}

	protected virtual void RemoveButtonHandlers()
	{
		throw new NotImplementedException();
	}

	protected abstract void OnCartelAction(UIControl uiControl);
	protected abstract void OnClickLinkAttributes(UIControl uiControl);
	protected abstract void OnClickLinkCardCollection(UIControl uiControl);
	protected abstract void OnClickLinkIncome(UIControl uiControl);

	protected void Populate(string name, int rank, int iconLeaguePersonal, int abilityCardCount, int accessCardCount, int propertyCardCount, string attributePointsText, string facebookID, string headXuid, int automaticJigsawPieces, int pistolJigsawPieces, int rifleJigsawPieces, int shotgunJigsawPieces, MetaCard pistolCard, MetaCard rifleCard, MetaCard shotgunCard, MetaCard hqKillerCard, List<MetaCard> cards, int vipTokens, int trophies, ServerTime haloPersonal)
	{
		throw new NotImplementedException();
	}

	protected void PopulateCartel(MetaUTF8String cartelName, MetaCartelRank rank, int icon, int iconLeagueCartel, ServerTime haloCartel)
	{
		throw new NotImplementedException();
	}

	protected void PopulateCartelForInvite(bool canInvite)
	{
		throw new NotImplementedException();
	}

	protected void ShowCartel()
	{
		throw new NotImplementedException();
	}

	protected void ShowCharacter(MetaCard bodyCard, CraftCharacterContext context)
	{
		throw new NotImplementedException();
	}

	protected void ShowCharacter(string bodyType, int[] partExternalIDs, CraftCharacterContext context)
	{
		throw new NotImplementedException();
	}

	protected void ReleaseCharacters(CraftCharacterContext context)
	{
		throw new NotImplementedException();
	}
}
