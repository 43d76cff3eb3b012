/*
 * Runs the track editor scene. The track is held as four parallel flat arrays indexed as row *
 * GRIDSIZEMAX + column, and these are kept in step with a grid of slot objects found by the path
 * "Grid/<index>". Palette clicks go through selectBlock and rotateBlock to set the current
 * selection. Grid clicks go through GridSlotButton, which hands off to placeBlockInGrid,
 * RotateBlockInSlot or DestroyBlock; these write the arrays and redraw slots through
 * Set1x1BlockPlace or Set2x2BlockPlace. After most edits UpdateTrackChecker rebuilds the
 * trackChecker piece lists, recounts start-line cells and enables the test button only for a track
 * that is ready and has exactly one start-line cell. Theme, decoration and eraser modes reuse the
 * same redraw and block-count refresh, while loading and saving pass the arrays through
 * GameManager and DataUtils.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellaria;
using Bellaria.Azure;
using System;
using System.Collections.Generic;
using System.Linq;
using RaceCentral;
using RaceCentral.Azure.Models;
using RaceCentral.System;
using RaceCentral.UI;
using static RaceCentralClient;

namespace RaceCentral.Trackeditor
{
    public class TrackEditorManager : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance behind the lazy accessor below.
        /// </summary>
        private static TrackEditorManager _instance = null;
        /// <summary>
        /// On first use, searches the scene with FindObjectOfType and caches the result. While no
        /// manager exists, the result stays null and every access searches again.
        /// </summary>
        public static TrackEditorManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TrackEditorManager>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Block id per grid cell. Setup, DestroyBlock and ResetTrack write 18 into cleared cells,
        /// and 2x2 blocks store the same id in all four of their cells.
        /// </summary>
        [HideInInspector]
        public int[] track = new int[Constants.GRIDSIZEMAX * Constants.GRIDSIZEMAX];
        /// <summary>
        /// Rotation step per cell. Blocks 12 and 13 only use 0 and 1; every other block cycles 0 to
        /// 3 through checkGridBlockRotation.
        /// </summary>
        [HideInInspector]
        public int[] track_rotate = new int[Constants.GRIDSIZEMAX * Constants.GRIDSIZEMAX];
        /// <summary>
        /// Category of each cell, stored as the integer from Enums.TrackBlockCategory GetHashCode.
        /// Theme changes rewrite it for every non-decoration cell.
        /// </summary>
        [HideInInspector]
        public int[] track_block_type = new int[Constants.GRIDSIZEMAX * Constants.GRIDSIZEMAX];
        /// <summary>
        /// Special value per cell. It is zeroed when the grid is built, copied in by
        /// LoadPreviousTrack and copied out to GameManager on save and test, but no editing path
        /// here changes it.
        /// </summary>
        [HideInInspector]
        public int[] track_block_Specials = new int[Constants.GRIDSIZEMAX * Constants.GRIDSIZEMAX];

        /// <summary>
        /// Palette index of the block to place. -1 means nothing is selected, and eraser mode
        /// selects 18.
        /// </summary>
        [HideInInspector]
        public int selectedBlock = -1;
        [HideInInspector]
        public int selectedBlock_rotate = 0;
        /// <summary>
        /// Category of the current selection as a TrackBlockCategory integer. Decoration mode
        /// writes the literal 2 here.
        /// </summary>
        [HideInInspector]
        public int selectedBlock_type;
        /// <summary>
        /// Index into BlockCategorys of the palette page shown. selectBlockCategory advances it and
        /// wraps it to 0.
        /// </summary>
        private int selectedCategory = 0;
        [HideInInspector]
        public Enums.TrackBlockCategory selectedTheme;
        /// <summary>
        /// Set only by UpdateTrackChecker, and read by TestTrack and SaveTrack.
        /// </summary>
        private bool isTrackReady = false;
        [HideInInspector]
        public bool isDragingSlot;
        [HideInInspector]
        public TrackeditorBlockUsingHandler BlockUsingHandler;

        /// <summary>
        /// Palette pages. showSelectedCategory activates exactly the page at selectedCategory and
        /// hides all others.
        /// </summary>
        public GameObject[] BlockCategorys;
        private Image[] trackBlocksImagesAsphalt;
        private Image[] trackBlocksImagesDecoration;
        public GameObject[] BlockObjectsAsphalt;
        public GameObject[] BlockObjectsDecoration;
        public GameObject DecorationBlocks;

        /// <summary>
        /// Filled in setUp, parallel to BlockObjectsAsphalt; entries stay null where the palette
        /// object is null.
        /// </summary>
        [HideInInspector]
        public RectTransform[] trackBlocksTransAsphalt;
        [HideInInspector]
        public RectTransform[] trackBlocksTransDecoration;

        /// <summary>
        /// Parallel to BlockObjectsAsphalt and indexed by palette block number. selectBlock,
        /// rotateBlock and GetBlockPrice read rotation, size and price from it.
        /// </summary>
        [HideInInspector]
        public TrackEditor_selectBlockControl[] trackBlocksValuesAsphalt;
        [HideInInspector]
        public TrackEditor_selectBlockControl[] GridBlockValues;
        [HideInInspector]
        public TrackEditor_selectBlockControl[] trackBlocksValuesDecoration;

        /// <summary>
        /// Palette buttons that setActiveStartLineBlocks disables once the grid holds a start line.
        /// </summary>
        public Button[] startLineBlocks;
        /// <summary>
        /// Gates placement in placeBlockInGrid. It is cleared there when a second start line is
        /// refused and set again only by selectBlock.
        /// </summary>
        private bool isBlockSelected = false;

        [HideInInspector]
        public bool isStartLine = false;
        [HideInInspector]
        public bool isDecorationMode = false;
        /// <summary>
        /// Number of non-decoration cells whose id appears in Constants.STARTLINEBLOCKS, recounted
        /// by CheckStartline.
        /// </summary>
        private int startLineCount = 0;

        private Button testTrackbtn;
        public GameObject TrackGrid;
        /// <summary>
        /// Footprint of the selection, read through Enums.BLOCKSIZE WIDTH and HEIGHT indices, and
        /// used by placeBlockInGrid as the loop bounds when writing cells.
        /// </summary>
        private int[] selectedBlock_size = new int[2];
        private const int DEFAULT_TRACK_WIDTH = 4;
        public BellariaButton DecorationButton;
        public BellariaButton EraserButton;
        /// <summary>
        /// Static, so its value is shared by all instances and outlives this component. Each call
        /// to setEraserMode flips it.
        /// </summary>
        public static bool EraserMode = false;

        [HideInInspector]
        public Quaternion SlotSelectRotation;

        private bool SendReadyDrive = false;

        public BlockBarControl BlockBarControl;
        public bool isTrackChanged = false;
        [HideInInspector]
        public bool startDragBlock = false;

        public TrackeditorDecorationHandler DecorationHandler;

        /// <summary>
        /// Player editor level clamped to Constants.GRIDMAXLEVEL. It widens both the built grid and
        /// the band of slots marked active.
        /// </summary>
        private int TrackeditorLevel;

        public SimpleGridSystem GridSystem;

        public GameObject MouseOverObj;
        public bool MouseOverBlocking;
        public bool ScrollingGrid;
        public Camera GridCamera;

        public GridScroll GridScrollScript;
        /// <summary>
        /// Set by TestTrack before the scene closes. Escape handling, grid clicks and redraws check
        /// it so no more edits happen after saving.
        /// </summary>
        [HideInInspector]
        public bool closingScene = false;

        /// <summary>
        /// True when the loaded slot also has an online copy; SaveTrack then clears that copy once
        /// and resets the flag.
        /// </summary>
        private bool overwriteOnline = false;

        public float DRAG_OBJ_Z;

        public Sprite SelectedFrameSprite;
        public Sprite DefaultFrameSprite;

        /// <summary>
        /// Order matters here. The level must be known before setUpTrackBlocks sizes the grid, and
        /// the slots and BlockUsingHandler must exist before the track is loaded into them.
        /// </summary>
        void Start()
        {
            TrackGrid.GetComponent<Block3dModelsControl>().Initialize();
            CheckTrackeditorLevel();
            setUp();
            setUpTrackBlocks();
            // Must be found before LoadPreviousTrack, because that call reaches UpdateTrackChecker
            // through ChangeTheme, which sets this button's interactable state.
            testTrackbtn = GameObject.Find("Test Track Button").GetComponent<Button>();
            if (GameManager.PreviousWindow == Enums.Window.InGame)
            {
                LoadPreviousTrack(GameManager.SendTrackValues);
            }
            else
            {
                LoadPreviousTrack(GameManager.SendTrackValues);
            }
            // Runs after loading so the grid system sees the slots as they hold the loaded track.
            GridSystem.SetObjectsInGrid();
            updateSelectTrackBlock();
        }

        /// <summary>
        /// Shows the first palette page, hides the decoration palette and caches the RectTransform
        /// and block-control components of both palettes.
        /// </summary>
        private void setUp()
        {
            showSelectedCategory();
            DecorationBlocks.SetActive(false);
            BlockUsingHandler = this.GetComponent<TrackeditorBlockUsingHandler>();
            trackBlocksTransAsphalt = new RectTransform[BlockObjectsAsphalt.Length];
            trackBlocksValuesAsphalt = new TrackEditor_selectBlockControl[BlockObjectsAsphalt.Length];

            // Both palettes are registered with the usage handler before their component arrays
            // are read, but counts are refreshed only for asphalt, the palette shown first.
            BlockUsingHandler.SetUpUsedBlocks(BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
            BlockUsingHandler.SetUpUsedBlocks(BlockObjectsAsphalt, Enums.TrackBlockCategory.Asphalt);

            // Null palette entries are skipped, leaving null holes that updateSelectTrackBlock
            // later checks for.
            for (int i = 0; i < BlockObjectsAsphalt.Length; i++)
            {
                if (BlockObjectsAsphalt[i] != null)
                {
                    trackBlocksTransAsphalt[i] = BlockObjectsAsphalt[i].GetComponent<RectTransform>();
                    trackBlocksValuesAsphalt[i] = BlockObjectsAsphalt[i].GetComponent<TrackEditor_selectBlockControl>();
                }
            }

            trackBlocksTransDecoration = new RectTransform[BlockObjectsDecoration.Length];
            trackBlocksValuesDecoration = new TrackEditor_selectBlockControl[BlockObjectsDecoration.Length];
            for (int i = 0; i < BlockObjectsDecoration.Length; i++)
            {
                if (BlockObjectsDecoration[i] != null)
                {
                    trackBlocksTransDecoration[i] = BlockObjectsDecoration[i].GetComponent<RectTransform>();
                    trackBlocksValuesDecoration[i] = BlockObjectsDecoration[i].GetComponent<TrackEditor_selectBlockControl>();
                }
            }

            BlockUsingHandler.RefreshBlockNums(BlockObjectsAsphalt, Enums.TrackBlockCategory.Asphalt);
        }

        /// <summary>
        /// Rebuilds the slot grid from scratch. Any existing children are destroyed, every array
        /// cell is reset, and one slot prefab is created per cell inside the current grid size.
        /// </summary>
        private void setUpTrackBlocks()
        {
            if (TrackGrid.transform.childCount > 0)
            {
                for (int i = 0; i < TrackGrid.transform.childCount; i++)
                {
                    // Destroy is deferred to the end of the frame, so the child count does not
                    // shrink while this loop walks it.
                    Destroy(TrackGrid.transform.GetChild(i).gameObject);
                }
            }
            int currentrowlevel = 1;
            int currentcount = 0;
            GameObject Prefab = (GameObject)Resources.Load("editor/Block");

            // Visible side length in cells, which grows with the editor level up to GRIDMAXLEVEL.
            // The grid system and scroll limits are sized from it before the slots are made.
            int GridSize = Constants.GRIDSIZE + TrackeditorLevel + Constants.DEFAULTLEVELSIZE;
            GridSystem.CellsXLimit = GridSize;
            GridScrollScript.CalculateGridLimits(TrackeditorLevel);

            for (int i = 0; i < track.Length; i++)
            {
                currentcount++;
                // Every cell of the full GRIDSIZEMAX by GRIDSIZEMAX array is reset, including
                // cells that get no slot object.
                track[i] = 18;

                track_block_Specials[i] = 0;

                // Only cells whose row and column are both below GridSize get a slot. For example,
                // were GRIDSIZEMAX 10 and GridSize 6, cell 23 (row 2, column 3) gets one, but cell
                // 27 (column 7) does not.
                if (i / Constants.GRIDSIZEMAX < GridSize && i % Constants.GRIDSIZEMAX < GridSize)
                {
                    GameObject block = Instantiate(Prefab);
                    // The slot is named by its flat index. Every GameObject.Find("Grid/" + index)
                    // call in this class relies on that name.
                    block.name = i.ToString();
                    block.transform.SetParent(TrackGrid.transform);
                    block.GetComponent<Transform>().localScale = new Vector3(1, 1, 1);
                    block.GetComponent<Transform>().localPosition = new Vector3(0, 0, 0);
                    block.GetComponent<TrackEditor_selectBlockControl>().setRotate(0);
                }

                if (currentcount == Constants.GRIDSIZEMAX)
                {
                    currentrowlevel++;
                    currentcount = 0;
                }
            }
            for (int i = 0; i < track_rotate.Length; i++)
            {
                track_rotate[i] = 0;
            }
        }

        /// <summary>
        /// Escape closes only the topmost layer per press, checked in order: a popup, then an
        /// editor dialog, then a running tutorial (saved and closed before leaving), and otherwise
        /// returns to the menu.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape) && !closingScene)
            {
                if (PopupManager.instance.IsPopUpOpen)
                {
                    PopupManager.instance.HandleButtons(false);
                }
                else if (TrackEditorUIManager.instance.isDialogOpen)
                {
                    TrackEditorUIManager.instance.CloseAllDialogs();
                }
                else if (TutorialManager.instance != null && TutorialManager.TutorialOpen)
                {
                    TutorialManager.instance.EmergencySave();
                    TutorialManager.instance.CloseTutorial();
                    TrackEditorUIManager.instance.BackToMenuButton();
                }
                else
                {
                    TrackEditorUIManager.instance.BackToMenuButton();
                }
            }
        }

        /// <summary>
        /// Makes a palette block the current selection and highlights it. Rotation and size are
        /// copied from that palette entry, so placement uses whatever rotation the preview shows.
        /// </summary>
        public void selectBlock(int blockNum, int blockType)
        {
            selectedBlock = blockNum;
            selectedBlock_type = blockType;
            selectedBlock_size = Enums.BLOCK1X1;
            // For -1 (nothing) and 18 (eraser) no palette entry is read. The size stays 1x1 and
            // the rotation keeps its previous value.
            if (blockNum != -1 && blockNum != 18)
            {
                if (selectedBlock_type != Enums.TrackBlockCategory.Decoration.GetHashCode())
                {
                    selectedBlock_rotate = trackBlocksValuesAsphalt[blockNum].getRotate();
                    selectedBlock_size = trackBlocksValuesAsphalt[blockNum].getSize();
                }
                else
                {
                    selectedBlock_rotate = trackBlocksValuesDecoration[blockNum].getRotate();
                    selectedBlock_size = trackBlocksValuesDecoration[blockNum].getSize();
                }
            }
            // Re-enables placement after a refused start line.
            isBlockSelected = true;
            updateSelectTrackBlock();
        }

        /// <summary>
        /// Selects the block already sitting in a grid cell. The rotation comes from that cell's
        /// track_rotate, not from the palette preview, so a picked-up block keeps its orientation.
        /// </summary>
        public void SelectBlockOnSlot(int blockNum, int paramGridPlace, int paramType)
        {
            selectedBlock = blockNum;
            selectedBlock_rotate = track_rotate[paramGridPlace];
            selectedBlock_type = paramType;
            if (selectedBlock_type != Enums.TrackBlockCategory.Decoration.GetHashCode())
            {
                selectedBlock_size = trackBlocksValuesAsphalt[blockNum].getSize();
            }
            else
            {
                selectedBlock_size = trackBlocksValuesDecoration[blockNum].getSize();
            }
        }

        public void setBlockType(int paramType)
        {
            selectedBlock_type = paramType;
        }

        /// <summary>
        /// Palette click. Clicking the block that is already selected rotates its preview one step;
        /// clicking any other block selects it, leaving eraser mode first.
        /// </summary>
        public void rotateBlock(int blockNum)
        {
            if (selectedBlock == blockNum)
            {
                TrackEditorSoundManager.instance.PlayTurnFX();
                if (selectedBlock_type == 1)
                {
                    // For categories 0, 1, 3 and 4, block 0 is never rotated. Blocks 12 and 13
                    // skip the +1 because checkRotation itself toggles them between 0 and 1.
                    if (blockNum != 0)
                    {
                        if (blockNum != 12 && blockNum != 13)
                        {
                            trackBlocksValuesAsphalt[blockNum].setRotate(trackBlocksValuesAsphalt[blockNum].getRotate() + 1);
                        }
                        checkRotation(blockNum);
                    }
                }
                else if (selectedBlock_type == 0)
                {
                    if (blockNum != 0)
                    {
                        if (blockNum != 12 && blockNum != 13)
                        {
                            trackBlocksValuesAsphalt[blockNum].setRotate(trackBlocksValuesAsphalt[blockNum].getRotate() + 1);
                        }
                        checkRotation(blockNum);
                    }
                }
                else if (selectedBlock_type == 3)
                {
                    if (blockNum != 0)
                    {
                        if (blockNum != 12 && blockNum != 13)
                        {
                            trackBlocksValuesAsphalt[blockNum].setRotate(trackBlocksValuesAsphalt[blockNum].getRotate() + 1);
                        }
                        checkRotation(blockNum);
                    }
                }
                else if (selectedBlock_type == 4)
                {
                    if (blockNum != 0)
                    {
                        if (blockNum != 12 && blockNum != 13)
                        {
                            trackBlocksValuesAsphalt[blockNum].setRotate(trackBlocksValuesAsphalt[blockNum].getRotate() + 1);
                        }
                        checkRotation(blockNum);
                    }
                }
                else if (selectedBlock_type == Enums.TrackBlockCategory.Decoration.GetHashCode())
                {
                    // Decoration previews rotate for every block, including 0.
                    trackBlocksValuesDecoration[blockNum].setRotate(trackBlocksValuesDecoration[blockNum].getRotate() + 1);
                    checkRotation(blockNum);
                }
            }
            else
            {
                if (EraserMode)
                {
                    setEraserMode();
                }
                selectBlock(blockNum, selectedBlock_type);
            }
        }

        /// <summary>
        /// Wraps the preview rotation. Blocks 12 and 13 flip between 0 and 1, and other blocks go
        /// back to 0 after 3, so a rotation of 3 incremented to 4 becomes 0.
        /// </summary>
        private void checkRotation(int blockNum)
        {
            if (selectedBlock_type != Enums.TrackBlockCategory.Decoration.GetHashCode())
            {
                if (blockNum == 12 || blockNum == 13)
                {
                    if (trackBlocksValuesAsphalt[blockNum].getRotate() == 1)
                    {
                        trackBlocksValuesAsphalt[blockNum].setRotate(0);
                    }
                    else if (trackBlocksValuesAsphalt[blockNum].getRotate() == 0)
                    {
                        trackBlocksValuesAsphalt[blockNum].setRotate(1);
                    }
                }
                else
                {
                    if (trackBlocksValuesAsphalt[blockNum].getRotate() > 3)
                    {
                        trackBlocksValuesAsphalt[blockNum].setRotate(0);
                    }
                }

            }
            else if (selectedBlock_type == Enums.TrackBlockCategory.Decoration.GetHashCode())
            {
                if (trackBlocksValuesDecoration[blockNum].getRotate() > 3)
                {
                    trackBlocksValuesDecoration[blockNum].setRotate(0);
                }
            }
        }

        /// <summary>
        /// Handles a click on a grid slot. A block is placed when the cell equals
        /// DEFAULT_BACKGROUND_BLOCK1 or holds another category than the selection, and only while
        /// something is selected and eraser mode is off. Otherwise the click rotates the cell's
        /// block, or erases it in eraser mode.
        /// </summary>
        public void GridSlotButton(int blockNum)
        {
            if (!closingScene)
            {
                GameObject block = GameObject.Find("Grid/" + blockNum.ToString());
                if ((track[blockNum] == Enums.DEFAULT_BACKGROUND_BLOCK1 && selectedBlock != -1 && !EraserMode) || (selectedBlock_type != track_block_type[blockNum] && selectedBlock != -1 && !EraserMode))
                {
                    if (selectedBlock_type != Enums.TrackBlockCategory.Decoration.GetHashCode())
                    {
                        // The rotation is refreshed from the palette preview, so the placed block
                        // matches what the palette shows.
                        selectedBlock_rotate = trackBlocksValuesAsphalt[selectedBlock].getRotate();
                        // Marks a drag in progress; placeBlockInGrid clears it again once the
                        // scene is still open.
                        SetStartDragBlock(true);
                        placeBlockInGrid(blockNum, trackBlocksValuesAsphalt[selectedBlock].GetQuaternionRotation);
                    }
                    else
                    {
                        selectedBlock_rotate = trackBlocksValuesDecoration[selectedBlock].getRotate();
                        SetStartDragBlock(true);
                        placeBlockInGrid(blockNum, trackBlocksValuesDecoration[selectedBlock].GetQuaternionRotation);
                    }
                }
                else
                {
                    if (!EraserMode)
                    {
                        RotateBlockInSlot(blockNum, block);
                    }
                    else
                    {
                        // Erasing passes the selected category, which DestroyBlock writes into the
                        // cleared cells.
                        DestroyBlock(blockNum, selectedBlock_type);
                        UpdateTrackChecker();
                    }
                }

            }
        }

        /// <summary>
        /// Rotates the block already placed in a cell by one step, writes the new rotation to
        /// track_rotate and redraws it. The four theme branches below run the same steps and differ
        /// only in the category passed on.
        /// </summary>
        private void RotateBlockInSlot(int blockNum, GameObject block)
        {
            TrackEditorSoundManager.instance.PlayTurnFX();
            if (track_block_type[blockNum] == Enums.TrackBlockCategory.Gravel.GetHashCode())
            {
                if (track[blockNum] != Enums.DEFAULT_BACKGROUND_BLOCK1 && !Enums.Blocks2x2.Contains(track[blockNum]))
                {
                    // Blocks 12 and 13 flip between 0 and 1 instead of cycling through four steps.
                    if (track[blockNum] == 12 || track[blockNum] == 13)
                    {
                        if (track_rotate[blockNum] == 0)
                        {
                            track_rotate[blockNum] = 1;
                        }
                        else if (track_rotate[blockNum] == 1)
                        {
                            track_rotate[blockNum] = 0;
                        }
                    }

                    if (track[blockNum] == 12 || track[blockNum] == 13)
                    {
                        block.GetComponent<TrackEditor_selectBlockControl>().setRotate(track_rotate[blockNum]);
                    }
                    else
                    {
                        // Other 1x1 blocks advance one step and wrap: a stored 3 becomes 4 and
                        // then 0.
                        track_rotate[blockNum] = checkGridBlockRotation(track_rotate[blockNum] + 1);
                        block.GetComponent<TrackEditor_selectBlockControl>().setRotate(checkGridBlockRotation(track_rotate[blockNum]));
                    }
                    // The redraw reads back the rotation just set on the slot, so the drawn model
                    // matches track_rotate.
                    PlaceBlocksInGrid(blockNum, track[blockNum],
                        block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), track_block_type[blockNum]);
                }
                else if (Enums.Blocks2x2.Contains(track[blockNum]))
                {
                    // A 2x2 block is rotated as a whole. Its anchor cell is found from the clicked
                    // slot's rotation, the slot's BlockPlace piece number and its index, and the
                    // new rotation is taken from the anchor's stored value.
                    int startBlockPlace = TrackGrid.GetComponent<Block3dModelsControl>().GetBlockStart2x2(block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), block.GetComponent<DragSlot>().BlockPlace, blockNum);
                    selectedBlock_rotate = checkGridBlockRotation(track_rotate[startBlockPlace] + 1);
                    track_rotate[startBlockPlace] = selectedBlock_rotate;
                    // Writes the new rotation into all four cells: anchor, anchor + 1, anchor +
                    // GRIDSIZEMAX and anchor + GRIDSIZEMAX + 1.
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            track_rotate[startBlockPlace + j + i * Constants.GRIDSIZEMAX] = selectedBlock_rotate;
                        }
                    }
                    // Redrawing from the anchor lets Set2x2BlockPlace lay all four pieces out
                    // again in their new order.
                    PlaceBlocksInGrid(startBlockPlace, track[startBlockPlace], selectedBlock_rotate, Enums.TrackBlockCategory.Gravel.GetHashCode());
                }
            }
            else if (track_block_type[blockNum] == Enums.TrackBlockCategory.Asphalt.GetHashCode())
            {
                if (track[blockNum] != Enums.DEFAULT_BACKGROUND_BLOCK1 && !Enums.Blocks2x2.Contains(track[blockNum]))
                {
                    if (track[blockNum] == 12 || track[blockNum] == 13)
                    {
                        if (track_rotate[blockNum] == 0)
                        {
                            track_rotate[blockNum] = 1;
                        }
                        else if (track_rotate[blockNum] == 1)
                        {
                            track_rotate[blockNum] = 0;
                        }
                    }

                    if (track[blockNum] == 12 || track[blockNum] == 13)
                    {
                        block.GetComponent<TrackEditor_selectBlockControl>().setRotate(track_rotate[blockNum]);
                    }
                    else
                    {
                        track_rotate[blockNum] = checkGridBlockRotation(track_rotate[blockNum] + 1);
                        block.GetComponent<TrackEditor_selectBlockControl>().setRotate(checkGridBlockRotation(track_rotate[blockNum]));
                    }
                    PlaceBlocksInGrid(blockNum, track[blockNum],
                        block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), track_block_type[blockNum]);
                }
                else if (Enums.Blocks2x2.Contains(track[blockNum]))
                {
                    int startBlockPlace = TrackGrid.GetComponent<Block3dModelsControl>().GetBlockStart2x2(block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), block.GetComponent<DragSlot>().BlockPlace, blockNum);
                    selectedBlock_rotate = checkGridBlockRotation(track_rotate[startBlockPlace] + 1);
                    track_rotate[startBlockPlace] = selectedBlock_rotate;
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            track_rotate[startBlockPlace + j + i * Constants.GRIDSIZEMAX] = selectedBlock_rotate;
                        }
                    }
                    PlaceBlocksInGrid(startBlockPlace, track[startBlockPlace], selectedBlock_rotate, Enums.TrackBlockCategory.Asphalt.GetHashCode());
                }
            }
            else if (track_block_type[blockNum] == Enums.TrackBlockCategory.Graveyard.GetHashCode())
            {
                if (track[blockNum] != Enums.DEFAULT_BACKGROUND_BLOCK1 && !Enums.Blocks2x2.Contains(track[blockNum]))
                {
                    if (track[blockNum] == 12 || track[blockNum] == 13)
                    {
                        if (track_rotate[blockNum] == 0)
                        {
                            track_rotate[blockNum] = 1;
                        }
                        else if (track_rotate[blockNum] == 1)
                        {
                            track_rotate[blockNum] = 0;
                        }
                    }

                    if (track[blockNum] == 12 || track[blockNum] == 13)
                    {
                        block.GetComponent<TrackEditor_selectBlockControl>().setRotate(track_rotate[blockNum]);
                    }
                    else
                    {
                        track_rotate[blockNum] = checkGridBlockRotation(track_rotate[blockNum] + 1);
                        block.GetComponent<TrackEditor_selectBlockControl>().setRotate(checkGridBlockRotation(track_rotate[blockNum]));
                    }
                    PlaceBlocksInGrid(blockNum, track[blockNum],
                        block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), track_block_type[blockNum]);
                }
                else if (Enums.Blocks2x2.Contains(track[blockNum]))
                {
                    int startBlockPlace = TrackGrid.GetComponent<Block3dModelsControl>().GetBlockStart2x2(block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), block.GetComponent<DragSlot>().BlockPlace, blockNum);
                    selectedBlock_rotate = checkGridBlockRotation(track_rotate[startBlockPlace] + 1);
                    track_rotate[startBlockPlace] = selectedBlock_rotate;
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            track_rotate[startBlockPlace + j + i * Constants.GRIDSIZEMAX] = selectedBlock_rotate;
                        }
                    }
                    PlaceBlocksInGrid(startBlockPlace, track[startBlockPlace], selectedBlock_rotate, Enums.TrackBlockCategory.Graveyard.GetHashCode());
                }
            }
            else if (track_block_type[blockNum] == Enums.TrackBlockCategory.Winter.GetHashCode())
            {
                if (track[blockNum] != Enums.DEFAULT_BACKGROUND_BLOCK1 && !Enums.Blocks2x2.Contains(track[blockNum]))
                {
                    if (track[blockNum] == 12 || track[blockNum] == 13)
                    {
                        if (track_rotate[blockNum] == 0)
                        {
                            track_rotate[blockNum] = 1;
                        }
                        else if (track_rotate[blockNum] == 1)
                        {
                            track_rotate[blockNum] = 0;
                        }
                    }

                    if (track[blockNum] == 12 || track[blockNum] == 13)
                    {
                        block.GetComponent<TrackEditor_selectBlockControl>().setRotate(track_rotate[blockNum]);
                    }
                    else
                    {
                        track_rotate[blockNum] = checkGridBlockRotation(track_rotate[blockNum] + 1);
                        block.GetComponent<TrackEditor_selectBlockControl>().setRotate(checkGridBlockRotation(track_rotate[blockNum]));
                    }
                    PlaceBlocksInGrid(blockNum, track[blockNum],
                        block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), track_block_type[blockNum]);
                }
                else if (Enums.Blocks2x2.Contains(track[blockNum]))
                {
                    int startBlockPlace = TrackGrid.GetComponent<Block3dModelsControl>().GetBlockStart2x2(block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), block.GetComponent<DragSlot>().BlockPlace, blockNum);                    
                    selectedBlock_rotate = checkGridBlockRotation(track_rotate[startBlockPlace] + 1);
                    track_rotate[startBlockPlace] = selectedBlock_rotate;
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            track_rotate[startBlockPlace + j + i * Constants.GRIDSIZEMAX] = selectedBlock_rotate;
                        }
                    }
                    PlaceBlocksInGrid(startBlockPlace, track[startBlockPlace], selectedBlock_rotate, Enums.TrackBlockCategory.Winter.GetHashCode());
                }
            }
            else if (track_block_type[blockNum] == Enums.TrackBlockCategory.Decoration.GetHashCode())
            {
                // Decoration cells always cycle through four rotations; there is no 12 or 13 case
                // and no 2x2 case here.
                isTrackChanged = true;
                track_rotate[blockNum] = checkGridBlockRotation(track_rotate[blockNum] + 1);
                block.GetComponent<TrackEditor_selectBlockControl>().setRotate(checkGridBlockRotation(track_rotate[blockNum]));
                PlaceBlocksInGrid(blockNum, track[blockNum],
                    block.GetComponent<TrackEditor_selectBlockControl>().getRotate(), track_block_type[blockNum]);
            }
            // Runs after every branch, including clicks on cells that match none of the
            // conditions, so the test button and block counts stay current.
            UpdateTrackChecker();
        }

        /// <summary>
        /// Advances to the next palette page and wraps after the last. The page index doubles as
        /// the selected category, so page order has to follow the category integers.
        /// </summary>
        public void selectBlockCategory()
        {
            selectedCategory++;
            if (selectedCategory >= BlockCategorys.Length)
            {
                selectedCategory = 0;
            }
            selectedBlock_type = selectedCategory;
            showSelectedCategory();
        }

        private void showSelectedCategory()
        {
            for (int i = 0; i < BlockCategorys.Length; i++)
            {
                if (i == selectedCategory)
                {
                    BlockCategorys[i].SetActive(true);
                }
                else
                {
                    BlockCategorys[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Places the selected block with its anchor at gridPlace. If no copies of the block
        /// remain, the buy popup is opened instead. Nothing is placed while the scene is closing or
        /// a dialog or popup is open.
        /// </summary>
        public void placeBlockInGrid(int gridPlace, Quaternion paramRotation)
        {
            if (BlockUsingHandler.GetRemainingBlocks(selectedBlock, selectedBlock_type) > 0)
            {
                if (!closingScene)
                {
                    if (!UIDialogManager.instance.dialogueOpen)
                    {
                        if (!PopupManager.instance.IsPopUpOpen)
                        {
                            // Keeps the grid to one start line. With one already present, picking
                            // a start-line block for a non-decoration placement shows a
                            // notification and blocks placement until selectBlock runs again.
                            if (startLineCount > 0 && selectedBlock_type != 2)
                            {
                                for (int i = 0; i < Constants.STARTLINEBLOCKS.Length; i++)
                                {
                                    if (Constants.STARTLINEBLOCKS[i] == selectedBlock)
                                    {
                                        isBlockSelected = false;
                                        TrackEditorUIManager.instance.Confirm(Enums.Popup.Notification, null, Bellaria.Localization.BellariaLanguageManager.GetText("PopUp.TrackEditor.Startline"));
                                    }
                                }
                            }
                            if (isBlockSelected)
                            {
                                if (!EraserMode)
                                {
                                    TrackEditorSoundManager.instance.PlayAddFX();
                                }
                                else
                                {
                                    TrackEditorSoundManager.instance.PlayEraseFX();
                                }
                                isTrackChanged = true;
                                bool PlaceSucces = false;

                                // 1x1 blocks and all decoration blocks clear their single target
                                // cell first, then draw the new model into it.
                                if (!Enums.Blocks2x2.Contains(selectedBlock) || selectedBlock_type == Enums.TrackBlockCategory.Decoration.GetHashCode())
                                {
                                    PlaceSucces = true;
                                    DestroyBlock(gridPlace, selectedBlock_type);
                                    Set1x1BlockPlace(GameObject.Find("Grid/" + gridPlace.ToString()),paramRotation, selectedBlock, selectedBlock_type, selectedBlock_rotate, selectedBlock_size);
                                }
                                else
                                {
                                    // A 2x2 block needs its anchor, the cell to the right, the
                                    // cell below and the diagonal cell all active. If any of them
                                    // is inactive, nothing is placed but the effects and checks
                                    // below still run. Set2x2BlockPlace clears each of the four
                                    // cells itself before drawing.
                                    if (GameObject.Find("Grid/" + gridPlace.ToString()).GetComponent<DragSlot>().Active)
                                    {
                                        if (GameObject.Find("Grid/" + (gridPlace + 1).ToString()).GetComponent<DragSlot>().Active)
                                        {
                                            if (GameObject.Find("Grid/" + (gridPlace + Constants.GRIDSIZEMAX).ToString()).GetComponent<DragSlot>().Active)
                                            {
                                                if (GameObject.Find("Grid/" + (gridPlace + Constants.GRIDSIZEMAX + 1).ToString()).GetComponent<DragSlot>().Active)
                                                {
                                                    PlaceSucces = true;
                                                    Set2x2BlockPlace(selectedBlock_size, gridPlace, selectedBlock_rotate,  selectedBlock, selectedBlock_type, paramRotation);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Writes the id, rotation and category into every covered cell.
                                // For example, were GRIDSIZEMAX 10, a 2x2 block anchored at 43
                                // fills cells 43, 44, 53 and 54.
                                if (PlaceSucces)
                                {
                                    // Reports the placed block with -1; DestroyBlock reports a
                                    // removed block with 1.
                                    PlayerProgression.AddNewTrackBlock(selectedBlock, selectedBlock_type, -1);
                                    TrackGrid.GetComponent<TrackEditorPuffEffect>().ClearEffects();
                                    for (int j = 0; j < selectedBlock_size[Enums.BLOCKSIZE.HEIGHT.GetHashCode()]; j++)
                                    {
                                        for (int i = 0; i < selectedBlock_size[Enums.BLOCKSIZE.WIDTH.GetHashCode()]; i++)
                                        {
                                            track[gridPlace + i + j * Constants.GRIDSIZEMAX] = selectedBlock;
                                            track_rotate[gridPlace + i + j * Constants.GRIDSIZEMAX] = selectedBlock_rotate;
                                            track_block_type[gridPlace + i + j * Constants.GRIDSIZEMAX] = selectedBlock_type;
                                            TrackGrid.GetComponent<TrackEditorPuffEffect>().EffectPositions.Add(GameObject.Find("Grid/" + (gridPlace + i + j * Constants.GRIDSIZEMAX).ToString()).transform.position);
                                        }
                                    }
                                }
                                TrackGrid.GetComponent<TrackEditorPuffEffect>().StartPlayingEffets();
                                updateSelectTrackBlock();
                                CheckStartline();
                            }
                        }
                    }
                    // These run even when placement was refused or a dialog was open, so the drag
                    // flag is always cleared and the checker rerun.
                    SetStartDragBlock(false);
                    UpdateTrackChecker();
                }
            }
            else
            {
                // Out of copies: the popup receives the block, target cell and rotation.
                TrackEditorUIManager.instance.BuySelectedBlockPopUp(selectedBlock, gridPlace, paramRotation);
            }
        }

        /// <summary>
        /// Draws one block into a single slot. The piece number is reset to 0, the rotation and
        /// size are stored on the slot, and the model is set on the slot's first child.
        /// </summary>
        private void Set1x1BlockPlace(GameObject paramGridPlaceObj, Quaternion paramRotation, int paramSelectedBlock, int paramSelectedBlockType, int paramSelectedRotate, int[] paramSize)
        {
            paramGridPlaceObj.GetComponent<DragSlot>().BlockPlace = 0;
            paramGridPlaceObj.GetComponent<TrackEditor_selectBlockControl>().setRotate(paramSelectedRotate);
            // Id 18 is drawn as model 0, the same model DestroyBlock uses for cleared cells.
            if (paramSelectedBlock != 18)
            {
                TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid(paramGridPlaceObj.transform.GetChild(0).gameObject, paramSelectedBlock, paramSelectedBlockType);
            }
            else
            {
                TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid(paramGridPlaceObj.transform.GetChild(0).gameObject, 0, paramSelectedBlockType);
            }
            paramGridPlaceObj.GetComponent<TrackEditor_selectBlockControl>().setSize(paramSize);
            // Only the y and z euler angles of the rotation are applied; x is forced to 0.
            paramGridPlaceObj.transform.GetChild(0).eulerAngles = new Vector3(0, paramRotation.eulerAngles.y, paramRotation.eulerAngles.z);
        }

        /// <summary>
        /// Draws a 2x2 block around its anchor. The pieces are visited clockwise: anchor, right,
        /// below-right, below. Each slot gets the rotation, its piece number in BlockPlace, the
        /// sprite angle and the 2x2 size. When paramDestroy is true, each cell is cleared through
        /// DestroyBlock first.
        /// </summary>
        private void Set2x2BlockPlace(int[] paramBlock_size, int paramGridPlace, int paramRotation,  int paramSelectedBlock, int paramBlockType, Quaternion paramQuaRotation, bool paramDestroy = true)
        {
            int gridLevel;
            // Piece numbers come from the model control, reordered for the rotation, so which
            // corner holds piece 0 turns with the block.
            int[] blockPieces = TrackGrid.GetComponent<Block3dModelsControl>().GetDefault2x2();
            blockPieces = TrackGrid.GetComponent<Block3dModelsControl>().SortBlocksToRotation(paramRotation, blockPieces);
            for (int i = 0; i < blockPieces.Length; i++)
            {
                // With width 2, i = 0 and 1 are on row 0 and fall to the even branch (anchor,
                // anchor + 1). i = 2 and 3 are on row 1 and fall to the odd branch, which counts
                // backwards: anchor + GRIDSIZEMAX + 1, then anchor + GRIDSIZEMAX.
                gridLevel = i / paramBlock_size[Enums.BLOCKSIZE.WIDTH.GetHashCode()];

                if (gridLevel % 2 == 0)
                {
                    int blockStart = paramGridPlace + (i - gridLevel * paramBlock_size[Enums.BLOCKSIZE.WIDTH.GetHashCode()]) + gridLevel * Constants.GRIDSIZEMAX;
                    TrackGrid.GetComponent<TrackEditorPuffEffect>().EffectPositions.Add(GameObject.Find("Grid/" + blockStart.ToString()).transform.position);
                    if (paramDestroy)
                    {
                        DestroyBlock(blockStart, paramBlockType);
                    }
                    // Only the corner whose piece number is 0 gets the real block model; the other
                    // three get model 0.
                    if (blockPieces[i] == 0)
                    {
                        TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid(
                            GameObject.Find("Grid/" + (blockStart).ToString() + "/Sprite"), paramSelectedBlock, paramBlockType);
                    }
                    else
                    {
                        TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid(
                            GameObject.Find("Grid/" + (blockStart).ToString() + "/Sprite"), 0, paramBlockType);
                    }
                    GameObject.Find("Grid/" + blockStart.ToString()).GetComponent<TrackEditor_selectBlockControl>().setRotate(paramRotation);
                    // DestroyBlock and RotateBlockInSlot later pass this piece number to
                    // GetBlockStart2x2 to find the anchor back from any of the four cells.
                    GameObject.Find("Grid/" + blockStart.ToString()).GetComponent<DragSlot>().BlockPlace = blockPieces[i];
                    GameObject.Find("Grid/" + blockStart.ToString() + "/Sprite").GetComponent<Transform>().localEulerAngles = new Vector3(0, paramQuaRotation.eulerAngles.y, paramQuaRotation.eulerAngles.z);
                    GameObject.Find("Grid/" + blockStart.ToString()).GetComponent<TrackEditor_selectBlockControl>().setSize(paramBlock_size);
                }
                else
                {
                    // Odd rows reverse direction. At i = 2 the column offset is 2 - 2 + 1 = 1, and
                    // at i = 3 it is 2 - 3 + 1 = 0.
                    int blockStart2 = paramGridPlace + (gridLevel * paramBlock_size[Enums.BLOCKSIZE.WIDTH.GetHashCode()] - i + 1) + gridLevel * Constants.GRIDSIZEMAX;
                    TrackGrid.GetComponent<TrackEditorPuffEffect>().EffectPositions.Add(GameObject.Find("Grid/" + blockStart2.ToString()).transform.position);
                    if (paramDestroy)
                    {
                        DestroyBlock(blockStart2, paramBlockType);
                    }
                    if (blockPieces[i] == 0)
                    {
                        TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid(
                            GameObject.Find("Grid/" + (blockStart2).ToString() + "/Sprite"), paramSelectedBlock, paramBlockType);
                    }
                    else
                    {
                        TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid(
                            GameObject.Find("Grid/" + (blockStart2).ToString() + "/Sprite"), 0, paramBlockType);
                    }
                    GameObject.Find("Grid/" + blockStart2.ToString()).GetComponent<TrackEditor_selectBlockControl>().setRotate(paramRotation);
                    GameObject.Find("Grid/" + blockStart2.ToString()).GetComponent<DragSlot>().BlockPlace = blockPieces[i];
                    GameObject.Find("Grid/" + blockStart2.ToString() + "/Sprite").GetComponent<Transform>().localEulerAngles = new Vector3(0, paramQuaRotation.eulerAngles.y, paramQuaRotation.eulerAngles.z);
                    GameObject.Find("Grid/" + blockStart2.ToString()).GetComponent<TrackEditor_selectBlockControl>().setSize(paramBlock_size);
                }
            }
        }

        /// <summary>
        /// Empties a cell, or all four cells of a 2x2 block, in both the arrays and the slot
        /// objects. The block is reported back to PlayerProgression, and each cleared position is
        /// queued for the puff effect.
        /// </summary>
        private void DestroyBlock(int gridPlace, int paramType = -1)
        {
            int gridLevel;
            int startBlockAdd;
            bool is2x2Block;
            // -1 stands for the current selection's category, which is written into the cleared
            // cells.
            if (paramType == -1)
            {
                paramType = selectedBlock_type;
            }

            // The block is reported from the array before it is cleared, including when the cell
            // already holds 18.
            PlayerProgression.AddNewTrackBlock(track[gridPlace], track_block_type[gridPlace], 1);
            TrackGrid.GetComponent<TrackEditorPuffEffect>().ClearEffects();
            is2x2Block = Enums.Blocks2x2.Contains(track[gridPlace]);

            // Decoration clears are always treated as single cells, even when the id is in
            // Blocks2x2.
            if (is2x2Block && paramType != Enums.TrackBlockCategory.Decoration.GetHashCode())
            {
                int startBlockPlace;
                int blockPlace = GameObject.Find("Grid/" + gridPlace.ToString()).GetComponent<DragSlot>().BlockPlace;
                // Finds the anchor from this cell's stored rotation and the piece number on its
                // slot, so a click on any of the four cells clears the whole block.
                startBlockPlace = TrackGrid.GetComponent<Block3dModelsControl>().GetBlockStart2x2(track_rotate[gridPlace], blockPlace, gridPlace);

                // Resets the arrays of all four cells; BLOCK2X2 supplies the row and column
                // counts.
                for (int j = 0; j < Enums.BLOCK2X2[0]; j++)
                {
                    for (int i = 0; i < Enums.BLOCK2X2[1]; i++)
                    {
                        track[startBlockPlace + i + j * Constants.GRIDSIZEMAX] = 18;
                        track_rotate[startBlockPlace + i + j * Constants.GRIDSIZEMAX] = 0;
                        track_block_type[startBlockPlace + i + j * Constants.GRIDSIZEMAX] = paramType;
                    }
                }
                // Resets the slots in the same clockwise order Set2x2BlockPlace uses, with
                // rotation 0, size 1x1, piece 0 and model 0.
                for (int i = 0; i < Enums.BLOCK2X2[0] * Enums.BLOCK2X2[1]; i++)
                {
                    gridLevel = i / 2;
                    if (gridLevel % 2 == 0)
                    {
                        startBlockAdd = startBlockPlace + (i - gridLevel * 2) + gridLevel * Constants.GRIDSIZEMAX;
                        GameObject.Find("Grid/" + startBlockAdd.ToString()).GetComponent<TrackEditor_selectBlockControl>().setRotate(0);
                        GameObject.Find("Grid/" + startBlockAdd.ToString() + "/Sprite").GetComponent<Transform>().rotation = new Quaternion(0, 0, 0, 0);
                        GameObject.Find("Grid/" + startBlockAdd.ToString()).GetComponent<TrackEditor_selectBlockControl>().setSize(new int[]{1,1});
                        GameObject.Find("Grid/" + startBlockAdd.ToString()).GetComponent<DragSlot>().BlockPlace = 0;
                        TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid(GameObject.Find("Grid/" + (startBlockAdd).ToString()+ "/Sprite"), 0, paramType);
                        TrackGrid.GetComponent<TrackEditorPuffEffect>().EffectPositions.Add(GameObject.Find("Grid/" + startBlockAdd.ToString()).transform.position);
                    }
                    else
                    {
                        startBlockAdd = startBlockPlace + (gridLevel * 2 - i + 1) + gridLevel * Constants.GRIDSIZEMAX;
                        GameObject.Find("Grid/" + startBlockAdd.ToString()).GetComponent<TrackEditor_selectBlockControl>().setRotate(0);
                        GameObject.Find("Grid/" + startBlockAdd.ToString() + "/Sprite").GetComponent<Transform>().rotation = new Quaternion(0, 0, 0, 0);
                        GameObject.Find("Grid/" + startBlockAdd.ToString()).GetComponent<TrackEditor_selectBlockControl>().setSize(new int[]{1,1});
                        GameObject.Find("Grid/" + startBlockAdd.ToString()).GetComponent<DragSlot>().BlockPlace = 0;
                        TrackGrid.GetComponent<TrackEditorPuffEffect>().EffectPositions.Add(GameObject.Find("Grid/" + startBlockAdd.ToString()).transform.position);
                        TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid(GameObject.Find("Grid/" + (startBlockAdd).ToString() + "/Sprite"), 0, paramType);
                    }
                }
            }
            else
            {
                // Single-cell clear. Start lines are 1x1 here, so only this path recounts them at
                // once.
                track[gridPlace] = 18;
                track_rotate[gridPlace] = 0;
                track_block_type[gridPlace] = paramType;
                TrackGrid.GetComponent<Block3dModelsControl>().SetModelInGrid
                    (GameObject.Find("Grid/" + gridPlace.ToString() + "/Sprite"), 0, paramType);
                TrackGrid.GetComponent<TrackEditorPuffEffect>().EffectPositions.Add(GameObject.Find("Grid/" + gridPlace.ToString()).transform.position);
                CheckStartline();
            }
            // In eraser mode the puff plays right away; otherwise the caller starts the queued
            // effects after placing.
            if (EraserMode)
            {
                TrackGrid.GetComponent<TrackEditorPuffEffect>().StartPlayingEffets();
            }
        }

        /// <summary>
        /// Brings a rotation back into 0 to 3 by subtracting 4 once, so it only handles inputs up
        /// to 7. For example, 3 + 1 = 4 becomes 0.
        /// </summary>
        private int checkGridBlockRotation(int paramCurrentRotation)
        {
            if (paramCurrentRotation > 3)
            {
                paramCurrentRotation = paramCurrentRotation - 4;
            }
            return paramCurrentRotation;
        }

        /// <summary>
        /// Turns on the selection border of the palette entry whose index equals selectedBlock and
        /// turns off all others. The same index is checked in both palettes.
        /// </summary>
        public void updateSelectTrackBlock()
        {
            // Update Track blocks
            for (int i = 0; i < BlockObjectsAsphalt.Length; i++)
            {
                if (BlockObjectsAsphalt[i] != null && trackBlocksValuesAsphalt[i] != null)
                {
                    if (i == selectedBlock)
                    {
                        trackBlocksValuesAsphalt[i].SelectBorder.enabled = true;
                    }
                    else
                    {
                        trackBlocksValuesAsphalt[i].SelectBorder.enabled = false;
                    }
                }
            }

            // Decoration
            for (int i = 0; i < BlockObjectsDecoration.Length; i++)
            {
                // Hidden decoration entries are skipped and keep whatever border state they had.
                if (BlockObjectsDecoration[i] != null && BlockObjectsDecoration[i].activeSelf)
                {
                    if (i == selectedBlock)
                    {
                        trackBlocksValuesDecoration[i].SelectBorder.enabled = true;
                    }
                    else
                    {
                        trackBlocksValuesDecoration[i].SelectBorder.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// While a start line is on the grid, the start-line palette buttons are disabled so a
        /// second cannot be picked; otherwise they are all enabled again.
        /// </summary>
        private void setActiveStartLineBlocks(bool paramIsStartLine)
        {
            if (paramIsStartLine)
            {
                for (int i = 0; i < Constants.STARTLINEBLOCKS.Length; i++)
                {
                    startLineBlocks[i].interactable = false;
                }
            }
            else
            {
                for (int i = 0; i < startLineBlocks.Length; i++)
                {
                    startLineBlocks[i].interactable = true;
                    isStartLine = false;
                }
            }
        }

        /// <summary>
        /// Loads a saved slot into the editor. A slot with an online copy (CurrentMyTrack) is
        /// marked for overwriting, the map data is stored in SendTrackValues, and the three arrays
        /// are taken from it.
        /// </summary>
        public void LoadTrack(MyTrackSlot paramTrack, bool prizeAvailable)
        {
            if (paramTrack.CurrentMyTrack != null)
            {
                overwriteOnline = true;
            }
            else
            {
                overwriteOnline = false;
            }
            GameManager.SendTrackValues.SetMapData(paramTrack.CurrentSlot, paramTrack.CurrentMapData, paramTrack.CurrentMyTrack);
            track = GameManager.SendTrackValues.TrackBlocks;
            track_rotate = GameManager.SendTrackValues.TrackRotations;
            track_block_type = GameManager.SendTrackValues.TrackTypes;

            // The theme is taken from the last cell in index order whose category is 0 or 1. If
            // there is none, selectedBlock_type keeps its previous value.
            for (int i = 0; i < track.Length; i++)
            {
                if (track_block_type[i] == 0)
                {
                    selectedBlock_type = Enums.TrackBlockCategory.Asphalt.GetHashCode();
                }
                else if (track_block_type[i] == 1)
                {
                    selectedBlock_type = Enums.TrackBlockCategory.Gravel.GetHashCode();
                }
            }

            // Without a reset, ChangeTheme redraws every cell in the chosen theme and refreshes
            // the checker.
            ChangeTheme(selectedBlock_type, false);

            TrackEditorUIManager.instance.CloseAllDialogs();
            // Decoration mode is switched off after loading, because setDecorationMode toggles.
            if(isDecorationMode)
            {
                setDecorationMode();
            }
            // Cleared last because the redraw above sets it while placing the loaded blocks.
            isTrackChanged = false;
        }

        /// <summary>
        /// Saves and leaves for the menu scene, but only when the refreshed checker reports a ready
        /// track.
        /// </summary>
        public void TestTrack()
        {
            // The check runs first so isTrackReady reflects the current grid, not the state after
            // the last edit.
            UpdateTrackChecker();
            if (isTrackReady)
            {
                SaveTrack();
                GameManager.Track = track;
                GameManager.Track_rotates = track_rotate;
                GameManager.Track_Block_Type = track_block_type;
                GameManager.Track_Block_Special = track_block_Specials;

                GameManager.SendTrackValues.TrackBlocks = track;
                GameManager.SendTrackValues.TrackRotations = track_rotate;
                GameManager.SendTrackValues.TrackTypes = track_block_type;
                GameManager.SendTrackValues.TrackSpecials = track_block_Specials;
                GameManager.SendTrackValues.IsNewTrack = false;

                // Blocks further grid clicks, redraws and Escape handling while the scene
                // transition runs.
                closingScene = true;

                // The current window becomes the previous one, so the next scene sees the editor
                // as where it came from.
                GameManager.PreviousWindow = GameManager.CurrentWindow;
                GameManager.CurrentWindow = Enums.Window.GarageMenu;
                GameManager.NextScene = Enums.Scene.MenuScene;
                TransitionManager.instance.CloseScene();
            }
        }

        /// <summary>
        /// If trackChecker finds track blocks, the arrays go to GameManager and the slot is saved
        /// with the ready flag. Otherwise the used blocks are returned to the player and the slot
        /// is cleared. In both cases an online copy is cleared first when overwriteOnline is set.
        /// </summary>
        public void SaveTrack()
        {
            if (trackChecker.instance.IsTrackBlocks(instance.track, instance.track_block_type))
            {
                if (overwriteOnline)
                {
                    // The server clear runs asynchronously; ClearCallback reports its result while
                    // the save below goes ahead.
                    MapDataApi.Clear(GameManager.SendTrackValues.Slot, ClearCallback);
                    overwriteOnline = false;
                    GameManager.SendTrackValues.IsEditingOnline = false;
                }
                GameManager.Track = track;
                GameManager.Track_rotates = track_rotate;
                GameManager.Track_Block_Type = track_block_type;
                GameManager.Track_Block_Special = track_block_Specials;
                DataUtils.SaveMapData(GameManager.SendTrackValues.Slot, isTrackReady, 0f, false, null);
                DataUtils.SavePlayerData();
                isTrackChanged = false;
            }
            else
            {
                if (overwriteOnline)
                {
                    MapDataApi.Clear(GameManager.SendTrackValues.Slot, ClearCallback);
                    overwriteOnline = false;
                    GameManager.SendTrackValues.IsEditingOnline = false;
                }
                // An empty track hands its blocks back before the slot data is removed.
                PlayerProgression.ReturnUsedBlocks(instance.track, instance.track_block_type);
                DataUtils.ClearMap(GameManager.SendTrackValues.Slot);
                DataUtils.SavePlayerData();
            }
        }

        /// <summary>
        /// A failed server clear is shown as a fatal error with the server's message.
        /// </summary>
        private void ClearCallback(Result<MapData> result)
        {
            if (result.Success)
            {
                Debug.Log("cleared previous slot from server!");
            }
            else
            {
                ErrorManager.ShowFatalError(result.Error.Message, "Error!", null);
            }
        }

        /// <summary>
        /// Copies a stored track into the editor arrays and takes the theme from the loaded
        /// categories. The arrays come from GameManager by default, or from editorMapData when one
        /// is given, which also sets overwriteOnline.
        /// </summary>
        public void LoadPreviousTrack(EditorMapData editorMapData)
        {
            GameManager.saveTime = false;
            int blocktype = 0;

            int[] tempTrackBlocks = GameManager.Track;
            int[] tempTrackRotations = GameManager.Track_rotates;
            int[] tempTrackTypes = GameManager.Track_Block_Type;
            int[] tempTrackSpecial = GameManager.Track_Block_Special;

            if (editorMapData != null)
            {
                overwriteOnline = editorMapData.IsEditingOnline;
                tempTrackBlocks = editorMapData.TrackBlocks;
                tempTrackRotations = editorMapData.TrackRotations;
                tempTrackTypes = editorMapData.TrackTypes;
                tempTrackSpecial = editorMapData.TrackSpecials;
            }

            // A stored 0 on a non-decoration cell is loaded as 18, the value used for cleared
            // cells; decoration cells keep 0 as a real block id.
            for (int i = 0; i < tempTrackBlocks.Length; i++)
            {
                if (tempTrackBlocks[i] != 0 || tempTrackTypes[i] == Enums.TrackBlockCategory.Decoration.GetHashCode())
                {
                    track[i] = tempTrackBlocks[i];
                }
                else
                {
                    track[i] = 18;
                }

            }
            // Each copy runs to the source array's own length, so a shorter stored array leaves
            // the remaining editor cells at their reset values.
            for (int i = 0; i < tempTrackRotations.Length; i++)
            {
                track_rotate[i] = tempTrackRotations[i];
            }
            for (int i = 0; i < tempTrackTypes.Length; i++)
            {
                track_block_type[i] = tempTrackTypes[i];
            }
            for (int i = 0; i < tempTrackSpecial.Length; i++)
            {
                track_block_Specials[i] = tempTrackSpecial[i];
            }
            for (int i = 0; i < track.Length; i++)
            {
                List<int> BlocksSkip = new List<int>();
                if (BlocksSkip.Contains(i))
                {
                    PlaceBlocksInGrid(i, track[i], 
                    track_rotate[i], track_block_type[i]);
                }
                
                if (Enums.Blocks2x2.Contains(track[i]) && track_block_type[i] != Enums.TrackBlockCategory.Decoration.GetHashCode())
                {
                    BlocksSkip.Add(i);
                    BlocksSkip.Add(i + 1);
                    BlocksSkip.Add(i + Constants.GRIDSIZEMAX);
                    BlocksSkip.Add(i + Constants.GRIDSIZEMAX + 1);
                }
            }

            // Marks the slots inside the band for the current level as active and all others as
            // inactive before the redraw.
            ShowNormalArea();
            blocktype = BlockUsingHandler.FindTrackIntCategory(track_block_type);
            ChangeTheme(blocktype, false);

            TrackEditorUIManager.instance.ToggleChangeThemeMenu(editorMapData.IsNewTrack);
        }

        /// <summary>
        /// Empties the whole grid. Used blocks are returned and saved first, then every slot is
        /// reset to 18 with rotation 0 and the selected category. Slots inside the level band are
        /// marked active and slots outside it inactive.
        /// </summary>
        public void ResetTrack()
        {
            PlayerProgression.ReturnUsedBlocks(track, track_block_type);
            DataUtils.SavePlayerData();

            for (int i = 0; i < track.Length; i++)
            {
                if (GameObject.Find("Grid/" + i.ToString()) != null)
                {
                    GameObject block = GameObject.Find("Grid/" + i.ToString());
                    // Outside means the row or column lies before GRIDOFFSETSTART, or at or beyond
                    // GRIDSIZE + level + GRIDOFFSETEND. For example, with an offset start of 2 and
                    // an end limit of 12, rows 2 to 11 are inside.
                    if (i / Constants.GRIDSIZEMAX < Constants.GRIDOFFSETSTART ||
                        i % Constants.GRIDSIZEMAX < Constants.GRIDOFFSETSTART ||
                        i / Constants.GRIDSIZEMAX >= Constants.GRIDSIZE + TrackeditorLevel + Constants.GRIDOFFSETEND ||
                        i % Constants.GRIDSIZEMAX >= Constants.GRIDSIZE + TrackeditorLevel + Constants.GRIDOFFSETEND)
                    {
                        // A 2x2 id also clears the right, lower and diagonal cells, so they are
                        // not read later as a block anchor.
                        if (Enums.Blocks2x2.Contains(track[i]))
                        {
                            track[i + 1] = 18;
                            track[i + Constants.GRIDSIZEMAX] = 18;
                            track[i + Constants.GRIDSIZEMAX + 1] = 18;
                        }
                        track[i] = 18;
                        block.GetComponent<DragSlot>().Active = false;
                        track_rotate[i] = 0;
                        track_block_type[i] = selectedBlock_type;
                        PlaceBlocksInGrid(i, track[i],
                            track_rotate[i], track_block_type[i]);
                    }
                    else
                    {
                        if (Enums.Blocks2x2.Contains(track[i]))
                        {
                            track[i + 1] = 18;
                            track[i + Constants.GRIDSIZEMAX] = 18;
                            track[i + Constants.GRIDSIZEMAX + 1] = 18;
                        }
                        track[i] = 18;
                        block.GetComponent<DragSlot>().Active = true;
                        track_rotate[i] = 0;
                        track_block_type[i] = selectedBlock_type;
                        PlaceBlocksInGrid(i, track[i],
                            track_rotate[i], track_block_type[i]);
                    }
                }
            }
            isTrackChanged = false;
            UpdateTrackChecker();
        }

        /// <summary>
        /// Maps the category integer to selectedTheme; an integer matching none of the four themes
        /// leaves selectedTheme unchanged. Optionally resets the track and clears the saved slot,
        /// turns decoration and eraser mode off by toggling them, and redraws everything in the
        /// theme.
        /// </summary>
        public void ChangeTheme(int paramType, bool paramResetTrack = false)
        {
            selectedBlock_type = paramType;
            if (selectedBlock_type == Enums.TrackBlockCategory.Asphalt.GetHashCode())
            {
                selectedTheme = Enums.TrackBlockCategory.Asphalt;
            }
            else if (selectedBlock_type == Enums.TrackBlockCategory.Gravel.GetHashCode())
            {
                selectedTheme = Enums.TrackBlockCategory.Gravel;
            }
            else if (selectedBlock_type == Enums.TrackBlockCategory.Graveyard.GetHashCode())
            {
                selectedTheme = Enums.TrackBlockCategory.Graveyard;
            }
            else if (selectedBlock_type == Enums.TrackBlockCategory.Winter.GetHashCode())
            {
                selectedTheme = Enums.TrackBlockCategory.Winter;
            }

            if (paramResetTrack)
            {
                // The reset uses the new selectedBlock_type, so the cleared cells already carry
                // the new theme.
                ResetTrack();
                TrackEditorUIManager.instance.CloseAllDialogs();
                isTrackChanged = false;
                DataUtils.ClearMap(GameManager.SendTrackValues.Slot);
            }

            // Both setters toggle, so each is called only when its mode is on, which turns it off.
            if (isDecorationMode)
            {
                setDecorationMode();
            }

            if (EraserMode)
            {
                setEraserMode();
            }

            UpdateBlocksWithTheme(selectedTheme);
        }

        /// <summary>
        /// Retypes every non-decoration cell to the selected theme and redraws it. The puff effect
        /// is then played over every slot position, and the block bar sprites and counts are
        /// refreshed.
        /// </summary>
        private void UpdateBlocksWithTheme(Enums.TrackBlockCategory tempCategory)
        {
            List<int> blocksDone = new List<int>();          
            List<Vector3> TrackPositions = new List<Vector3>();

            for (int i = 0; i < track.Length; i++)
            {
                // Positions of all slots are collected for the effect, replacing whatever the
                // per-cell redraws queued.
                if(GameObject.Find("Grid/" + i.ToString()) != null)
                {
                    TrackPositions.Add(GameObject.Find("Grid/" + i.ToString()).transform.position);
                }
                // Cells already drawn as part of a 2x2 block are skipped. The row-major scan
                // reaches the top-left cell first, so that cell is the anchor.
                if (!blocksDone.Contains(i))
                {
                    if (i / Constants.GRIDSIZEMAX < Constants.GRIDOFFSETSTART ||
                        i % Constants.GRIDSIZEMAX < Constants.GRIDOFFSETSTART ||
                        i/ Constants.GRIDSIZEMAX >= Constants.GRIDSIZE + TrackeditorLevel + Constants.GRIDOFFSETEND ||
                        i % Constants.GRIDSIZEMAX >= Constants.GRIDSIZE + TrackeditorLevel + Constants.GRIDOFFSETEND)
                    {
                        // Cells outside the level band are redrawn too, but are never grouped as
                        // 2x2.
                        if (track_block_type[i] != Enums.TrackBlockCategory.Decoration.GetHashCode())
                        {
                            track_block_type[i] = selectedBlock_type;
                        }                        
                        PlaceBlocksInGrid(i, track[i],
                            track_rotate[i], track_block_type[i]);
                    }
                    else
                    {
                        if (track_block_type[i] != Enums.TrackBlockCategory.Decoration.GetHashCode())
                        {
                            track_block_type[i] = selectedBlock_type;
                        }                        
                        PlaceBlocksInGrid(i, track[i],
                            track_rotate[i], track_block_type[i]);
                        // The four cells of an inner 2x2 block are marked done and retyped
                        // together, so the block is drawn once from its anchor.
                        if (Enums.Blocks2x2.Contains(track[i]))
                        {
                            blocksDone.Add(i);
                            track_block_type[i] = selectedBlock_type;

                            blocksDone.Add(i + 1);
                            track_block_type[i + 1] = selectedBlock_type;

                            blocksDone.Add(i + Constants.GRIDSIZEMAX);
                            track_block_type[i + Constants.GRIDSIZEMAX] = selectedBlock_type;

                            blocksDone.Add(i + Constants.GRIDSIZEMAX + 1);
                            track_block_type[i + Constants.GRIDSIZEMAX + 1] = selectedBlock_type;
                        }
                    }
                }
            }

            TrackGrid.GetComponent<TrackEditorPuffEffect>().EffectPositions = TrackPositions;
            TrackGrid.GetComponent<TrackEditorPuffEffect>().StartPlayingEffets();
            BlockBarControl.SetTrackBlockSprites(tempCategory, BlockObjectsAsphalt);
            BlockBarControl.RefreshBlockBarBlockTypes(BlockObjectsAsphalt, selectedBlock_type);
            // The redraws set isTrackChanged; it is cleared here because a theme change alone
            // counts as no edit.
            isTrackChanged = false;
            UpdateTrackChecker();
        }

        /// <summary>
        /// Redraws one cell, or a 2x2 block anchored at it, from given values without changing the
        /// arrays or block counts. Cells with no slot object are skipped.
        /// </summary>
        private void PlaceBlocksInGrid(int gridPlace, int  paramSelectedBlock, int selectedRotation, int trackTypeBlock)
        {
            if (!closingScene)
            {
                Quaternion angle = new Quaternion(0, 0, 0, 0);
                TrackGrid.GetComponent<TrackEditorPuffEffect>().ClearEffects();
                if (GameObject.Find("Grid/" + gridPlace.ToString()))
                {
                    GameObject block = GameObject.Find("Grid/" + gridPlace.ToString());
                    // Rotation steps 0 to 3 map to quaternions about z; steps above 3 are drawn as
                    // step 0.
                    if (selectedRotation == 0)
                    {
                        angle = new Quaternion(0, 0, 0, 1);
                    }
                    else if (selectedRotation == 1)
                    {
                        angle = new Quaternion(0, 0, 1, 1);
                    }
                    else if (selectedRotation == 2)
                    {
                        angle = new Quaternion(0, 0, 1, 0);
                    }
                    else if (selectedRotation == 3)
                    {
                        angle = new Quaternion(0, 0, 1, -1);
                    }
                    else if (selectedRotation > 3)
                    {
                        angle = new Quaternion(0, 0, 0, 1);
                    }
                    isTrackChanged = true;
                    
                    // Decoration ids are always drawn as 1x1, even when the id is in Blocks2x2.
                    if (!Enums.Blocks2x2.Contains(paramSelectedBlock) || trackTypeBlock == Enums.TrackBlockCategory.Decoration.GetHashCode())
                    {
                        Set1x1BlockPlace(block, angle, paramSelectedBlock, trackTypeBlock, selectedRotation, Enums.BLOCK1X1);
                        TrackGrid.GetComponent<TrackEditorPuffEffect>().EffectPositions.Add(block.transform.position);
                    }
                    else
                    {
                        // paramDestroy is false, so redraws do not clear cells or report blocks
                        // back to PlayerProgression.
                        Set2x2BlockPlace(Enums.BLOCK2X2, gridPlace, selectedRotation, paramSelectedBlock, trackTypeBlock, angle, false);
                    }
                    TrackGrid.GetComponent<TrackEditorPuffEffect>().StartPlayingEffets();                    
                    CheckStartline();
                }
            }
        }

        /// <summary>
        /// Rebuilds the trackChecker input from the grid and refreshes all derived state: the ready
        /// flag, test button, tutorial step, block counts, start-line buttons and UI track value.
        /// </summary>
        private void UpdateTrackChecker()
        {
            trackChecker.instance.EmptyLists();
            // GridX is the row and GridY the column of the flat index GridX * GRIDSIZEMAX + GridY;
            // AddPiece receives the column first.
            for (int GridX = 0; GridX < Constants.GRIDSIZEMAX; GridX++)
            {
                for (int GridY = 0; GridY < Constants.GRIDSIZEMAX; GridY++)
                {
                    if (GameObject.Find("Grid/" + (GridX * Constants.GRIDSIZEMAX + GridY).ToString()) != null)
                    {
                        GameObject block = GameObject.Find("Grid/" + (GridX * Constants.GRIDSIZEMAX + GridY).ToString());

                        int GridPlace = GridX * Constants.GRIDSIZEMAX + GridY;
                        if (track_block_type[GridPlace] != Enums.TrackBlockCategory.Decoration.GetHashCode())
                        {
                            // Only non-decoration cells in the first GRIDSIZE + GRIDMAXLEVEL rows
                            // and columns after GRIDOFFSETSTART are passed on, whatever the
                            // player's level. For example, with an offset of 2 and a limit of 10,
                            // rows 2 to 11 count.
                            if (GridX >= Constants.GRIDOFFSETSTART && GridX - Constants.GRIDOFFSETSTART + 1 <= Constants.GRIDSIZE + Constants.GRIDMAXLEVEL &&
                                GridY >= Constants.GRIDOFFSETSTART && GridY - Constants.GRIDOFFSETSTART + 1 <= Constants.GRIDSIZE + Constants.GRIDMAXLEVEL)
                            {
                                trackChecker.instance.AddPiece(block, GridY, GridX, track[GridPlace], track_rotate[GridPlace],
                                    track_block_type[GridPlace], block.GetComponent<TrackEditor_selectBlockControl>().getSize(), GridX, block.GetComponent<DragSlot>().BlockPlace);
                            }
                        }
                    }
                }
            }
            isTrackReady = false;
            CheckStartline();
            // Exactly one start-line cell is required: none and several both leave the track not
            // ready, and the checker's own result decides only when the count is 1.
            if (startLineCount == 1)
            {
                isTrackReady = trackChecker.instance.CalculateIsTrackReady();
            }
            else
            {
                isTrackReady = false;
            }
            testTrackbtn.interactable = isTrackReady;
            // The tutorial advances once, the first time a ready track appears while
            // TrackEditorDone is 0; setting it to 1 stops repeats.
            if (TutorialManager.instance != null && isTrackReady && TutorialManager.TrackEditorDone == 0)
            {
                TutorialManager.TrackEditorDone = 1;
                TutorialManager.instance.SetButtonListener(false);                
                TutorialManager.CurrentSingleStage = TutorialManager.SingleTutorialStages.TrackEditor;
                TutorialManager.SingleStep = 6;
                TutorialManager.instance.ProgressSingleTutorial();
            }
            // Usage counts are refreshed for the palette that is showing: the asphalt palette
            // under the current theme, or the decoration palette in decoration mode.
            if (!isDecorationMode)
            {
                if (selectedBlock_type == Enums.TrackBlockCategory.Asphalt.GetHashCode())
                {
                    BlockUsingHandler.setBlockUsed(track, track_block_type, BlockObjectsAsphalt, Enums.TrackBlockCategory.Asphalt);
                    BlockUsingHandler.RefreshBlockNums(BlockObjectsAsphalt, Enums.TrackBlockCategory.Asphalt);
                }
                else if (selectedBlock_type == Enums.TrackBlockCategory.Gravel.GetHashCode())
                {
                    BlockUsingHandler.setBlockUsed(track, track_block_type, BlockObjectsAsphalt, Enums.TrackBlockCategory.Gravel);
                    BlockUsingHandler.RefreshBlockNums(BlockObjectsAsphalt, Enums.TrackBlockCategory.Gravel);
                }
                else if (selectedBlock_type == Enums.TrackBlockCategory.Graveyard.GetHashCode())
                {
                    BlockUsingHandler.setBlockUsed(track, track_block_type, BlockObjectsAsphalt, Enums.TrackBlockCategory.Graveyard);
                    BlockUsingHandler.RefreshBlockNums(BlockObjectsAsphalt, Enums.TrackBlockCategory.Graveyard);
                }
                else if (selectedBlock_type == Enums.TrackBlockCategory.Winter.GetHashCode())
                {
                    BlockUsingHandler.setBlockUsed(track, track_block_type, BlockObjectsAsphalt, Enums.TrackBlockCategory.Winter);
                    BlockUsingHandler.RefreshBlockNums(BlockObjectsAsphalt, Enums.TrackBlockCategory.Winter);
                }
                else if (selectedBlock_type == Enums.TrackBlockCategory.Decoration.GetHashCode())
                {
                    BlockUsingHandler.setBlockUsed(track, track_block_type, BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
                    BlockUsingHandler.RefreshBlockNums(BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
                }
            }
            else
            {
                BlockUsingHandler.setBlockUsed(track, track_block_type, BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
                BlockUsingHandler.RefreshBlockNums(BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
            }
            setActiveStartLineBlocks(isStartLine);
            TrackEditorUIManager.instance.RefreshTrackValue();
        }

        /// <summary>
        /// Toggles decoration mode, using whether the decoration palette is visible as the current
        /// state. It swaps palettes, selects a default block (18 in eraser mode), updates the
        /// highlight and button shine, and limits the active slots to the decoration area or the
        /// level band.
        /// </summary>
        public void setDecorationMode()
        {
            if (DecorationBlocks.activeSelf)
            {
                if (!EraserMode)
                {
                    ShowNormalBlocks(true);
                }

                showSelectedCategory();
                DecorationBlocks.SetActive(false);
                isDecorationMode = false;
                // The checker runs after isDecorationMode is cleared, so it refreshes the theme
                // palette counts.
                UpdateTrackChecker();

                // The theme category is read back from the track, since decoration mode had
                // replaced it with 2.
                selectedBlock_type = BlockUsingHandler.FindTrackIntCategory(track_block_type);

                if (!EraserMode)
                {
                    selectBlock(1, selectedBlock_type);
                }
                else
                {
                    selectBlock(18, selectedBlock_type);
                }

                BlockUsingHandler.RefreshBlockNums(BlockObjectsAsphalt, BlockUsingHandler.FindTrackCategory(track_block_type));
                BlockBarControl.SetTrackBlockSprites(BlockUsingHandler.FindTrackCategory(track_block_type), BlockObjectsAsphalt);
                BlockBarControl.RefreshBlockBarBlockTypes(BlockObjectsAsphalt, selectedBlock_type);

            }
            else
            {
                ShowNormalBlocks(false);
                DecorationBlocks.SetActive(true);
                isDecorationMode = true;
                // While decorating, the selected category is the literal 2, as in placeBlockInGrid
                // and GetBlockPrice.
                selectedBlock_type = 2;
                if (!EraserMode)
                {
                    selectBlock(0, selectedBlock_type);
                }
                else
                {
                    selectBlock(18, 0);
                }

            }
            // In eraser mode the area and shine are left as setEraserMode set them.
            if (isDecorationMode)
            {
                if (!EraserMode)
                {
                    DecorationButton.ToggleShine(true);
                    ShowDecorationArea();
                }
                // Decoration usage is rebuilt and the decoration palette is filtered to the
                // track's theme each time the mode is entered.
                BlockUsingHandler.SetUpUsedBlocks(BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
                BlockUsingHandler.setBlockUsed(track, track_block_type, BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
                BlockUsingHandler.RefreshBlockNums(BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
                DecorationHandler.SetBlocksActivateWithTheme(BlockObjectsDecoration, BlockUsingHandler.FindTrackCategory(track_block_type));
            }
            else
            {
                if (!EraserMode)
                {
                    DecorationButton.ToggleShine(false);
                    ShowNormalArea();
                }
            }

            updateSelectTrackBlock();
        }

        /// <summary>
        /// Shows or hides all palette pages at once; showSelectedCategory then picks the single
        /// visible one.
        /// </summary>
        private void ShowNormalBlocks(bool paramShow)
        {
            for (int i = 0; i < BlockCategorys.Length; i++)
            {
                BlockCategorys[i].SetActive(paramShow);
            }
        }

        /// <summary>
        /// Marks slots inside the level band (GRIDOFFSETSTART up to GRIDSIZE + level +
        /// GRIDOFFSETEND) as active and all others as inactive. Uses the same bounds as ResetTrack
        /// and UpdateBlocksWithTheme.
        /// </summary>
        private void ShowNormalArea()
        {
            for (int i = 0; i < track.Length; i++)
            {
                if (GameObject.Find("Grid/" + i.ToString()) != null)
                {
                    GameObject block = GameObject.Find("Grid/" + i.ToString());
                    if (i / Constants.GRIDSIZEMAX < Constants.GRIDOFFSETSTART ||
                        i % Constants.GRIDSIZEMAX < Constants.GRIDOFFSETSTART ||
                        i / Constants.GRIDSIZEMAX >= Constants.GRIDSIZE + TrackeditorLevel + Constants.GRIDOFFSETEND ||
                        i % Constants.GRIDSIZEMAX >= Constants.GRIDSIZE + TrackeditorLevel + Constants.GRIDOFFSETEND)
                    {
                        block.GetComponent<DragSlot>().Active = false;
                    }
                    else
                    {
                        block.GetComponent<DragSlot>().Active = true;
                    }
                }
            }
        }

        /// <summary>
        /// Limits placement to the track's bounding box grown by GRIDOFFSETSTART on each side, and
        /// inside it only to cells that are empty or hold decoration. For example, with track cells
        /// in rows 5 to 8, columns 4 to 9, and an offset of 2, rows 3 to 10 and columns 2 to 11 are
        /// open.
        /// </summary>
        private void ShowDecorationArea()
        {
            int minX = Constants.GRIDSIZEMAX;
            int minY = Constants.GRIDSIZEMAX;
            int maxX = 0;
            int maxY = 0;

            // get min and max x and y values occupied by the track.
            for (int i = 0; i < track.Length; i++)
            {
                // Only real track cells widen the box: ids 0 and DEFAULT_BACKGROUND_BLOCK1, and
                // decoration cells, are ignored. The minimums start at GRIDSIZEMAX and the
                // maximums at 0, so the first such cell sets both.
                if (track[i] != 0 && track[i] != Enums.DEFAULT_BACKGROUND_BLOCK1 && track_block_type[i] != Enums.TrackBlockCategory.Decoration.GetHashCode())
                {
                    if (i / Constants.GRIDSIZEMAX < minX)
                    {
                        minX = i / Constants.GRIDSIZEMAX;
                    }
                    if (i % Constants.GRIDSIZEMAX < minY)
                    {
                        minY = i % Constants.GRIDSIZEMAX;
                    }
                    if (i / Constants.GRIDSIZEMAX > maxX)
                    {
                        maxX = i / Constants.GRIDSIZEMAX;
                    }
                    if (i % Constants.GRIDSIZEMAX > maxY)
                    {
                        maxY = i % Constants.GRIDSIZEMAX;
                    }
                }
            }
            // set active within offset area
            for (int i = 0; i < track.Length; i++)
            {
                if (GameObject.Find("Grid/" + i.ToString()))
                {
                    GameObject block = GameObject.Find("Grid/" + i.ToString());
                    // Every slot starts inactive, so slots outside the box stay closed.
                    block.GetComponent<DragSlot>().Active = false;
                    if (i / Constants.GRIDSIZEMAX >= minX - Constants.GRIDOFFSETSTART && i % Constants.GRIDSIZEMAX >= minY - Constants.GRIDOFFSETSTART &&
                    i / Constants.GRIDSIZEMAX <= maxX + Constants.GRIDOFFSETSTART && i % Constants.GRIDSIZEMAX <= maxY + Constants.GRIDOFFSETSTART)
                    {
                        if (track[i] == 0 || track[i] == Enums.DEFAULT_BACKGROUND_BLOCK1 || track_block_type[i] == Enums.TrackBlockCategory.Decoration.GetHashCode())
                        {
                            block.GetComponent<DragSlot>().Active = true;
                        }
                        else
                        {
                            block.GetComponent<DragSlot>().Active = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the editor by way of the preloader scene, with the editor recorded as the
        /// previous window.
        /// </summary>
        public void ReloadScene()
        {
            GameManager.PreviousWindow = Enums.Window.TrackEditor;          
            GameManager.NextScene = Enums.Scene.TrackEditorScene;
            GameManager.LoadScene(Enums.Scene.PreloaderScene, false);
        }

        /// <summary>
        /// Returns only the width of the selected block's footprint.
        /// </summary>
        public int getSelectedBlockSize()
        {
            return selectedBlock_size[Enums.BLOCKSIZE.WIDTH.GetHashCode()];
        }

        public int getSelectedBlock()
        {
            return selectedBlock;
        }

        /// <summary>
        /// Toggles eraser mode. Turning it on activates every slot and selects 18. Turning it off
        /// restores the normal palette and level band, or the decoration area and palette,
        /// depending on isDecorationMode, and selects that mode's default block.
        /// </summary>
        public void setEraserMode()
        {
            if (!EraserMode)
            {
                EraserMode = true;
                // All slots are opened so blocks can be erased anywhere, including outside the
                // current area.
                SetAllInGridInteractable(true);
                EraserButton.ToggleShine(true);
                DecorationButton.ToggleShine(false);
                selectBlock(18, BlockUsingHandler.FindTrackIntCategory(track_block_type));
                DecorationButton.interactable = true;
            }
            else
            {
                EraserMode = false;
                EraserButton.ToggleShine(false);
                if (!isDecorationMode)
                {
                    ShowNormalBlocks(true);
                    showSelectedCategory();
                    ShowNormalArea();
                    DecorationButton.ToggleShine(false);
                    BlockUsingHandler.RefreshBlockNums(BlockObjectsAsphalt, BlockUsingHandler.FindTrackCategory(track_block_type));
                    selectBlock(1, BlockUsingHandler.FindTrackIntCategory(track_block_type));
                }
                else
                {
                    ShowDecorationArea();
                    DecorationButton.ToggleShine(true);
                    BlockUsingHandler.RefreshBlockNums(BlockObjectsDecoration, Enums.TrackBlockCategory.Decoration);
                    selectBlock(0, Enums.TrackBlockCategory.Decoration.GetHashCode());
                }
            }
            updateSelectTrackBlock();
        }

        public void SetStartDragBlock(bool paramValue)
        {
            startDragBlock = paramValue;
        }
        
        /// <summary>
        /// Reads the price from the palette matching the selected category: decoration for the
        /// literal 2, asphalt for all others.
        /// </summary>
        public int GetBlockPrice(int paramBlockIndex)
        {
            if(selectedBlock_type != 2)
            {
                return trackBlocksValuesAsphalt[paramBlockIndex].price;
            }
            else
            {
                return trackBlocksValuesDecoration[paramBlockIndex].price;
            }
        }

        /// <summary>
        /// Caps the player's editor level at GRIDMAXLEVEL, so grid size and band bounds never
        /// exceed the largest level.
        /// </summary>
        private void CheckTrackeditorLevel()
        {
            TrackeditorLevel = PlayerProgression.TrackEditorLevel;
            if (TrackeditorLevel > Constants.GRIDMAXLEVEL)
            {
                TrackeditorLevel = Constants.GRIDMAXLEVEL;
            }
            print("Trackeditorlevel: " + TrackeditorLevel);
        }

        /// <summary>
        /// Recounts start-line cells among non-decoration cells, setting isStartLine and
        /// startLineCount. The button that is the grandparent of the third asphalt palette object
        /// is enabled only while a start line exists.
        /// </summary>
        private void CheckStartline()
        {
            isStartLine = false;
            startLineCount = 0;
            for (int i = 0; i < track.Length; i++)
            {
                for (int j = 0; j < Constants.STARTLINEBLOCKS.Length; j++)
                {
                    if (track[i] == Constants.STARTLINEBLOCKS[j] && track_block_type[i] != Enums.TrackBlockCategory.Decoration.GetHashCode())
                    {
                        startLineCount++;
                        isStartLine = true;
                        BlockObjectsAsphalt[2].transform.parent.parent.GetComponent<Button>().interactable = true;
                    }
                }
            }
            if (!isStartLine)
            {
                BlockObjectsAsphalt[2].transform.parent.parent.GetComponent<Button>().interactable = false;
            }
        }

        /// <summary>
        /// Sets every existing slot active or inactive at once, without regard to the level band.
        /// </summary>
        public void SetAllInGridInteractable(bool paramValue)
        {
            for (int i = 0; i < track.Length; i++)
            {
                if (GameObject.Find("Grid/" + i.ToString()))
                {
                    GameObject.Find("Grid/" + i.ToString()).GetComponent<DragSlot>().Active = paramValue;
                }
            }
        }
    }
}
