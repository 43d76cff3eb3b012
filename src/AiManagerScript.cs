using UnityEngine;
using System.Collections.Generic;
using RaceCentral;
using System.Linq;

public class AiManager : MonoBehaviour
{
    private List<TrackPiece> _track = new List<TrackPiece>();
    private List<TrackPiece> _sortedTrack = new List<TrackPiece>();
    public List<GameObject> AiPoints = new List<GameObject>();

    /// <summary>
    /// Registers one placed track piece; pieceType must index _trackExits, so 0 to 21.
    /// </summary>
    public void AddPiece(GameObject go, int x, int y, int pieceType, int rotation, int pieceStyle, int[] pieceSize)
    {
        TrackPiece trackPiece = new TrackPiece
        {
            TrackPieceGO = go,
            LocationX = x,
            LocationY = y,
            PieceType = pieceType,
            Rotation = rotation,
            PieceStyle = pieceStyle,
            Exits = new TrackPieceExits
            {
                Exits = new bool[4],
                TrackType = pieceType,
                TrackRotation = rotation
            },
            PieceSize = pieceSize
        };


        // Exits are copied from the static table so rotating one piece never changes the shared
        // template.
        _trackExits[trackPiece.PieceType].Exits.CopyTo(trackPiece.Exits.Exits, 0);
        // Turns the template exits to match the piece's placed rotation.
        trackPiece.Exits.RotatePieceTo(rotation);

        _track.Add(trackPiece);
    }

    /// <summary>
    /// All the track pieces are arranged in a sequental order and Ai points already exist,
    /// but are not arranged.
    /// </summary>
    public void ShowTrack()
    {
        SortTrack();
        Debug.Log(_sortedTrack.ToString());
        Debug.Log(AiPoints.ToString());
        AiUtil.DrawDebugLines(AiPoints.ToArray(), Color.red);
    }

    public void SortTrack()
    {
        CalculateOrderOfTrackPieces();
        CollectAiPointsFromTrack();
    }

    /// <summary>
    /// Appends AI points in driving order; must run after CalculateOrderOfTrackPieces fills
    /// _sortedTrack.
    /// </summary>
    private void CollectAiPointsFromTrack()
    {
        Vector2 prevPiecePos = new Vector2();
        for (int i = 0; i < _sortedTrack.Count; i++)
        {
            AiPoint[] points = _sortedTrack[i].TrackPieceGO.GetComponentsInChildren<AiPoint>();
            Vector2 currentPos = new Vector2(_sortedTrack[i].LocationX, _sortedTrack[i].LocationY);

            if (points.Length == 1)
            {
                AiPoints.Add(points[0].gameObject);
                prevPiecePos = new Vector2(_sortedTrack[i].LocationX, _sortedTrack[i].LocationY);
            }
            else
            {
                // Pieces with several points are ordered relative to the last added point and the
                // previous piece position, so the first sorted piece must have exactly one point
                // or AiPoints.Last() throws.
                List<AiPoint> sortedPieceList = AiUtil.SortList(points.ToList(), AiPoints.Last(), currentPos, prevPiecePos);
                for (int j = 0; j < sortedPieceList.Count; j++)
                {
                    AiPoints.Add(sortedPieceList[j].gameObject);
                }
                prevPiecePos = new Vector2(_sortedTrack[i].LocationX, _sortedTrack[i].LocationY);
            }
        }
    }

