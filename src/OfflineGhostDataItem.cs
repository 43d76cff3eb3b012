using System;
using UnityEngine;

/// <summary>
/// The recorded ghost files that come with an offline track.
/// </summary>
[Serializable]
public class OfflineGhostDataItem
{
    public string MapId;
    public TextAsset[] DataFiles;
}
