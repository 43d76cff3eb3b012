/*
 * Builds a square thumbnail of a track from MapData, whose block, rotation and type strings each
 * hold one comma-separated entry per grid cell. CalculateGenerateTrackWidth finds the bounding box
 * of the counted blocks, and CheckTrackPreviewSize turns it into a square that fits the grid's
 * columns. SetMapPreview then walks that square cell by cell, choosing a sprite for each cell from
 * its type and id, and copying it into a GraphicUtils combined texture. The result is turned into
 * a sprite for the target Image. SetMapTierPlates adds a cloned tier badge as a child, which the
 * next SetMapPreview call removes along with all other children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellaria.Localization;
using RaceCentral;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.UI;
using BlockIds = RaceCentral.Enums.Blocks;

public class MapPreviewManager : MonoBehaviour {

    int[] intTrackBlocks;
    /// <summary>
    /// row and coll are the drawing cursor in full-grid coordinates, not coordinates within the
    /// preview square.
    /// </summary>
    int row;
    int coll;
    /// <summary>
    /// Grid column and row where the preview square starts, taken from the bounding box and
    /// possibly clamped.
    /// </summary>
    int offSetColl;
    int offSetRow;
    /// <summary>
    /// Preview size in cells. CheckTrackPreviewSize makes both values equal before drawing.
    /// </summary>
    int rowLength;
    int collLength;
    /// <summary>
    /// Set true when a preview is built, and also when the map had nothing to draw, so callers can
    /// stop waiting either way.
    /// </summary>
    public bool isReady;
    /// <summary>
    /// Replaced by the split arrays on each SetMapPreview call. Until then the initial arrays hold
    /// only nulls.
    /// </summary>
    string[] trackBlocks = new string[196];
    string[] trackBlockRotation = new string[196];
    string[] trackBlocksType = new string[196];

    [Header("Player Map Tiers")]
    public GameObject TierPlate;

    /// <summary>
    /// Image of the most recently cloned tier plate; each call to SetMapTierPlates replaces it.
    /// </summary>
    private Image TierPlateImage;
    public Sprite[] TierPlates;

    public int previewSize = 1;
    public int playerLvl = 1;

    void Start() {
    }

    public void SetMapPreview(MapData mapData, Image paramPreviewImage = null) {
        // Each call starts from a freshly added GraphicUtils; an existing one is destroyed first,
        // and any combined texture reported by the current component is released.
        if (GetComponent<GraphicUtils>() == null) {
            gameObject.AddComponent<GraphicUtils>();
        } else {
            Destroy(GetComponent<GraphicUtils>());
            gameObject.AddComponent<GraphicUtils>();
        }
        if (gameObject.GetComponent<GraphicUtils>()._combinedTexture != null) {
            gameObject.GetComponent<GraphicUtils>().DestroyTexture();
        }

        // Without a target image, the preview goes to this object's own Image, which is added if
        // missing.
        if (paramPreviewImage == null) {
            if (gameObject.GetComponent<Image>() == null)
                gameObject.AddComponent<Image>();
            paramPreviewImage = GetComponent<Image>();
        }

        // Entries are row-major: with G = Constants.GRIDSIZEMAX, a cell's index is row*G + column.
        // The three arrays are read in parallel by index.
        this.trackBlocks = mapData.BlockCharacters.Split(',');
        this.trackBlockRotation = mapData.RotationCharacters.Split(',');
        this.trackBlocksType = mapData.TypeCharacters.Split(',');

        // Order matters: the bounding box must be computed before it is squared and its column
        // offset clamped.
        CalculateGenerateTrackWidth();
        CheckTrackPreviewSize();

        // && binds tighter than ||, and both lengths are equal after squaring, so this branch is
        // taken exactly when rowLength is not negative. isReady does not change the outcome.
        // Lengths go negative only when no cell was counted.
        if (this.rowLength >= 0 || collLength >= 0 && !isReady) {
            GetComponent<GraphicUtils>().CreateTexture(16, this.rowLength, this.collLength);
            GetComponent<GraphicUtils>()._offsets = new Vector2(offSetColl, offSetRow);

            List<GameObject> Childs = new List<GameObject>();
            // Removes every child object, including tier plates added by SetMapTierPlates.
            foreach (Transform child in gameObject.transform) {
                Childs.Add(child.gameObject);
            }
            foreach (GameObject Child in Childs) {
                Destroy(Child);
            }

            coll = 0;
            row = 0;

            for (int i = 0; i < trackBlocks.Length; i++) {
                // Each 2x2 block is expanded into four quarter sprites, reordered by the cell's
                // rotation. Their names are written over the block strings of the footprint: index
                // i, i+1 (next column), i+G+1 (next row, next column) and i+G (next row).
                if (RaceCentral.Enums.Blocks2x2.Contains(int.Parse(trackBlocks[i]))) {
                    Sprite[] blocks = TrackBlockSpriteHandler.SearchSprites(int.Parse(trackBlocks[i]), 4, int.Parse(trackBlocksType[i]));
                    blocks = TrackBlockSpriteHandler.SortBlocksToRotation(int.Parse(trackBlockRotation[i]), blocks);

                    trackBlocks[i] = blocks[0].name;
                    trackBlocks[i + 1] = blocks[1].name;
                    trackBlocks[i + Constants.GRIDSIZEMAX + 1] = blocks[2].name;
                    trackBlocks[i + Constants.GRIDSIZEMAX] = blocks[3].name;
                }
            }

            for (int i = 0; i < trackBlocks.Length; i++) {
                // On the first pass the index jumps to the first cell of the square, G*offSetRow +
                // offSetColl, and the cursor starts at the offsets; with offset row 2 and column 3
                // the walk begins at index 2G+3. When both offsets are zero, i stays 0 and this
                // check never fires again because i only grows.
                if (i == 0) {
                    i = Constants.GRIDSIZEMAX * offSetRow;
                    i += offSetColl;
                    coll += offSetColl;
                    row += offSetRow;
                }

                Rect spriteposition;

                // The type string chooses the lookup. Types 1, 0 and 4 look up the block id
                // directly, type 3 looks up the id with a "G" suffix, type 2 always draws the
                // Standard block, and any other type draws nothing.
                if (trackBlocksType[i] == "1") {
                    if (!RaceCentral.Enums.Blocks2x2.Contains(int.Parse(trackBlocks[i]))) {
                        Sprite sprite;
                        // Existence is tested with variant 0, but the sprite actually drawn is the
                        // type-1 variant.
                        if (TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], 0) != null) {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], int.Parse(trackBlocksType[i]));
                        } else if (trackBlocks[i] == ((int) BlockIds.Standard).ToString()) {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), int.Parse(trackBlocksType[i]));
                        } else {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), int.Parse(trackBlocksType[i]));
                            PopupManager.ShowNotification(string.Empty, "Good news!\nA new update is available!", PopupType.Error, VersionMismatchCallback);
                        }
                        spriteposition = sprite.rect;
                        GetComponent<GraphicUtils>()._texture = sprite.texture;
                        // Each drawn cell sets _texture to its sprite's texture, then passes the
                        // sprite rect, cursor column and row, and rotation to AddToTexture.
                        GetComponent<GraphicUtils>().AddToTexture(spriteposition, coll, row, int.Parse(trackBlockRotation[i]));
                    } else {
                        // Cells whose id is in Blocks2x2 only compute a rect here; nothing is
                        // added to the texture for them.
                        spriteposition = TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], int.Parse(trackBlocksType[i])).rect;
                    }
                } else if (trackBlocksType[i] == "0") {
                    if (!RaceCentral.Enums.Blocks2x2.Contains(int.Parse(trackBlocks[i]))) {
                        Sprite sprite;
                        if (TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], 0) != null) {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], 0);
                        } else if (trackBlocks[i] == ((int) BlockIds.Standard).ToString()) {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), int.Parse(trackBlocksType[i]));
                        } else {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), int.Parse(trackBlocksType[i]));
                            PopupManager.ShowNotification(string.Empty, "Good news!\nA new update is available!", PopupType.Error, VersionMismatchCallback);
                        }
                        spriteposition = sprite.rect;
                        GetComponent<GraphicUtils>()._texture = sprite.texture;
                        GetComponent<GraphicUtils>().AddToTexture(spriteposition, coll, row, int.Parse(trackBlockRotation[i]));
                    } else {
                        spriteposition = TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], 0).rect;
                    }
                } else if (trackBlocksType[i] == "4") {
                    if (!RaceCentral.Enums.Blocks2x2.Contains(int.Parse(trackBlocks[i]))) {
                        Sprite sprite;
                        if (TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], 0) != null) {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], 0);
                        } else if (trackBlocks[i] == ((int) BlockIds.Standard).ToString()) {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), int.Parse(trackBlocksType[i]));
                        } else {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), int.Parse(trackBlocksType[i]));
                            PopupManager.ShowNotification(string.Empty, "Good news!\nA new update is available!", PopupType.Error, VersionMismatchCallback);
                        }
                        spriteposition = sprite.rect;
                        GetComponent<GraphicUtils>()._texture = sprite.texture;
                        GetComponent<GraphicUtils>().AddToTexture(spriteposition, coll, row, int.Parse(trackBlockRotation[i]));
                    } else {
                        spriteposition = TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], 0).rect;
                    }
                } else if (trackBlocksType[i] == "3") {
                    if (!RaceCentral.Enums.Blocks2x2.Contains(int.Parse(trackBlocks[i]))) {
                        Sprite sprite;
                        // Type-3 cells use a separate sprite whose name is the block id plus "G".
                        if (TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i] + "G", 0) != null) {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i] + "G", 0);
                        } else if (trackBlocks[i] == ((int) BlockIds.Standard).ToString()) {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), int.Parse(trackBlocksType[i]));
                        } else {
                            sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), int.Parse(trackBlocksType[i]));
                            PopupManager.ShowNotification(string.Empty, "Good news!\nA new update is available!", PopupType.Error, VersionMismatchCallback);
                        }
                        spriteposition = sprite.rect;
                        GetComponent<GraphicUtils>()._texture = sprite.texture;
                        GetComponent<GraphicUtils>().AddToTexture(spriteposition, coll, row, int.Parse(trackBlockRotation[i]));
                    } else {
                        spriteposition = TrackBlockSpriteHandler.getPreviewSprite(trackBlocks[i], 0).rect;
                    }
                } else if (trackBlocksType[i] == "2") {
                    Sprite sprite;
                    // Type-2 cells, which the bounding box ignores, are drawn as the Standard
                    // block whatever their id. Both branches fetch the same sprite.
                    if (TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), 0) != null) {
                        sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), 0);
                    } else {
                        sprite = TrackBlockSpriteHandler.getPreviewSprite(((int) BlockIds.Standard).ToString(), 0);
                    }
                    spriteposition = sprite.rect;
                    GetComponent<GraphicUtils>()._texture = sprite.texture;
                    GetComponent<GraphicUtils>().AddToTexture(spriteposition, coll, row, int.Parse(trackBlockRotation[i]));
                } else {
                    // Unrecognised type: the cell is left blank and this rect is never used.
                    spriteposition = new Rect(0, 0, 16, 16);
                }

                coll++;

                //LowerRow
                if (coll >= collLength + offSetColl) {
                    coll = offSetColl;
                    row += 1;
                    i = AiUtil.Get1DCoordinate(coll, row, Constants.GRIDSIZEMAX);
                }

                //Upper row
                if (row >= rowLength + offSetRow) {
                    break;
                }
            }

            // The combined texture is resized to 256x256 before a sprite covering all of it is
            // created, with its pivot at the bottom-left corner (Vector2.zero).
            GetComponent<GraphicUtils>().ResizeTexture(256, 256);
            Sprite generatedTrakSprite = Sprite.Create(GetComponent<GraphicUtils>().CombinedTexture,
            new Rect(0, 0, GetComponent<GraphicUtils>().CombinedTexture.width, GetComponent<GraphicUtils>().CombinedTexture.height), Vector2.zero);
            generatedTrakSprite.name = "Generated sprite";
            // Both this object's Image and the target image receive the new sprite.
            GetComponent<Image>().sprite = generatedTrakSprite;
            GetComponent<Image>().enabled = true;
            paramPreviewImage.sprite = generatedTrakSprite;
            isReady = true;
        } else {
            // No counted cells: the map data is logged once and the preview is still marked ready.
            if (!isReady) {
                isReady = true;
                print("mapBlocks: " + mapData.BlockCharacters);
                Debug.Log("MapPreview size error! Rows:" + rowLength + " Colls:" + collLength);
            }
        }
    }

    /// <summary>
    /// Makes the box square using the longer side; for example, 3 rows by 5 columns becomes 5 by 5.
    /// If the widened square would run past the grid's right edge, the column offset is pulled left
    /// so it ends at the last column. The row offset is not adjusted.
    /// </summary>
    void CheckTrackPreviewSize() {
        if (collLength > rowLength)
            rowLength = collLength;
        else
            collLength = rowLength;
        if (offSetColl + collLength > Constants.GRIDSIZEMAX)
            offSetColl = Constants.GRIDSIZEMAX - collLength;
    }

    /// <summary>
    /// Computes the inclusive bounding box of cells that are not Empty, not Standard and not type
    /// 2. For example, a counted cell at index 2G+7 is row 2, column 7. With no counted cells, the
    /// starts stay at G and the ends at 0, so both lengths become 1-G.
    /// </summary>
    void CalculateGenerateTrackWidth() {
        int RowStart = Constants.GRIDSIZEMAX;
        int CollStart = Constants.GRIDSIZEMAX;
        int RowEnd = 0;
        int CollEnd = 0;
        for (int i = 0; i < trackBlocks.Length; i++) {
            if (int.Parse(trackBlocks[i]) != ((int) RaceCentral.Enums.Blocks.Empty) && int.Parse(trackBlocks[i]) != ((int) RaceCentral.Enums.Blocks.Standard) && int.Parse(trackBlocksType[i]) != 2) {
                if (i / Constants.GRIDSIZEMAX < RowStart)
                    RowStart = i / Constants.GRIDSIZEMAX;
                if (i % Constants.GRIDSIZEMAX < CollStart)
                    CollStart = i % Constants.GRIDSIZEMAX;
                if (i / Constants.GRIDSIZEMAX > RowEnd)
                    RowEnd = i / Constants.GRIDSIZEMAX;
                if (i % Constants.GRIDSIZEMAX > CollEnd)
                    CollEnd = i % Constants.GRIDSIZEMAX;
            }
        }
        this.rowLength = RowEnd - RowStart + 1;
        this.collLength = CollEnd - CollStart + 1;
        this.offSetColl = CollStart;
        this.offSetRow = RowStart;
    }

    /// <summary>
    /// Returns the longer side of the inclusive bounding box of paramData's blocks. When
    /// IgnoreDecorations is false, type-2 cells count as well.
    /// </summary>
    int GetMapSize(MapData paramData, bool IgnoreDecorations = true) {
        int RowStart = Constants.GRIDSIZEMAX;
        int CollStart = Constants.GRIDSIZEMAX;
        int RowEnd = 0;
        int CollEnd = 0;
        int retLenght, retWidth;

        string[] trackBlocksLoad = paramData.BlockCharacters.Split(',');

        for (int i = 0; i < trackBlocksLoad.Length; i++) {
            if (IgnoreDecorations) {
                if (int.Parse(trackBlocksLoad[i]) != ((int) RaceCentral.Enums.Blocks.Empty) && int.Parse(trackBlocksLoad[i]) != ((int) RaceCentral.Enums.Blocks.Standard) && int.Parse(trackBlocksType[i]) != 2) {
                    if (i / Constants.GRIDSIZEMAX < RowStart)
                        RowStart = i / Constants.GRIDSIZEMAX;
                    if (i % Constants.GRIDSIZEMAX < CollStart)
                        CollStart = i % Constants.GRIDSIZEMAX;
                    if (i / Constants.GRIDSIZEMAX > RowEnd)
                        RowEnd = i / Constants.GRIDSIZEMAX;
                    if (i % Constants.GRIDSIZEMAX > CollEnd)
                        CollEnd = i % Constants.GRIDSIZEMAX;
                }
            } else {
                if (int.Parse(trackBlocksLoad[i]) != ((int) RaceCentral.Enums.Blocks.Empty) && int.Parse(trackBlocksLoad[i]) != ((int) RaceCentral.Enums.Blocks.Standard)) {
                    if (i / Constants.GRIDSIZEMAX < RowStart)
                        RowStart = i / Constants.GRIDSIZEMAX;
                    if (i % Constants.GRIDSIZEMAX < CollStart)
                        CollStart = i % Constants.GRIDSIZEMAX;
                    if (i / Constants.GRIDSIZEMAX > RowEnd)
                        RowEnd = i / Constants.GRIDSIZEMAX;
                    if (i % Constants.GRIDSIZEMAX > CollEnd)
                        CollEnd = i % Constants.GRIDSIZEMAX;
                }
            }
        }

        retLenght = RowEnd - RowStart + 1;
        retWidth = CollEnd - CollStart + 1;

        if (retLenght >= retWidth) {
            return retLenght;
        } else {
            return retWidth;
        }

    }

    /// <summary>
    /// Clones the TierPlate object as a child at the template's local position and unit scale.
    /// Tiers First to Fourth show TierPlates[0] to [3]; a null or other tier leaves the clone
    /// inactive. Every call adds another clone.
    /// </summary>
    public void SetMapTierPlates(RewardTier? tier) {
        Vector3 pos = TierPlate.transform.localPosition;

        GameObject TPlate = Instantiate(TierPlate);
        TPlate.transform.SetParent(this.transform);
        TPlate.transform.localPosition = pos;
        TPlate.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        TierPlateImage = TPlate.GetComponent<Image>();

        if (tier != null) {
            switch (tier) {
                case RewardTier.First:
                    TPlate.SetActive(true);
                    TierPlateImage.sprite = TierPlates[0];

                    break;
                case RewardTier.Second:
                    TPlate.SetActive(true);
                    TierPlateImage.sprite = TierPlates[1];
                    break;
                case RewardTier.Third:
                    TPlate.SetActive(true);
                    TierPlateImage.sprite = TierPlates[2];
                    break;
                case RewardTier.Fourth:
                    TPlate.SetActive(true);
                    TierPlateImage.sprite = TierPlates[3];
                    break;
                default:
                    TPlate.SetActive(false);
                    break;
            }
        } else {
            TPlate.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the app's store listing with Application.OpenURL. It is passed as the callback of the
    /// update notification raised for unknown block ids.
    /// </summary>
    private void VersionMismatchCallback() {
        Application.OpenURL("market://details?id=com.example.racegame");
    }
}