    /// <summary>
    /// Track is already nicely laid out in the same order as the pieces were put down by the user, but when racing,
    /// we need to know which piece comes next and where it is located, so here we use the startline as the first
    /// piece and then move on piece by piece until we encounter first corner exit.
    /// When we have the corner exit solved, we move on to #2 corner exit piece and move on until we hit another corner.
    /// So here we are basically solving the track by relying that each track piece has 4 exits where only two at the time can
    /// be open.
    /// </summary>
    private void CalculateOrderOfTrackPieces()
    {
        // Only open exits (true) are followed.
        bool goCorner = true;
        int neededLoop = 0;
        int count2x2 = 0;
        // Counts pieces the walk must visit: types 18 and 0 and style 2 are skipped; 2x2 blocks
        // are counted per cell, so four cells count as one piece.
        for (int i = 0; i < _track.Count; i++)
        {
            if (_track[i].PieceType == Enums.Blocks2x2[0])
            {
                count2x2++;
            }
            else if (_track[i].PieceType != Enums.DEFAULT_BACKGROUND_BLOCK1 && _track[i].PieceType != 0 && _track[i].PieceStyle != 2)
            {
                neededLoop++;
            }
        }

        neededLoop += count2x2 / 4;

        // Exactly one start/finish piece (type 2, style not 2) must exist; Single throws on none
        // or several.
        TrackPiece trackPiece = _track.Single(s => s.PieceType == 2 && s.PieceStyle != 2);
        _sortedTrack.Add(trackPiece);

        int pieceExit = 0;
        // The start piece's exit behind it is closed per rotation, e.g. rotation 0 closes west
        // (3), so the walk leaves forward only.
        if(_sortedTrack[0].Rotation == 0)
        {
            pieceExit = 3;
        }
        else if(_sortedTrack[0].Rotation == 1)
        {
            pieceExit = 2;
        }
        else if(_sortedTrack[0].Rotation == 2)
        {
            pieceExit = 1;
        }
        else if (_sortedTrack[0].Rotation == 3)
        {
            pieceExit = 0;
        }

        // One step per needed piece; each step closes the exit pointing back to where it came
        // from.
        for (int j = 0; j < neededLoop; j++)
        {
            _sortedTrack[j].Exits.Exits[pieceExit] = false;
            for (int jj = 0; jj < 4; jj++)
            {
                if (_sortedTrack[j].Exits.Exits[jj] == goCorner)
                {
                    int newX = 0, newY = 0;

                    // Offsets are in grid cells; a 1x1 piece moves one cell, e.g. exit east gives
                    // (+1, 0). The exit entered on the next piece is the opposite side.
                    if (_sortedTrack[j].PieceSize[0] == Enums.BLOCK1X1[0] && _sortedTrack[j].PieceSize[1] == Enums.BLOCK1X1[1])
                    {                        
                        switch (jj)
                        {
                            case 0:
                                pieceExit = 2;
                                newX = 0;
                                newY = -1;
                                break;
                            case 1:
                                pieceExit = 3;
                                newX = 1;
                                newY = 0;
                                break;
                            case 2:
                                pieceExit = 0;
                                newX = 0;
                                newY = 1;
                                break;
                            case 3:
                                pieceExit = 1;
                                newX = -1;
                                newY = 0;
                                break;
                        }
                    }
                    else if (_sortedTrack[j].Rotation == 0 || _sortedTrack[j].Rotation == 2)
                    {
                        switch (jj)
                        {
                            case 0:
                                pieceExit = 2;
                                newX = -1;
                                newY = -2;
                                break;
                            case 1:
                                pieceExit = 3;
                                newX = 2;
                                newY = 1;
                                break;
                            case 2:
                                pieceExit = 0;
                                newX = 1;
                                newY = 2;
                                break;
                            case 3:
                                pieceExit = 1;
                                newX = -2;
                                newY = -1;
                                break;
                        }
                    }
                    else if (_sortedTrack[j].Rotation == 3 || _sortedTrack[j].Rotation == 1)
                    {
                        switch (jj)
                        {
                            case 0:
                                pieceExit = 2;
                                newX = 1;
                                newY = -2;
                                break;
                            case 1:
                                pieceExit = 3;
                                newX = 2;
                                newY = -1;
                                break;
                            case 2:
                                pieceExit = 0;
                                newX = -1;
                                newY = 2;
                                break;
                            case 3:
                                pieceExit = 1;
                                newX = -2;
                                newY = 1;
                                break;
                        }
                    }
                    newX += _sortedTrack[j].LocationX;
                    newY += _sortedTrack[j].LocationY;

                    // Exactly one piece must sit at the target cell; Single throws if none or
                    // several.
                    TrackPiece t = _track.Single(s => s.LocationX == newX && s.LocationY == newY);

                    // Reaching the start piece again completes the lap and it is not added twice.
                    if (t.PieceType != 2)
                    {
                        _sortedTrack.Add(t);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Exit template per piece type, indexed by type number; index order is north, east, south,
    /// west.
    /// </summary>
    private static TrackPieceExits[] _trackExits = new TrackPieceExits[]
    {
        //- 0 empty
        new TrackPieceExits
        {
            Exits = new bool[] { false, false, false, false },
            TrackType = 0
        },
        //- 1 1 Single Track Right
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 1
        },
        //- 2 2 Single Track Right + Start Finish
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 2
        },
        //- 3 3 Single Track Right + Cable Car
        new TrackPieceExits
        {
            Exits = new bool[] { false, false, true, true },
            TrackType = 3
        },
        //- 4 4 Single Track Right + Start Finish + Cable Car
        new TrackPieceExits
        {
            Exits = new bool[] { false, false, true, true},
            TrackType = 4
        },
        //- 5 5 Double Track Right
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 5
        },
        //- 6 6 Double Track Right + Boost
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 6
        },
        //- 7 7 Double Track Right + Slowdown
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 7
        },
        //- 8 8 Double Track Right + Cable Car
        new TrackPieceExits
        {
            Exits = new bool[] { false, false, true, true },
            TrackType = 8
        },
        //- 9 9 Single Track Left
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true },
            TrackType = 9
        },
        //- 10 10 Single Track Left + Start Finish
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 10
        },
        //- 11 11 Single Track Left + Slowdown
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 11
        },
        //- 12 12 Single Track Left + Boost
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 12
        },
        //- 13 13 Single Track Left + Start Finish + Boost
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 13
        },
        //- 14 14 Single Track Left + Start Finish + Slowdown
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 14
        },
        //- 15 15 Single Track Left + Boost + Slowdown
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 15
        },
        //- 16 16 Single Track Left + Cable Car
        new TrackPieceExits
        {
            Exits = new bool[] { false, false, true, true },
            TrackType = 16
        },
        //- 17 17 Single Track Left + Start Finish + Cable Car
        new TrackPieceExits
        {
            Exits = new bool[] { false, false, true, true},
            TrackType = 17
        },
        //- 18 18 Task Text
        new TrackPieceExits
        {
            Exits = new bool[] { false, false, false, false},
            TrackType = 18
        },
        //- 19 19 Single Track Left + Cable Car + Boost
        new TrackPieceExits
        {
            Exits = new bool[] { false, false, true, true },
            TrackType = 19
        },
        //- 20 20 Double Track Left
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 20
        },
        //- 21 21 Double Track Left + Boost
        new TrackPieceExits
        {
            Exits = new bool[] { false, true, false, true},
            TrackType = 21
        }

    };
}

