using System.Linq;
using RaceCentral;
using UnityEngine;

/// <summary>
/// The small tile sprites of the map previews, from Resources under Enums.PREVIEWATLAS, one folder
/// per block type. A 1x1 block's sprite is named by its block number; the quarters of a 2x2 block
/// are named number_0 to number_3, clockwise from the top left.
/// </summary>
public static class TrackBlockSpriteHandler
{
    /// <summary>
    /// Null when the block has no sprite, e.g. a block newer than this client.
    /// </summary>
    public static Sprite getPreviewSprite(string blockId, int blockType)
    {
        return Resources.Load<Sprite>(Enums.PREVIEWATLAS + "/" + blockType + "/" + blockId);
    }

    /// <summary>
    /// The count quarter sprites of a big block, in order.
    /// </summary>
    public static Sprite[] SearchSprites(int block, int count, int blockType)
    {
        return Enumerable.Range(0, count).Select(x => getPreviewSprite(block + "_" + x, blockType)).ToArray();
    }

    /// <summary>
    /// Turns the quarters of a 2x2 block by rotation quarter turns clockwise: quarter k moves to
    /// position k + rotation.
    /// </summary>
    public static Sprite[] SortBlocksToRotation(int rotation, Sprite[] sprites)
    {
        Sprite[] sorted = new Sprite[sprites.Length];
        for (int i = 0; i < sprites.Length; i++)
        {
            sorted[(i + rotation) % sprites.Length] = sprites[i];
        }
        return sorted;
    }
}
