/*
 * Property details screen (mode propertyDetails), shown for an upgrade of a plot or for information only.
 */
using System;
using UnityEngine;

public sealed class MenuMode_PropertyDetails : MenuMode
{
	public static void ShowForUpgrade(int stateIndex, PropertyCardDefinition cardDefinition, MapPlotBuildings.Info buildingInfo, MapPlotBuildings.Info upgradedBuildingInfo)
	{
		throw new NotImplementedException();
	}

	public static void ShowForInfoOnly(PropertyCardDefinition cardDefinition, MapPlotBuildings.Info buildingInfo)
	{
		throw new NotImplementedException();
	}
}