public class TrackPiece
{
    public GameObject TrackPieceGO { get; set; }

    public int LocationX { get; set; }

    public int LocationY { get; set; }

    public int OrderNumber { get; set; }


    public int PieceType { get; set; }
    public int PieceStyle { get; set; }

    public int Rotation { get; set; }

    public TrackPieceExits Exits { get; set; }

    public int[] PieceSize { get; set; }
}

/// <summary>
/// Holds the original piece exit information and also the original rotation so that 
/// rotations of the actual piece can also be figured out
/// </summary>
public class TrackPieceExits
{
    /// <summary>
    /// track_type from the SQL table
    /// </summary>
    public int TrackType { get; set; }

    /// <summary>
    /// track_rotation from the SQL table
    /// </summary>
    public int TrackRotation { get; set; }

    /// <summary>
    /// Exit[0] = "actual_position_north"
    /// Exit[1] = "actual_position_east"
    /// Exit[2] = "actual_position_south"
    /// Exit[3] = "actual_position_west"
    /// </summary>
    public bool[] Exits { get; set; }

    /// <summary>
    /// Each step shifts every exit down one index, with north wrapping to west; e.g. {F,T,F,T}
    /// turned once gives {T,F,T,F}.
    /// </summary>
    public void RotatePieceTo(int rotation)
    {
        for (int i = 0; i < rotation; i++)
        {
            bool[] _exits = new bool[4];
            for (int j = 0; j < Exits.Length; j++)
            {
                if (j == 0)
                {
                    _exits[3] = Exits[0];
                }
                else
                {
                    _exits[j - 1] = Exits[j];
                }
            }
            Exits = _exits;
        }
    }
}

public class AiPoint : MonoBehaviour
{
    public int ID;
    public float DistanceToPrevTile;

    /// <summary>
    /// Draws each point in the editor scene view.
    /// </summary>
    void OnDrawGizmos()
    {
        AiUtil.DrawSphere(this.transform);
    }
}
