/*
 * Serializable snapshot of purchased cars, track editor blocks, track slots, beaten boss ids and
 * four bundle-shown strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BackupData
{
	
	public List<CarData> PurchasedCars;
	
	public List<TrackBlockData> TrackeditorBlocks;
	
	public List<TrackSlotData> TrackSlots;
	
	public List<int> BeatedBosses;


	public string BeginnerBundleShowed;
	public string AmateurBundleShowed;
	public string ProBundleShowed;
	public string LegendBundleShowed;

	/// <summary>
	/// Only the four lists are created, all empty, so a new instance has no null lists; the bundle
	/// strings stay null until set.
	/// </summary>
	public BackupData ()
	{
		PurchasedCars = new List<CarData> ();
		
		TrackeditorBlocks = new List<TrackBlockData> ();
		
		TrackSlots = new List<TrackSlotData> ();
		
		BeatedBosses = new List<int>() ;

	}
}
