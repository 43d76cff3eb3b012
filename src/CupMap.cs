/*
 * Plain record pairing a map with its rating, scores and completion flag.
 */
using System.Collections.Generic;
using RaceCentral.Azure.Models;

public class CupMap
{
	public float Rating;
	public List<BaseHighscore> MapScores;
	public bool Completed;
	public MapData Map = new MapData();
}
