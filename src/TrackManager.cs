/*
 * Builds the playable track from the flat grid arrays in GameManager and then tracks lap progress
 * through checkpoints. setUpTrack has to run in a fixed order: CheckTrackType sets TrackType,
 * which SetCarManagerEffects and the decoration filter in generateTrack both read. generateTrack
 * must run before GetPhysicObjectsDefaultPositions, because it fills the list of physics objects
 * whose transforms are stored. generateTrack instantiates block models only inside the track's
 * bounding box plus a two-cell margin, registers road pieces with trackChecker, and places the
 * cars. While playing, getCheckpoint, setUpLap and isAllCheckpointsDriven use the active state of
 * the checkpoint objects to mark which ones have been driven.
 */
using System.Collections.Generic;
using System.Linq;
using RaceCentral;
using TrackTypeCategorys = RaceCentral.Enums.TrackTypeCategorys;
using UnityEngine;
public class TrackManager : MonoBehaviour {
    private static TrackManager _instance;

    /// <summary>
    /// Found lazily with FindObjectOfType on first use and cached; stays null if none exists.
    /// </summary>
    public static TrackManager instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<TrackManager>();
            }

            return _instance;
        }
    }

    private const string WHEELPILES = "WheelPiles";

    private const string HAYPILES = "Haypiles";

    public List<GameObject> CheckPoints;

    public GameObject[] AiCheckPoints;
    public Vector2[] CheckpointPositions;
    public Vector2[] AiCheckpointPositions;
    /// <summary>
    /// Decoration block numbers accepted for the current TrackType; any type not listed here gets
    /// the asphalt set.
    /// </summary>
    private int[] AllowedDecorations {
        get {
            if (TrackType == TrackTypeCategorys.Asphalt) {
                return Constants.ASPHALTDECORATIONS;
            }

            if (TrackType == TrackTypeCategorys.Gravel) {
                return Constants.RALLYDECORATIONS;
            }

            if (TrackType == TrackTypeCategorys.Graveyard) {
                return Constants.GRAVEYARDDECORATIONS;
            }

            if (TrackType == TrackTypeCategorys.Winter) {
                return Constants.WINTERDECORATIONS;
            }

            return Constants.ASPHALTDECORATIONS;
        }
    }

    [HideInInspector]
    public TrackTypeCategorys TrackType;

    /// <summary>
    /// Looks up the component again on every access.
    /// </summary>
    private Block3dModelsControl ModelControl
    {
        get
        {
            return GetComponent<Block3dModelsControl>();
        }
    }

    /// <summary>
    /// These three lists are parallel: entry i of each default list belongs to entry i of
    /// TrackPhysicObjs, and SetPhysicObjectsDefaultPositions depends on that.
    /// </summary>
    private List<Transform> TrackPhysicObjs = new List<Transform>();

    private List<Vector3> TrackPhysicObjsDefaultPositions = new List<Vector3>();

    private List<Quaternion> TrackPhysicObjsDefaultRotations = new List<Quaternion>();

    private List<CarManager> CarManagers = new List<CarManager>();

    private int trackendY;

    private int trackendX;

    private int checkPointsDriven;

    public SimpleGridSystem gridSystem;

    public OutEffects TrackEffects;

    private bool TrackReady = true;

    void Start () {
        
    }

    /// <summary>
    /// The start bounds begin at the grid size and the end bounds at 0, so
    /// CalculateGenerateTrackWidth can shrink and grow them toward the real track cells.
    /// </summary>
    private int trackstartY = Constants.GRIDSIZEMAX;

    private int trackstartX = Constants.GRIDSIZEMAX;

    private void OnDisable()
    {

        // These removals mirror the subscriptions in SetCarManagerEffects for each track type;
        // when one of the two methods changes, the other has to change to match.
        if (TrackType == TrackTypeCategorys.Gravel && CarManagers[0] != null)
        {
            CarManagers[0].OnConeHit -= TrackEffects.PlayHayEffect;
            CarManagers[0].OnFenceHit -= TrackEffects.PlayWallHitEffect;
        }


        if (TrackType == TrackTypeCategorys.Asphalt && CarManagers[0] != null)
        {
            CarManagers[0].OnConeHit -= TrackEffects.PlayWallHitEffect;
            CarManagers[0].OnFenceHit -= TrackEffects.PlayWallHitEffect;
        }


        if (TrackType == TrackTypeCategorys.Graveyard && CarManagers[0] != null)
        {
            CarManagers[0].OnFenceHit -= TrackEffects.PlayWallHitEffect;
            CarManagers[0].OnDestructableHit -= TrackEffects.PlayCoffinHitEffect;
        }

        if (TrackType == TrackTypeCategorys.Winter && CarManagers[0] != null)
        {
            CarManagers[0].OnConeHit -= TrackEffects.PlayWallHitEffect;
            CarManagers[0].OnFenceHit -= TrackEffects.PlayWallHitEffect;
        }

    }

    public void setUpTrack()
    {
        
        // TrackType must be set before the effect wiring and before decoration filtering read it.
        CheckTrackType();
        SetCarManagerEffects();
        generateTrack();
        // Runs after generateTrack so the physics objects it collected already exist.
        GetPhysicObjectsDefaultPositions();
        FindObjectOfType<BFSSkybox>().UpdateSkybox();
    }

    public void setUpLap() {
        // Reactivating every checkpoint resets lap progress, because isAllCheckpointsDriven counts
        // inactive checkpoints.
        for (int i = 0; i < CheckPoints.Count; i++)
        {
            CheckPoints[i].SetActive(true);
        }

        checkPointsDriven = 0;
    }

    public void getCheckpoint(GameObject CP)
    {
        // Every score entry whose Name equals the local Nickname is updated; its total goes up on
        // every trigger, even when the checkpoint is out of order.
        for(int i = 0; i < GameManager.RaceHighScore.Count; i++)
        {
            if(GameManager.RaceHighScore[i].Name == GameManager.Nickname)
            {
                GameManager.RaceHighScore[i].totalCheckPointsDriven++;

                if (TrackReady)
                {
                    // On a ready track only the next expected checkpoint counts, so checkpoints
                    // must be driven in list order.
                    if (CheckPoints[GameManager.RaceHighScore[i].CurrentCheckpoint] == CP)
                    {
                        CP.SetActive(false);
                        GameManager.RaceHighScore[i].CurrentCheckpoint += 1;
                    }

                    if (GameManager.RaceHighScore[i].CurrentCheckpoint == CheckPoints.Count)
                    {
                        // CurrentCheckpoint wraps back to 0 at the end of the list only while
                        // isFirstLap is set; otherwise it stays equal to CheckPoints.Count.
                        if (GameManager.isFirstLap)
                        {
                            GameManager.RaceHighScore[i].CurrentCheckpoint = 0;
                        }
                    }
                }
                else
                {
                    // On a track that is not ready, any checkpoint touched counts, which suits the
                    // unordered list gathered by tag in generateTrack.
                    CP.SetActive(false);
                    GameManager.RaceHighScore[i].CurrentCheckpoint += 1;
                }
            }
        }
    }

    public void DisapleAllCheckpointsAndStartline()
    {
        for(int i = 0; i < CheckPoints.Count; i++)
        {
            CheckPoints[i].SetActive(false);
        }

        // GameObject.Find only finds active objects, so the finish line must still be active when
        // this runs.
        GameObject.Find(Enums.FINISHLINE).SetActive(false);
    }

    public bool isAllCheckpointsDriven()
    {
        checkPointsDriven = 0; 
        for(int i = 0; i < CheckPoints.Count; i++)
        {
            if (!CheckPoints[i].activeSelf)
            {
                checkPointsDriven++;
            }
        }

        // True only when every checkpoint is inactive; an empty list also returns true.
        if(checkPointsDriven == CheckPoints.Count)
        {
            return true;
        }

        return false;
    }

    public void generateTrack()
    {
        Quaternion quat = new Quaternion(0,0,0,0);
        int startingPiecePosInList = 0;

        int trackgrid = 0;

        List<int> indexList = new List<int>();

        string startingDirection = Enums.RIGHT;

        // The bounding box has to be known before SetTrackGrid and the placement window below can
        // use it.
        CalculateGenerateTrackWidth();

        trackgrid = SetTrackGrid();
        
        int[] blockNumbers = new int[GameManager.Track.Length];
        int[] rotatesArray = new int[GameManager.Track_rotates.Length];
        int[] blockTypes = new int[GameManager.Track_Block_Type.Length];
        int[] blockTypesSpecial = new int[GameManager.Track_Block_Special.Length];

        //Copy track instead of reading from GameManager for more flexible use..

        for (int i = 0; i < blockNumbers.Length; i++)
        {
            // All four GameManager arrays must be at least as long as Track. Later steps zero
            // parts of 2x2 blocks in these copies and still read the untouched values from
            // GameManager.
            blockNumbers[i] = GameManager.Track[i];
            rotatesArray[i] = GameManager.Track_rotates[i];
            blockTypes[i] = GameManager.Track_Block_Type[i];
            blockTypesSpecial[i] = GameManager.Track_Block_Special[i];

        }

        trackChecker tc = GetComponent<trackChecker>();

        int blocksX = 0;
        int blocksY = 0;

        int[,] testArray = AiUtil.Reshape1DTo2D(blockNumbers, Constants.GRIDSIZEMAX, Constants.GRIDSIZEMAX, ref blocksX, ref blocksY);

        int GridPos = 0;

        for (int i = 0; i < blockNumbers.Length; i++)
        {
            
            // Row is i / grid size and column is i % grid size. Only cells within two of the
            // track's bounding box are built: with rows 5 to 12 and columns 3 to 10, rows 3 to 14
            // and columns 1 to 12 are built, 144 cells.
            if (i/Constants.GRIDSIZEMAX >= trackstartY-2 && i%Constants.GRIDSIZEMAX >= trackstartX-2 && i/Constants.GRIDSIZEMAX <= trackendY+2 && i%Constants.GRIDSIZEMAX <= trackendX+2)
            { 

                quat = RotationToQuaternion(rotatesArray[i]);

                // A block number of 2 that is not a decoration sets the car start. GridPos counts
                // only the built cells, so the start is stored as its position among built cells,
                // not as a grid index. If there are several, the last one scanned wins.
                if (blockNumbers[i] == 2 && blockTypes[i] != 2)
                {
                    startingPiecePosInList = GridPos;

                    if (rotatesArray[i] == 0)
                    {
                        startingDirection = Enums.RIGHT;
                    }
                    else if (rotatesArray[i] == 1)
                    {
                        startingDirection = Enums.UP;
                    }
                    else if (rotatesArray[i] == 2)
                    {
                        startingDirection = Enums.LEFT;
                    }
                    else if (rotatesArray[i] == 3)
                    {
                        startingDirection = Enums.DOWN;
                    }
                }

                GridPos++;

                // Jos on 2x2 blockki, nollaa muut paitsi ensimmäinen.


                int[] blockType = Enums.BLOCK1X1;
                // Reads the original Track value, so cells of a 2x2 block that were already zeroed
                // in the copy are still typed BLOCK2X2; indexList keeps them from being expanded
                // again.
                if (Enums.Blocks2x2.Contains(GameManager.Track[i]))
                {
                    blockType = Enums.BLOCK2X2;
                }



                bool isIndexInList = false;

                for (int j = 0; j < indexList.Count; j++)
                {
                    if (indexList[j] == i)
                    {
                        isIndexInList = true;
                        break;
                    }
                }

                // blockType is compared by reference, which works because it is assigned the same
                // Enums.BLOCK2X2 array.
                if (!isIndexInList && blockType == Enums.BLOCK2X2)
                {
                    int rotation = rotatesArray[i];

                    // BLOCK2X2[0] gives the rows and [1] the columns of the footprint, which
                    // always runs right and down from the first scanned cell i. The rotation
                    // decides which one of the four cells keeps the block data: (0,0) for 0, the
                    // cell below for 1, the diagonal cell for 2 and the cell to the right for 3.
                    for (int y = 0; y < Enums.BLOCK2X2[0]; y++)
                    {
                        for (int x = 0; x < Enums.BLOCK2X2[1]; x++)
                        {
                            if (rotation == 0)
                            {
                                if (!(y == 0 && x == 0))
                                {
                                    blockNumbers[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                    rotatesArray[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                    blockTypes[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                }

                            }
                            else if (rotation == 1)
                            {
                                if (!(y == 1 && x == 0))
                                {
                                    blockNumbers[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                    rotatesArray[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                    blockTypes[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                }

                            }
                            else if (rotation == 2)
                            {
                                if (!(y == 1 && x == 1))
                                {
                                    blockNumbers[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                    rotatesArray[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                    blockTypes[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                }

                            }
                            else if (rotation == 3)
                            {
                                if (!(y == 0 && x == 1))
                                {
                                    blockNumbers[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                    rotatesArray[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                    blockTypes[i + x + (y * Constants.GRIDSIZEMAX)] = 0;
                                }

                            }

                            int index = i + x + (y * Constants.GRIDSIZEMAX);
                            // Records all four footprint cells so that none of them is treated as
                            // the first cell of a new 2x2 block later in the scan.
                            indexList.Add(index);
                        }
                    }
                }



                //laita paikalleen..
                if (blockTypes[i] != 2)
                {
                    // Every non-decoration cell in the window gets a model, including cells zeroed
                    // above, which get block 0 of type 0.
                    GameObject tile = ModelControl.SetModelInTrack(this.gameObject, blockNumbers[i], blockTypes[i]);
                    tile.transform.localRotation = quat;
                    tile.GetComponent<Transform>().localScale = new Vector3(0.6f, 0.6f, 0.6f);

                    FindPhysicObjects(tile);
                    if (blockNumbers[i] != 0 || blockNumbers[i] != Enums.DEFAULT_BACKGROUND_BLOCK1)
                    {
                        Vector2 pos = AiUtil.Get2DCoordinates(i);



                        if (tc.TryFindPlace((int)pos.x, (int)pos.y))
                        {



                            // Tests the copy, so only the cell that kept the 2x2 data registers
                            // the block; zeroed cells fall to the else branch, where the non-zero
                            // check skips them.
                            if (Enums.Blocks2x2.Contains(blockNumbers[i]))
                            {
                                // Check rotation
                                if (GameManager.Track_rotates[i] == 0)
                                {
                                    for (int y = 0; y < Enums.BLOCK2X2[0]; y++)
                                    {

                                        for (int x = 0; x < Enums.BLOCK2X2[1]; x++)
                                        {
                                            int index = i + x + (Constants.GRIDSIZEMAX * y);
                                            tc.AddPiece(tile, (int)pos.x + x, (int)pos.y + y, GameManager.Track[index], GameManager.Track_rotates[i], blockTypes[i], blockType, i, 0);
                                        }
                                    }
                                }
                                else if (GameManager.Track_rotates[i] == 1)
                                {
                                    for (int y = 0; y < Enums.BLOCK2X2[0]; y++)
                                    {

                                        for (int x = 0; x < Enums.BLOCK2X2[1]; x++)
                                        {
                                            int index = i + x - (Constants.GRIDSIZEMAX * y);
                                            tc.AddPiece(tile, (int)pos.x + x, (int)pos.y - y, GameManager.Track[index], GameManager.Track_rotates[i], blockTypes[i], blockType, i, 0);
                                        }
                                    }
                                }
                                else if (GameManager.Track_rotates[i] == 2)
                                {
                                    for (int y = 0; y < Enums.BLOCK2X2[0]; y++)
                                    {

                                        for (int x = 0; x < Enums.BLOCK2X2[1]; x++)
                                        {
                                            int index = i - x - (Constants.GRIDSIZEMAX * y);
                                            tc.AddPiece(tile, (int)pos.x - x, (int)pos.y - y, GameManager.Track[index], GameManager.Track_rotates[i], blockTypes[i], blockType, i, 0);
                                        }
                                    }
                                }
                                else if (GameManager.Track_rotates[i] == 3)
                                {
                                    for (int y = 0; y < Enums.BLOCK2X2[0]; y++)
                                    {

                                        for (int x = 0; x < Enums.BLOCK2X2[1]; x++)
                                        {
                                            int index = i - x + (Constants.GRIDSIZEMAX * y);
                                            tc.AddPiece(tile, (int)pos.x - x, (int)pos.y + y, GameManager.Track[index], GameManager.Track_rotates[i], blockTypes[i], blockType, i, 0);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (blockNumbers[i] != 0)
                                {
                                    tc.AddPiece(tile, (int)pos.x, (int)pos.y, blockNumbers[i], GameManager.Track_rotates[i], blockTypes[i], blockType, i, 0);


                                }
                            }
                        }

                    }
                    
                }


                //Spawn decoration block
                else
                {
                    // Block type 2 cells are decorations; a number not allowed for this track type
                    // becomes block 18, using the track type's value as its block type.
                    if (!AllowedDecorations.Contains(blockNumbers[i]))
                    {
                        blockNumbers[i] = 18;
                        blockTypes[i] = (int)TrackType;
                    }

                    GameObject decorationTile = ModelControl.SetModelInTrack(this.gameObject, blockNumbers[i], blockTypes[i]);
                    decorationTile.transform.localRotation = quat;
                    decorationTile.GetComponent<Transform>().localScale = new Vector3(0.6f, 0.6f, 0.6f);
                }




            }
        }

        TrackReady = tc.CalculateIsTrackReady();

        // When trackChecker reports the track as not ready, checkpoints are gathered by tag
        // instead of through setCheckpointsSorted, and getCheckpoint then accepts them in any
        // order.
        if (!TrackReady)
        {
            GameObject[] arr = GameObject.FindGameObjectsWithTag(Enums.CHECKPOINT);
            CheckPoints = new List<GameObject>(arr);
        }

        int gridId = 0;   

        gridSystem.SetObjectsInGrid();

        // Uses the car registered by SetCarManagerEffects if there is one, otherwise looks up the
        // object named Car1. trackgrid + 1 equals the CellsXLimit that SetTrackGrid set.
        if (CarManagers.Count > 0)
        {
            CarManagers[0].setCarsPosition(startingPiecePosInList, startingDirection, GameObject.Find("GameManager").GetComponent<CarControl>().carBody, gridId, trackgrid + 1, GameManager.selectedCar.HatObj);
        }
        else
        {
            if (GameObject.Find("Car1") != null)
            {
                var ob = (GameObject.Find("Car1"));
                CarManagers.Add(ob.GetComponent<CarManager>());
            }
            CarManagers[0].setCarsPosition(startingPiecePosInList, startingDirection, GameObject.Find("GameManager").GetComponent<CarControl>().carBody, gridId, trackgrid + 1, GameManager.selectedCar.HatObj);
        }


        // Resources.UnloadUnusedAssets frees assets that nothing references any more after the
        // build.
        ClearAllPublicBlocks();
        

    }  
    
    private void CalculateGenerateTrackWidth()
    {

        for (int i = 0; i < GameManager.Track.Length; i++)
        {
           
            // Decorations (block type 2), empty cells and the default background block are left
            // out, so the bounds cover only the real track. With a grid size of 20, index 47 is
            // row 2, column 7.
            if (GameManager.Track[i] != 0 && GameManager.Track[i] != Enums.DEFAULT_BACKGROUND_BLOCK1 && GameManager.Track_Block_Type[i] != 2)
            {
                if (i/Constants.GRIDSIZEMAX < trackstartY)
                {
                    trackstartY = i/Constants.GRIDSIZEMAX;
                }
                if(i%Constants.GRIDSIZEMAX < trackstartX)
                {
                    trackstartX = i%Constants.GRIDSIZEMAX;
                }
                

                if (i / Constants.GRIDSIZEMAX > trackendY)
                {
                    trackendY = i / Constants.GRIDSIZEMAX;
                }
                if (i %Constants.GRIDSIZEMAX > trackendX)
                {
                    trackendX = i %Constants.GRIDSIZEMAX;
                }
            }
        }  
    }
    
    private int SetTrackGrid()
    {
        int trackColumns = 2;
        // Track width plus a margin: with columns 3 to 10 this gives 11, and the grid system's
        // column limit becomes 12.
        trackColumns = trackendX-trackstartX + 4;

        gridSystem.CellsXLimit = trackColumns+1;

        return trackColumns;
    }

    /// <summary>
    /// Returns one less than the number of checkpoints in the list.
    /// </summary>
    public int GetNumOfCheckpoints() {
        return (CheckPoints.Count - 1);
    }

    public void setCheckpointsSorted(GameObject[] paramSortedTrack, Vector2[] blockPositionsInGrid) {
        AiCheckPoints = new GameObject[(paramSortedTrack.Length - 1)];
        CheckPoints = new List<GameObject>();

        CheckpointPositions = new Vector2[(paramSortedTrack.Length - 1)];
        AiCheckpointPositions = new Vector2[(paramSortedTrack.Length - 1)];
        Vector2 blockPos;

        // Entry 0 of the sorted blocks gives no checkpoint, so the position arrays are one shorter
        // than the input. A block listed twice adds its CheckPoint child only once, but it still
        // gets a position entry.
        for (int i = 0; i < paramSortedTrack.Length; i++) {
            if (i == 0) {
                blockPos = new Vector2(blockPositionsInGrid[i].x, blockPositionsInGrid[i].y);
            }
            else {
                if (!CheckPoints.Contains(paramSortedTrack[i].transform.FindChild("CheckPoint").gameObject)) {
                    CheckPoints.Add(paramSortedTrack[i].transform.FindChild("CheckPoint").gameObject);
                }
                blockPos = new Vector2(blockPositionsInGrid[i].x, blockPositionsInGrid[i].y);
                // Centre of the grid cell with y negated: with cell size 10 by 10, block (3, 2)
                // gives (35, -25). The y half-offset uses CellSize.x, so this holds for square
                // cells.
                CheckpointPositions[i-1] = new Vector2(blockPos.x * gridSystem.CellSize.x + (gridSystem.CellSize.x / 2), -(blockPos.y * gridSystem.CellSize.y + (gridSystem.CellSize.x / 2)));
            }

        }
    }

    private Vector2 getCheckpointPosition(int paramCheckpoint) {
        return CheckpointPositions[paramCheckpoint];
    }


    /// <summary>
    /// Rotation 0, and any value above 3, returns the identity. Values 1, 2 and 3 give quarter
    /// turns of 90, 180 and 270 degrees about Z when read as unit quaternions, which matches the
    /// right, up, left and down start directions in generateTrack.
    /// </summary>
    Quaternion RotationToQuaternion(int paramRotate)
    {
        Quaternion sampleQuat;
        sampleQuat = new Quaternion();

        if (paramRotate == 0)
        {
            sampleQuat = new Quaternion(0, 0, 0, 1);
        }
        else if (paramRotate == 1)
        {
            sampleQuat = new Quaternion(0, 0, 1, 1);
        }
        else if (paramRotate == 2)
        {
            sampleQuat = new Quaternion(0, 0, 1, 0);
        }
        else if (paramRotate == 3)
        {
            sampleQuat = new Quaternion(0, 0, 1, -1);
        }
        else if (paramRotate > 3)
        {
            sampleQuat = new Quaternion(0, 0, 0, 1);
        }

        return sampleQuat;
    }

    private void FindPhysicObjects(GameObject paramBlock)
    {
        // Collects the transform of every Rigidbody2D in the block, so that
        // SetPhysicObjectsDefaultPositions can later put movable track objects back where they
        // started.
        Rigidbody2D[] arr = paramBlock.GetComponentsInChildren<Rigidbody2D>();

        for (int i = 0; i < arr.Length; i++)
        {
            TrackPhysicObjs.Add(arr[i].gameObject.GetComponent<Transform>());
        }
    }


    public void SetPhysicObjectsDefaultPositions()
    {
        for (int i = 0; i < TrackPhysicObjs.Count; i++)
        {
            // Restores local position and rotation only; other physics state on the bodies is not
            // touched here.
            TrackPhysicObjs[i].localPosition = TrackPhysicObjsDefaultPositions[i];
            TrackPhysicObjs[i].localRotation = TrackPhysicObjsDefaultRotations[i];
        }
    }


    private void GetPhysicObjectsDefaultPositions()
    {
        for (int i = 0; i < TrackPhysicObjs.Count; i++)
        {
            // Appends to the default lists, so their indices follow TrackPhysicObjs only when both
            // are filled in the same order.
            TrackPhysicObjsDefaultPositions.Add(TrackPhysicObjs[i].localPosition);
            TrackPhysicObjsDefaultRotations.Add(TrackPhysicObjs[i].localRotation);
        }
    }

    private void CheckTrackType()
    {
        // The first cell whose block type is 0, 1, 3 or 4 decides the track type; decoration type
        // 2 and any other value are skipped. If no cell matches, TrackType keeps its previous
        // value.
        for (int i = 0; i < GameManager.Track_Block_Type.Length; i++)
        {
            if (GameManager.Track_Block_Type[i] == 0)
            {
                TrackType = TrackTypeCategorys.Asphalt;
                break;
            }
            else if (GameManager.Track_Block_Type[i] == 1)
            {
                TrackType = TrackTypeCategorys.Gravel;
                break;
            }
            else if(GameManager.Track_Block_Type[i] == 3)
            {
                TrackType = TrackTypeCategorys.Graveyard;
                break;
            }
            else if(GameManager.Track_Block_Type[i] == 4)
            {
                TrackType = TrackTypeCategorys.Winter;
                break;
            }
        }
    }

    private void ClearAllPublicBlocks()
    {
        Resources.UnloadUnusedAssets();
    }

    private void SetCarManagerEffects()
    {
        if (GameObject.Find("Car1") != null)
        {
            var ob = (GameObject.Find("Car1"));
            // Adds Car1 only once, so generateTrack and later calls reuse the same CarManager at
            // index 0.
            if (!CarManagers.Contains(ob.GetComponent<CarManager>()))
            {
                CarManagers.Add(ob.GetComponent<CarManager>());
            }
        }
        // Hit events are wired only on CarManagers[0], with handlers chosen by track type;
        // OnDisable removes the same pairs.
        if (TrackType == TrackTypeCategorys.Gravel)
        {
            CarManagers[0].OnConeHit += TrackEffects.PlayHayEffect;
            CarManagers[0].OnFenceHit += TrackEffects.PlayWallHitEffect;
        }

        if (TrackType == TrackTypeCategorys.Asphalt)
        {
            CarManagers[0].OnConeHit += TrackEffects.PlayWallHitEffect;
            CarManagers[0].OnFenceHit += TrackEffects.PlayWallHitEffect;
        }


        if (TrackType == TrackTypeCategorys.Graveyard)
        {
            CarManagers[0].OnFenceHit += TrackEffects.PlayWallHitEffect;
            CarManagers[0].OnDestructableHit += TrackEffects.PlayCoffinHitEffect;
        }

        if (TrackType == TrackTypeCategorys.Winter)
        {
            CarManagers[0].OnConeHit += TrackEffects.PlayWallHitEffect;
            CarManagers[0].OnFenceHit += TrackEffects.PlayWallHitEffect;
        }

        // Turns on the car body effects of the first CarBodyEffects found in the scene.
        FindObjectOfType<CarBodyEffects>().EnableEffects();

    }


}
