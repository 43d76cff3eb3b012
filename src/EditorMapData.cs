/*
 * Holds one track-editor grid of 14×14 cells as four parallel int arrays (block, rotation, type,
 * special), together with its id, slot and times. SetMapData fills the arrays from a server
 * MapData, or resets them to a blank grid when given none. GetMapData turns the arrays back into
 * joined strings for the server model. SendTrack builds the same strings by hand and uploads them
 * with the selected car, the ghost and the lap data. The derived properties scan the arrays on
 * every read, so they always reflect the current grid.
 */
using UnityEngine;
using Bellaria;
using System.Collections.Generic;
using Bellaria.GhostSystem;
using RaceCentral.Azure.Models;
using Bellaria.Localization;
using static RaceCentral.Enums;

public class EditorMapData {

	/// <summary>
	/// Becomes an empty string when SetMapData resets the grid; SendTrack passes it to the upload,
	/// so a loaded track's id goes with it.
	/// </summary>
	public string MapId;
	/// <summary>
	/// Stays true until SetMapData loads a stored map.
	/// </summary>
	public bool IsNewTrack = true;
	/// <summary>
	/// There is one entry per grid cell, 196 in all, and the four arrays are read side by side by
	/// index. SendTrack uses TrackBlocks.Length as the bound for all four, so they are expected to
	/// have the same length.
	/// </summary>
	public int[] TrackBlocks = new int[14 * 14];
	public int[] TrackRotations = new int[14 * 14];
	public int[] TrackTypes = new int[14 * 14];
	public int[] TrackSpecials = new int[14 * 14];
	public float TargetTime;
	/// <summary>
	/// Sent with the upload in SendTrack; nothing in this class sets it.
	/// </summary>
	public float TotalTime;
	public bool isReadyToDrive;
    

	public int Slot;
	/// <summary>
	/// Filled from the ghost manager by SendTrack just before the upload.
	/// </summary>
	public string ghostData;


    /// <summary>
    /// The reward calculator runs again on every read. SendTrack reads this property twice, so the
    /// calculation runs twice there.
    /// </summary>
    public int TrackValue
    {
        get
        {
            var res = TrackRewardCalculator.GetTrackReward(this, false);
            return res;

        }
    }

    /// <summary>
    /// Same calculation as TrackValue, but with the calculator's second argument set to true.
    /// </summary>
    public int TrackValueCards
    {
        get
        {
            var res = TrackRewardCalculator.GetTrackReward(this, true);
            return res;
        }
    }

	/// <summary>
	/// Counts the cells whose block is not 18 (the value a reset grid is filled with) and whose
	/// type is not 2, then maps the count to laps. Under 20 gives 3 laps, 20 to 49 gives 2, and 50
	/// or more gives 1. For example, 35 counted cells give 2 laps, and a blank grid counts 0 and
	/// gives 3.
	/// </summary>
	public int GetTrackLaps
	{
		get
		{
			int res;
			int blocks = 0;
			for (int i = 0; i < TrackBlocks.Length; i++)
			{
				if (TrackBlocks[i] != 18 && TrackTypes[i] != 2)
				{
					blocks++;
				}
			}

			if (blocks < 20)
			{
				res = 3;
			}
			else
			{
			if (blocks < 50)
			{
				res = 2;
			}
			else
			{
				res = 1;
			}
			}

			return res;
		}
	}


    /// <summary>
    /// Returns the type of the first cell, in array order, whose type is 0, 1 or 3; cells with any
    /// other type are skipped. If no cell matches, the result stays 0, so a grid made only of
    /// type-2 cells also reports 0. Example: types 2, 2, 3, … give 3.
    /// </summary>
    public int GetTrackType
    {
        get
        {
            int type = 0;

            for (int i = 0; i < TrackTypes.Length; i++)
            {
                if (TrackTypes[i] == 0)
                {
                    type = 0;
                    break;
                }
                else if (TrackTypes[i] == 1)
                {
                    type = 1;
                    break;
                }
                else if (TrackTypes[i] == 3)
                {
                    type = 3;
                    break;
                }
            }
            return type;
        }
    }

    /// <summary>
    /// Set by SetMapData: true only when a track object was passed in.
    /// </summary>
    public bool IsEditingOnline
    {
        get;
        set;
    }

    /// <summary>
    /// Turns every value of each array into its decimal string, joins each list with the utility
    /// helper, and attaches the current TrackValue.
    /// </summary>
    public MapData GetMapData()
    {
        List<string> tempChars = new List<string>();

        List<string> tempRots = new List<string>();

        List<string> tempTypes = new List<string>();

        List<string> tempSpecials = new List<string>();


        MapData mapData = new MapData();

        foreach (int i in TrackBlocks)
        {
            tempChars.Add(i.ToString());
        }

        foreach (int i in TrackRotations)
        {
            tempRots.Add(i.ToString());
        }

        foreach (int i in TrackTypes)
        {
            tempTypes.Add(i.ToString());
        }

        foreach (int i in TrackSpecials)
        {
            tempSpecials.Add(i.ToString());
        }
        mapData.BlockCharacters = Utilities.GetCommaSeparatedFromArray(tempChars.ToArray());
        mapData.TypeCharacters = Utilities.GetCommaSeparatedFromArray(tempTypes.ToArray());
        mapData.RotationCharacters = Utilities.GetCommaSeparatedFromArray(tempRots.ToArray());
        mapData.DecorationCharacters = Utilities.GetCommaSeparatedFromArray(tempSpecials.ToArray());
        mapData.TrackValue = this.TrackValue;

        return mapData;
    }

