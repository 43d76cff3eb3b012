/*
 * Checks whether the pieces placed on the grid form one loop that leaves the single start piece
 * and comes back into it, and offers helpers for occupied cells and for the span of a stored grid.
 * Callers clear the lists with EmptyLists and register every cell with AddPiece, then call
 * CalculateIsTrackReady. That method walks from the start through each piece's open sides, appends
 * pieces to _EditorsortedTrack in the order it reaches them, and clears exit flags along the way.
 * Exit flags are four booleans per piece, ordered N, E, S, W. They are copied from the static
 * table by piece type and turned by TrackEditorPieceExits.RotatePieceTo. In the game and track
 * test scenes a closed loop also passes the ordered piece objects and their grid cells to
 * TrackManager as checkpoints.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using RaceCentral;

public class trackChecker : MonoBehaviour
{
    /// <summary>
    /// Holds the exit flags for each piece type at rotation 0, indexed by PieceType from 0 to 24,
    /// with sides ordered N, E, S, W as in the walk below. Rows with every side false have no exit
    /// of their own; types 22 and 23 get theirs during the walk. AddPiece copies a row before
    /// rotating it, so the flag changes made later leave this shared table as it is.
    /// </summary>
    private static TrackEditorPieceExits[] _trackExits =
    {
        new TrackEditorPieceExits() {Exits = new[] {false, false, false, false}, TrackType = 0},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 1},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 2},
        new TrackEditorPieceExits() {Exits = new[] {false, false, true, true}, TrackType = 3},
        new TrackEditorPieceExits() {Exits = new[] {false, false, true, true}, TrackType = 4},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 5},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 6},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 7},
        new TrackEditorPieceExits() {Exits = new[] {false, false, true, true}, TrackType = 8},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 9},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 10},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 11},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 12},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 13},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 14},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 15},
        new TrackEditorPieceExits() {Exits = new[] {false, false, true, true}, TrackType = 16},
        new TrackEditorPieceExits() {Exits = new[] {false, false, true, true}, TrackType = 17},
        new TrackEditorPieceExits() {Exits = new[] {false, false, false, false}, TrackType = 18},
        new TrackEditorPieceExits() {Exits = new[] {false, false, true, true}, TrackType = 19},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 20},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 21},
        new TrackEditorPieceExits() {Exits = new[] {false, false, false, false}, TrackType = 22},
        new TrackEditorPieceExits() {Exits = new[] {false, false, false, false}, TrackType = 23},
        new TrackEditorPieceExits() {Exits = new[] {false, true, false, true}, TrackType = 24}
    };

    /// <summary>
    /// Holds every registered grid cell in the order AddPiece received them.
    /// </summary>
    private List<TrackEditorPiece> _Editortrack = new List<TrackEditorPiece>();
    /// <summary>
    /// Receives pieces in the order the walk in CalculateIsTrackReady reaches them, starting with
    /// the start piece.
    /// </summary>
    private List<TrackEditorPiece> _EditorsortedTrack = new List<TrackEditorPiece>();

    private static trackChecker _instance;

    /// <summary>
    /// Finds the first trackChecker in the loaded scenes on first use and caches it. Unity's null
    /// check makes a destroyed cached component compare as null, so it is then looked up again. The
    /// property returns null when the scene has none.
    /// </summary>
    public static trackChecker instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<trackChecker>();

            return _instance;
        }
    }

    /// <summary>
    /// Registers one grid cell. It builds a piece, copies the exit row for pieceType and rotates
    /// that copy by rotation quarter steps. pieceType must be from 0 to 24, or the table lookup
    /// throws IndexOutOfRangeException. pieceSize is kept as given and is compared later with
    /// Enums.BLOCK1X1 to choose the stepping rules.
    /// </summary>
    public void AddPiece(GameObject go, int x, int y, int pieceType, int rotation, int pieceStyle, int[] pieceSize, int paramOrder = 0, int paramPlace = 0)
    {
        var p = new TrackEditorPiece
        {
            TrackPieceGO = go,
            LocationX = x,
            LocationY = y,
            PieceType = pieceType,
            Rotation = rotation,
            PieceStyle = pieceStyle,
            Exits = new TrackEditorPieceExits {Exits = new bool[4], TrackType = pieceType, TrackRotation = rotation},
            PieceSize = pieceSize,
            OrderNumber = paramOrder,
            Place = paramPlace
        };

        // CopyTo fills the piece's own four-element array, so rotating or clearing flags later
        // does not reach the static row.
        _trackExits[p.PieceType].Exits.CopyTo(p.Exits.Exits, 0);

        // For example, type 3 has its S and W sides open; rotation 1 turns that into E and S.
        p.Exits.RotatePieceTo(rotation);

        _Editortrack.Add(p);
        // Types 22 and 23 are appended a second time, so the same object appears twice in
        // _Editortrack and every scan of that list meets it twice.
        if (p.PieceType == 22 || p.PieceType == 23)
        {
            _Editortrack.Add(p);
        }
    }

    /// <summary>
    /// Clears both lists. Rebuilding a track needs this, because CalculateIsTrackReady appends to
    /// _EditorsortedTrack without clearing it and changes the pieces' exit flags while it walks.
    /// </summary>
    public void EmptyLists()
    {
        _Editortrack.Clear();
        _EditorsortedTrack.Clear();
    }

    /// <summary>
    /// Returns false when any registered piece already sits at (paramX, paramY), and true for a
    /// free cell or an empty list. Every entry is checked, even after a match has been found.
    /// </summary>
    public bool TryFindPlace(int paramX, int paramY)
    {
        bool canBuild = true;

        for (int i = 0; i < _Editortrack.Count; ++i)
        {
            if (_Editortrack[i].LocationX == paramX && _Editortrack[i].LocationY == paramY)
            {
                canBuild = false;
            }
        }

        return canBuild;
    }

    /// <summary>
    /// Calculates if the track is working or not.
    /// </summary>
    /// <returns></returns>
    public bool CalculateIsTrackReady()
    {
        // Returns true only when as many pieces as there are counted blocks are chained exit to
        // entry, and the last of them leads back into the start piece. Each piece's entry flag is
        // cleared when the walk arrives, so the flag still set names its exit. isClosed stays
        // true, so the side loop below follows every side still flagged open.
        bool isClosed = true;
        int allBlocksIncludingPitsAsBlocks = 0; // all blocks in a track size
        int pitStopLanes = 0; // 2x2 = pit stop
        
        // count all the blocks and pit stops on the track
        for (int i = 0; i < _Editortrack.Count; ++i)
        {
            // Pieces whose type is in Enums.Blocks2x2 are tallied apart from the rest. Type 0,
            // DEFAULT_BACKGROUND_BLOCK1 and style 2 pieces are not counted at all. Integer
            // division then turns the 2x2 entries into blocks: four or six entries add one block,
            // and eight add two.
            if (Enums.Blocks2x2.Contains(_Editortrack[i].PieceType))
                pitStopLanes++;
            else if (_Editortrack[i].PieceType != Enums.DEFAULT_BACKGROUND_BLOCK1 && _Editortrack[i].PieceType != 0 && _Editortrack[i].PieceStyle != 2)
                allBlocksIncludingPitsAsBlocks++;
        }

        // count every pit stop as one block
        if (GameManager.IsActiveScene(Enums.Scene.TrackEditorScene))
            allBlocksIncludingPitsAsBlocks += (pitStopLanes / 4);
        else
            allBlocksIncludingPitsAsBlocks += (pitStopLanes / 4);

        TrackEditorPiece sTrack = new TrackEditorPiece();
        // find the main start piece
        try
        {
            // Single throws when no piece, or more than one piece, has type 2 with a style other
            // than 2. Either case is logged, and the track is reported as not ready.
            sTrack = _Editortrack.Single(s => s.PieceType == 2 && s.PieceStyle != 2);
        }
        catch (System.Exception e)
        {
            Debug.Log("2 startlines? " + e);
            return false;
        }

        // add the starting point to the sorted list
        _EditorsortedTrack.Add(sTrack);

        // direction is the side of the current piece that faces the previous piece, which is the
        // side the walk enters through. For the start piece it is 3 minus its rotation: rotation 0
        // gives W and rotation 1 gives S, both of which are open on a rotated start. A rotation
        // outside 0 to 3 leaves it at 0.
        int direction = 0; // far directon
        int exitIt = 0;
        int entranceSTrack = 0; // startpiece's entrance

        switch (_EditorsortedTrack[0].Rotation)
        {
            case 0:
                direction = 3;
                break;
            case 1:
                direction = 2;
                break;
            case 2:
                direction = 1;
                break;
            case 3:
                direction = 0;
                break;
        }
        // Saved so that the closing check can reopen the start's entry side, which the first pass
        // clears.
        entranceSTrack = direction;

        // main loop to go through and sort the track
        for (int i = 0; i < allBlocksIncludingPitsAsBlocks; ++i)
        {
            // if next piece doesn't get in the previous piece
            if (!(i < _EditorsortedTrack.Count && _EditorsortedTrack[i].Exits.Exits[direction]))
            {
                // if just next piece doesn't fit prev, try to change this so they match maybe?
                if (i < _EditorsortedTrack.Count)
                {
                    // if next piece is edit track start or block, fix em to fit prev and continue the track
                    if (_EditorsortedTrack[i].PieceType == 22 || _EditorsortedTrack[i].PieceType == 23)
                    {
                        // Types 22 and 23 become a straight: every side is closed except the one
                        // opposite the entry. For example, entering from W (3) leaves only E (1)
                        // open.
                        switch (direction)
                        {
                            case 0:
                                _EditorsortedTrack[i].Exits.Exits[3] = false;
                                _EditorsortedTrack[i].Exits.Exits[1] = false;
                                _EditorsortedTrack[i].Exits.Exits[0] = false;
                                _EditorsortedTrack[i].Exits.Exits[2] = true;
                                break;
                            case 1:
                                _EditorsortedTrack[i].Exits.Exits[2] = false;
                                _EditorsortedTrack[i].Exits.Exits[1] = false;
                                _EditorsortedTrack[i].Exits.Exits[0] = false;
                                _EditorsortedTrack[i].Exits.Exits[3] = true;
                                break;
                            case 2:
                                _EditorsortedTrack[i].Exits.Exits[3] = false;
                                _EditorsortedTrack[i].Exits.Exits[1] = false;
                                _EditorsortedTrack[i].Exits.Exits[2] = false;
                                _EditorsortedTrack[i].Exits.Exits[0] = true;
                                break;
                            case 3:
                                _EditorsortedTrack[i].Exits.Exits[3] = false;
                                _EditorsortedTrack[i].Exits.Exits[2] = false;
                                _EditorsortedTrack[i].Exits.Exits[0] = false;
                                _EditorsortedTrack[i].Exits.Exits[1] = true;
                                break;
                        }
                    }
                    else
                    {
                        // Any other piece with no flag on its entry side breaks the chain.
                        return false;
                    }
                }
                else
                {
                    // Here i has run past the sorted list, because the previous pass appended no
                    // next piece.
                    return false;
                }
            }


            // Closing the entry side leaves only exits open, so the walk never turns back toward
            // the previous piece.
            _EditorsortedTrack[i].Exits.Exits[direction] = false;

            for (int x = 0; x < 4; ++x)
            {
                if (isClosed == _EditorsortedTrack[i].Exits.Exits[x])
                {
                    int newX = 0;
                    int newY = 0;

                    // check for 1x1 block
                    if (_EditorsortedTrack[i].PieceSize[0] == Enums.BLOCK1X1[0] && _EditorsortedTrack[i].PieceSize[1] == Enums.BLOCK1X1[1])
                    {
                        // A 1x1 piece steps one cell through side x, and the next piece is entered
                        // through the opposite side, (x + 2) mod 4. For example, x = 1 (E) gives
                        // the offset (+1, 0) and sets direction to 3.
                        switch (x)
                        {
                            case 0: // N
                                direction = 2;
                                newX = 0;
                                newY = -1;
                                break;
                            case 1: // E
                                direction = 3;
                                newX = 1; 
                                newY = 0;
                                break;
                            case 2: // S
                                direction = 0;
                                newX = 0;
                                newY = 1;
                                break;
                            case 3: // W
                                direction = 1;
                                newX = -1;
                                newY = 0;
                                break;
                        }
                    }
                    else
                    {
                        // Larger pieces step two cells along the exit axis and one cell across it,
                        // with the offset chosen by the entry side. Place must be 0 or 2 when the
                        // entry side is at right angles to the exit, and 1 or 3 when it lies on
                        // the exit's axis. GameScene accepts any Place; a refused Place returns
                        // false.
                        switch (x)
                        {
                            case 0: // N
                                if (direction == 3)
                                {
                                    // For example, leaving N after entering from W with Place 0
                                    // steps by (+1, -2), and the next piece is entered through S.
                                    if (_EditorsortedTrack[i].Place == 2 || _EditorsortedTrack[i].Place == 0 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = 1;
                                        newY = -2;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else if (direction == 1)
                                {
                                    if (_EditorsortedTrack[i].Place == 2 || _EditorsortedTrack[i].Place == 0 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = -1;
                                        newY = -2;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (_EditorsortedTrack[i].Place == 1 || _EditorsortedTrack[i].Place == 3 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = -1;
                                        newY = -2;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                direction = 2;
                                break;
                            case 1: // E
                                // Leaving E after entering from N steps by (+2, +1); after
                                // entering from S it steps by (+2, -1).
                                if (direction == 0)
                                {
                                    if (_EditorsortedTrack[i].Place == 2 || _EditorsortedTrack[i].Place == 0 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = 2;
                                        newY = 1;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else if (direction == 2)
                                {
                                    if (_EditorsortedTrack[i].Place == 2 || _EditorsortedTrack[i].Place == 0 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = 2;
                                        newY = -1;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (_EditorsortedTrack[i].Place == 1 || _EditorsortedTrack[i].Place == 3 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = 2;
                                        newY = -1;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                direction = 3;
                                break;
                            case 2: // S
                                if (direction == 3)
                                {
                                    if (_EditorsortedTrack[i].Place == 2 || _EditorsortedTrack[i].Place == 0 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = 1;
                                        newY = 2;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else if (direction == 1)
                                {
                                    if (_EditorsortedTrack[i].Place == 2 || _EditorsortedTrack[i].Place == 0 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = -1;
                                        newY = 2;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (_EditorsortedTrack[i].Place == 1 || _EditorsortedTrack[i].Place == 3 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = 1;
                                        newY = 2;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                direction = 0;
                                break;
                            case 3: // W
                                // Leaving W after entering from N steps by (-2, +1); after
                                // entering from S it steps by (-2, -1).
                                if (direction == 0)
                                {
                                    if (_EditorsortedTrack[i].Place == 2 || _EditorsortedTrack[i].Place == 0 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = -2;
                                        newY = 1;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else if (direction == 2)
                                {
                                    if (_EditorsortedTrack[i].Place == 2 || _EditorsortedTrack[i].Place == 0 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = -2;
                                        newY = -1;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (_EditorsortedTrack[i].Place == 1 || _EditorsortedTrack[i].Place == 3 || GameManager.CurrentScene == Enums.Scene.GameScene)
                                    {
                                        newX = -2;
                                        newY = 1;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                direction = 1;
                                break;
                        }
                    }
                    
                    // The offsets are relative to the current piece's stored cell, so adding that
                    // cell gives the next piece's grid cell.
                    newX += _EditorsortedTrack[i].LocationX;
                    newY += _EditorsortedTrack[i].LocationY;

                    // Only cells with both coordinates from 2 to 11 are searched. A step outside
                    // that square ends the check with false.
                    if (newY >= 2 && newX >= 2 && newY < 12 && newX < 12)
                    {
                        // find the next piece
                        TrackEditorPiece foundPiece = new TrackEditorPiece();

                        // Find returns the first piece stored at the cell. If no piece is there,
                        // the chain is broken.
                        if (_Editortrack.Any(s => s.LocationX == newX && s.LocationY == newY))
                        {
                            foundPiece = _Editortrack.Find(s => (s.LocationX == newX && s.LocationY == newY));
                        }
                        else
                        {

                            return false;
                        }

                        // An ordinary piece is appended and becomes the next piece to walk.
                        // Reaching the start before every block has been sorted appends nothing,
                        // so unless another open side adds a piece, the next pass finds i past the
                        // list and fails.
                        if (foundPiece.PieceType != 2 && foundPiece.PieceType != 0 && foundPiece.PieceType != Enums.DEFAULT_BACKGROUND_BLOCK1 && foundPiece.PieceStyle != 2)
                        {
                            _EditorsortedTrack.Add(foundPiece);
                        }
                        else
                        {
                            if (foundPiece.PieceType == 0 || foundPiece.PieceType == Enums.DEFAULT_BACKGROUND_BLOCK1 || foundPiece.PieceStyle == 2)
                            {
                                // Stepping onto an empty cell, a background block or a style 2
                                // piece fails the track.
                                return false;
                            }
                            else if (_EditorsortedTrack.Count == allBlocksIncludingPitsAsBlocks && foundPiece.PieceType == 2)
                            {

                                // check if end piece fits to the first piece
                                _EditorsortedTrack[0].Exits.Exits[entranceSTrack] = true;
                                // get the end piece's exit, to further check if in fits the start piece
                                for (int a = 0; a < 4; ++a)
                                {
                                    // Keeps the highest-numbered side still open on the last
                                    // sorted piece. Its entry is already cleared, so this side is
                                    // its exit.
                                    if (_EditorsortedTrack[_EditorsortedTrack.Count - 1].Exits.Exits[a])
                                        exitIt = a;
                                }

                                // The exit is mapped to the start's side that faces it, (exitIt +
                                // 2) mod 4. For example, a last exit on E (1) needs the start open
                                // on W (3); the start's entry flag was set back just above.
                                switch (exitIt)
                                {
                                    case 0:
                                        entranceSTrack = 2;
                                        break;
                                    case 1:
                                        entranceSTrack = 3;
                                        break;
                                    case 2:
                                        entranceSTrack = 0;
                                        break;
                                    case 3:
                                        entranceSTrack = 1;
                                        break;
                                }

                                // The loop counts as closed only if the start has that side open.
                                if (_EditorsortedTrack[0].Exits.Exits[entranceSTrack])
                                {
                                    // do not want to load checkpoints with a trackstart or trackend
                                    if (GameManager.IsActiveScene(Enums.Scene.GameScene) || GameManager.IsActiveScene(Enums.Scene.TrackTestScene))
                                    {
                                        // Passes on the first allBlocksIncludingPitsAsBlocks
                                        // sorted pieces in walk order, each with its grid cell as
                                        // a Vector2 (x, y).
                                        GameObject[] trackpieces = new GameObject[allBlocksIncludingPitsAsBlocks];
                                        Vector2[] trackGridLocations = new Vector2[allBlocksIncludingPitsAsBlocks];
                                        for (int q = 0; q < allBlocksIncludingPitsAsBlocks; ++q)
                                        {
                                            trackpieces[q] = _EditorsortedTrack[q].TrackPieceGO;
                                            trackGridLocations[q] = new Vector2(_EditorsortedTrack[q].LocationX, _EditorsortedTrack[q].LocationY);
                                        }
                                        TrackManager.instance.setCheckpointsSorted(trackpieces, trackGridLocations);
                                    }
                                    
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                                    
                            }

                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        // Reached when the block tally is zero, or when the walk ends without closing on the
        // start.
        return false;
    }

    /// <summary>
    /// Returns the larger of the two lengths. On a tie it returns rowLength, which then equals
    /// collLength.
    /// </summary>
    private int CheckTrackPreviewSize(int rowLength, int collLength)
    {
        if (collLength > rowLength)
            return collLength;
        else
            return rowLength;
    }

    /// <summary>
    /// Calculates the size of the track block 2D array
    /// </summary>
    /// <param name="trackBlocks"></param>
    /// <param name="trackBlocksType"></param>
    /// <returns></returns>
    private int CalculatePreviewTrackWidth(int[] trackBlocks, int[] trackBlocksType)
    {
        // Reads trackBlocks as a flat grid GRIDSIZEMAX cells wide, where index i lies in row i /
        // GRIDSIZEMAX and column i % GRIDSIZEMAX. startIt and stopIt track the smallest row and
        // column, and y and x the largest, over cells that are not 0, not
        // DEFAULT_BACKGROUND_BLOCK1 and whose type entry is not 2. trackBlocksType must be at
        // least as long as trackBlocks.
        int startIt = Constants.GRIDSIZEMAX, stopIt = Constants.GRIDSIZEMAX;
        int y = 0, x = 0;

        for (int i = 0; i < trackBlocks.Length; ++i)
        {
            // skip these blocks
            if (trackBlocks[i] != 0 && trackBlocks[i] != Enums.DEFAULT_BACKGROUND_BLOCK1 && trackBlocksType[i] != 2)
            {
                if (i / Constants.GRIDSIZEMAX < startIt)
                    startIt = i / Constants.GRIDSIZEMAX;

                if (i % Constants.GRIDSIZEMAX < stopIt)
                    stopIt = i % Constants.GRIDSIZEMAX;

                if (i / Constants.GRIDSIZEMAX > y)
                    y = i / Constants.GRIDSIZEMAX;

                if (i % Constants.GRIDSIZEMAX > x)
                    x = i % Constants.GRIDSIZEMAX;
            }
        }

        // minus because of the arrays that start from 0
        int rowLength = y - startIt + 1;
        // For example, blocks spanning rows 3 to 5 and columns 4 to 9 give rowLength 3 and
        // collLength 6, so the width is 6. With no counted block the minima stay at GRIDSIZEMAX
        // and the maxima at 0, so both lengths are 1 - GRIDSIZEMAX.
        int collLength = x - stopIt + 1;

        // return the bigger value as track preview is a square
        int sizeOfArray = CheckTrackPreviewSize(rowLength, collLength);
        return sizeOfArray;
    }

    public bool IsTrackBlocks(int[] paramTrack, int[] paramTrackType)
    {
        // True when at least one counted block exists. With none, the width is 1 - GRIDSIZEMAX,
        // which is not positive when GRIDSIZEMAX is at least 1.
        if (CalculatePreviewTrackWidth(paramTrack, paramTrackType) > 0)
            return true;

        return false;
    }
}

/// <summary>
/// Holds one registered grid cell: its scene object, cell coordinates, type, rotation, style,
/// rotated exit flags, size and Place. For pieces that are not 1x1, Place decides which entry sides
/// the walk accepts.
/// </summary>
public class TrackEditorPiece
{
    public GameObject TrackPieceGO { get; set; }
    public int LocationX { get; set; }
    public int LocationY { get; set; }
    public int OrderNumber { get; set; }
    public int PieceType { get; set; }
    public int Rotation { get; set; }
    public int PieceStyle { get; set; }
    public TrackEditorPieceExits Exits { get; set; }
    public int[] PieceSize { get; set; }
    public int Place { get; set; }
}

/// <summary>
/// Holds the exit flags of one piece, indexed N, E, S, W. TrackType and TrackRotation record the
/// values given to AddPiece; RotatePieceTo changes only Exits.
/// </summary>
public class TrackEditorPieceExits
{
    public int TrackType { get; set; }
    public int TrackRotation { get; set; }
    public bool[] Exits { get; set; }

    /// <summary>
    /// Each step shifts the flags one place toward index 0, with index 0 wrapping to 3, which turns
    /// the piece a quarter. For example, E and W open, {F,T,F,T}, becomes N and S open, {T,F,T,F},
    /// after one step, and four steps return to the start. A zero or negative rotation leaves the
    /// flags as they are.
    /// </summary>
    public void RotatePieceTo(int rotation)
    {
        for (int i = 0; i < rotation; ++i)
        {
            var b = new bool[4];
            for (int j = 0; j < Exits.Length; ++j)
            {
                if (j == 0)
                {
                    b[3] = Exits[0];
                }
                else
                {
                    b[j - 1] = Exits[j];
                }
            }
            // Each step replaces Exits with a new array and leaves the previous array untouched.
            Exits = b;
        }
    }
}
