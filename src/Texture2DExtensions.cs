/*
 * Rotates texture pixels by quarter or half turns. Rotate writes the result back into the texture
 * and applies it, while the two RotateWithArrayReturn methods return Color32 or Color arrays and
 * leave the texture unchanged.
 */
using UnityEngine;
using System.Linq;

public static class Texture2DExtensions 
{
    public enum Rotation { Left, Right, HalfCircle }

    public static void Rotate(this Texture2D texture, Rotation rotation)
    {
        var originalPixels = texture.GetPixels32();
        // A half circle is the reversed array. Otherwise the row starts, from top to bottom, are
        // read column by column: for 2 by 2 pixels [a, b, c, d] (row-major from the bottom) the
        // starts are [2, 0], giving [c, a, d, b], a left turn; Right reverses that to [b, d, a,
        // c].
        var rotatedPixels = rotation == Rotation.HalfCircle
            ? originalPixels.Reverse()
            : Enumerable.Repeat(Enumerable.Range(0, texture.height).Select(i => i * texture.width).Reverse().ToArray(), texture.width)
                .SelectMany((rowStarts, rowIndex) => rowStarts.Select(i => originalPixels[i + rowIndex]));
        if (rotation == Rotation.Right)
            rotatedPixels = rotatedPixels.Reverse();
        // The texture keeps its size, so only square textures come out correctly laid out after a
        // quarter turn.
        texture.SetPixels32(rotatedPixels.ToArray());
        texture.Apply();
    }

    public static Color32[] RotateWithArrayReturn32(Texture2D texture, Rotation rotation)
    {
        var originalPixels = texture.GetPixels32();
        var rotatedPixels = rotation == Rotation.HalfCircle
            ? originalPixels.Reverse()
            : Enumerable.Repeat(Enumerable.Range(0, texture.height).Select(i => i * texture.width).Reverse().ToArray(), texture.width)
                .SelectMany((rowStarts, rowIndex) => rowStarts.Select(i => originalPixels[i + rowIndex]));
        if (rotation == Rotation.Right)
            rotatedPixels = rotatedPixels.Reverse();

        return rotatedPixels.ToArray();
    }

    public static Color[] RotateWithArrayReturn(Texture2D texture, Rotation rotation)
    {
        var originalPixels = texture.GetPixels();
        var rotatedPixels = rotation == Rotation.HalfCircle
            ? originalPixels.Reverse()
            : Enumerable.Repeat(Enumerable.Range(0, texture.height).Select(i => i * texture.width).Reverse().ToArray(), texture.width)
                .SelectMany((rowStarts, rowIndex) => rowStarts.Select(i => originalPixels[i + rowIndex]));
        if (rotation == Rotation.Right)
            rotatedPixels = rotatedPixels.Reverse();

        return rotatedPixels.ToArray();
    }
}