    /// <summary>
    /// With a MapData, each field is split on commas and parsed cell by cell. Every field needs at
    /// least 196 entries, all of them integers, or the method throws and leaves the arrays partly
    /// overwritten. Entries beyond the 196th are ignored.
    /// </summary>
    public void SetMapData(int slot, MapData mapData, BaseMyTrack myTrack = null)
	{
        

		if (mapData != null)
		{
			string[] blocks = mapData.BlockCharacters.Split(',');

			for (int i = 0; i < TrackBlocks.Length; i++)
			{
				TrackBlocks[i] = int.Parse(blocks[i]);
			}

			string[] rotations = mapData.RotationCharacters.Split(',');

			for (int i = 0; i < TrackRotations.Length; i++)
			{
				TrackRotations[i] = int.Parse(rotations[i]);
			}

			string[] types = mapData.TypeCharacters.Split(',');

			for (int i = 0; i < TrackTypes.Length; i++)
			{
				TrackTypes[i] = int.Parse(types[i]);
			}

			string[] specials = mapData.DecorationCharacters.Split(',');

			for (int i = 0; i < TrackSpecials.Length; i++)
			{
				TrackSpecials[i] = int.Parse(specials[i]);
			}

			IsNewTrack = false;
			MapId = mapData.Id;
			TargetTime = mapData.TargetTime;
		}
		else
		{
			// Without a MapData the grid is reset: every special, type and rotation becomes 0 and
			// every block becomes 18, and the track is marked new, with no id and no target time.
			for (int i = 0; i < TrackSpecials.Length; i++)
			{
				TrackSpecials[i] = 0;
			}

			for (int i = 0; i < TrackTypes.Length; i++)
			{
				TrackTypes[i] = 0;
			}

			for (int i = 0; i < TrackRotations.Length; i++)
			{
				TrackRotations[i] = 0;
			}

			for (int i = 0; i < TrackBlocks.Length; i++)
			{
				TrackBlocks[i] = 18;
			}
			IsNewTrack = true;
			MapId = string.Empty;
			TargetTime = 0.0f;
		}


		// The slot is stored in both branches.
		Slot = slot;

        if (myTrack != null)
        {
            IsEditingOnline = true;
        }
        else
        {
            IsEditingOnline = false;
        }
	}

    /// <summary>
    /// Shows the publishing transition before building the data and starting the upload.
    /// </summary>
    public void SendTrack()
    {
        UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.TrackPublish,1, 2f, new string[] { BellariaLanguageManager.GetText("UI.TrackSendingMask.Publishing") });

		string blocksString = string.Empty;
		string rotationsString = string.Empty;
		string typesString = string.Empty;
		string specialsString = string.Empty;

		// Builds all four strings in a single pass, and the last cell gets no trailing comma, so
		// 196 cells give 196 values separated by 195 commas.
		for (int i = 0; i < TrackBlocks.Length; i++)
		{
			if (i == TrackBlocks.Length - 1)
			{
				blocksString = blocksString + TrackBlocks[i];
				rotationsString = rotationsString + TrackRotations[i];
				typesString = typesString + TrackTypes[i];
				specialsString = specialsString + TrackSpecials[i];

			}
			else
			{
				blocksString = blocksString + TrackBlocks[i] + ",";
				rotationsString = rotationsString + TrackRotations[i] + ",";
				typesString = typesString + TrackTypes[i] + ",";
				specialsString = specialsString + TrackSpecials[i] + ",";
			}
		}

        // Snapshot of the selected car's code, upgrades and skin, sent with the upload.
        VehicleData newData = new VehicleData();

        newData.Code = GameManager.selectedCar.Code;
        newData.TopSpeedUpgrades = GameManager.selectedCar.TopSpeedUpgrade;
        newData.GripUpgrades = GameManager.selectedCar.GripUpgrade;
        newData.TurnSpeedUpgrades = GameManager.selectedCar.TurnSpeedUpgrade;
        newData.Skin = GameManager.selectedCar.Skin;

        ghostData = GhostManager.Instance.GetGhostDataAsString();

		Debug.Log("SendTrackValue: " + TrackValue);

        try
        {
            // The slot sent here comes from GameManager.SendTrackValues, not from this instance's
            // Slot field. The quest check runs only if AddTrack returns without throwing.
            GameManagerBackendHandler.instance.AddTrack(GameManager.SendTrackValues.Slot, blocksString, rotationsString, typesString, GameManager.lapTimes, TotalTime, newData, ghostData, specialsString, this.TrackValue, this.GetTrackLaps, MapId);
            QuestManager.instance.Checker.QuestCheck(QuestType.CreateTrack,this.GetTrackType);
        }
        catch (System.Exception e)
        {
            // Any exception from the upload or the quest check is logged, and the player is sent
            // back to the main menu.
            Debug.Log("exception: " + e.Message);
            InGameUIManager.instance.BackToMainMenu();
        }
    
    }
}
