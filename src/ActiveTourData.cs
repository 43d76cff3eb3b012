using System;
using System.Collections.Generic;
using RaceCentral.Azure.Models;
using UnityEngine;

/// <summary>
/// The tour in progress, saved so it survives restarts: its map ids, the map previews and where the
/// career map placed the race markers (empty until the tour tab first places them).
/// </summary>
[Serializable]
public class ActiveTourData
{
    public string[] MapIds;
    public List<TourMapPreview> MapDatas;
    public Vector2[] TourRaceMarkerPositions;
}

/// <summary>
/// The cup in progress: where the career map placed its race markers.
/// </summary>
[Serializable]
public class ActiveCupData
{
    public Vector2[] CupRaceMarkerPositions;
}
