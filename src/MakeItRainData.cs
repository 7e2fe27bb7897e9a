/*
 * Holds one day's tuning values as a plain data record. The copy constructor copies all ten fields
 * one by one, so a new field must be added there as well.
 */
using UnityEngine;

public class MakeItRainData {
	public int day;
	public int cashValue;
	public int seconds;
	public float maxMultiplier;
	public float specialChance;
	public float XPMult;
	public string specialGacha;
	public int cashCap;
	public int specialCap;
	public int XPCap;

	public MakeItRainData() {
		
	}

	public MakeItRainData(MakeItRainData src) {
		day = src.day;
		cashValue = src.cashValue;
		seconds = src.seconds;
		maxMultiplier = src.maxMultiplier;
		specialChance = src.specialChance;
		XPMult = src.XPMult;
		specialGacha = src.specialGacha;
		cashCap = src.cashCap;
		specialCap = src.specialCap;
		XPCap = src.XPCap;
	}
}
