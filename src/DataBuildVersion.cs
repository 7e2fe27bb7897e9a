/*
 * Records the building machine, a version string, a UTC timestamp and a compression flag, and
 * compares two such records; the bool constructor stamps the current machine and time.
 */
using System;
using UnityEngine;

/*===============================================================================
	CLASS DataBuildVersion
===============================================================================*/
public class DataBuildVersion
{
	public bool		compressionEnabled;
	public string	computerName;
	public string	buildVersion;
	public string	buildTime;

	/*---------------------------------------------------------------------------/
		CONSTRUCT
	/---------------------------------------------------------------------------*/
	public DataBuildVersion()
	{
		
	}
	
	public DataBuildVersion( bool compressed )
	{
		compressionEnabled = compressed;
		computerName = Environment.MachineName;
		buildVersion = "0";
		// Kept as DateTime.ToBinary text so IsNewer can parse it to a long and rebuild the exact
		// time.
		buildTime = System.DateTime.UtcNow.ToBinary().ToString();
	}

	/*---------------------------------------------------------------------------/
		COMPARE
	/---------------------------------------------------------------------------*/
	public bool IsNewer( DataBuildVersion chk )
	{
		// A different machine or version counts as newer without looking at time.
		if( computerName != chk.computerName )
			return true;
		if( buildVersion != chk.buildVersion )
			return true;

		long srcBinTime = long.Parse( buildTime );
		long chkBinTime = long.Parse( chk.buildTime );
		System.DateTime t1 = System.DateTime.FromBinary( srcBinTime );
		System.DateTime t2 = System.DateTime.FromBinary( chkBinTime );

		// Equal times give false, so a record is never newer than itself.
		if( t1.CompareTo( t2 ) > 0 )
			return true;

		return false;
	}
}
