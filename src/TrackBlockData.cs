using System;

/// <summary>
/// Owned track editor pieces: Code is the block number, Type its category and Own how many are held.
/// </summary>
[Serializable]
public class TrackBlockData
{
    public int Code;
    public int Type;
    public int Own;
}
