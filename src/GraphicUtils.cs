/*
 * Assembles one texture out of tiles placed on a grid. A CreateTexture overload allocates the
 * target, then the AddToTexture overloads copy pixels into grid cells from a whole texture, a
 * rectangle of the _texture atlas, or a sprite, optionally rotated through Texture2DExtensions.
 * Writes clear isApplied, and the CombinedTexture getter uploads them with one Apply on the next
 * read, so several tiles cost one upload. ResizeTexture uploads first and then passes the result
 * to TextureScale.Point.
 */
using UnityEngine;

public class GraphicUtils : MonoBehaviour 
{
    /// <summary>
    /// The first read uploads pending pixel writes with Apply(). Once isApplied is set, later reads
    /// return the texture without uploading again until the next write or new texture.
    /// </summary>
    public Texture2D    CombinedTexture
    {
        get
        {
            if (!isApplied)
            {
                _combinedTexture.Apply();
                isApplied = true;
            }
            return _combinedTexture;
        }
    }

    #region TEXTURE_VARIABLES

    /// <summary>
    /// Target of every write; a CreateTexture overload must run before any AddToTexture call.
    /// </summary>
    public Texture2D _combinedTexture;
    /// <summary>
    /// Source atlas for the Rect overloads; it must be assigned before they run.
    /// </summary>
    public Texture2D _texture { get; set; }
    public Vector2 _offsets { get; set; }
    bool isApplied;
    /// <summary>
    /// Grid size as (columns, rows) from CreateTexture; its y is used to flip rows.
    /// </summary>
    private Vector2 _trackSize;

    #endregion

    #region TEXTURE_FUNCTIONS

    /// <summary>
    /// Only drops this component's reference; the texture object itself is not destroyed here.
    /// </summary>
    public void DestroyTexture()
    {
        _combinedTexture = null;
    }

    public void CreateTexture()
    {
        _combinedTexture =  new Texture2D(16, 16);
        isApplied = false;
    }

    /// <summary>
    /// Here x counts rows and y counts columns: size 16, x 3, y 5 gives an 80 by 48 texture and
    /// _trackSize (5, 3).
    /// </summary>
    public void CreateTexture(int size, int x, int y)
    {
        _combinedTexture = new Texture2D(size * y, size * x);
        _trackSize = new Vector2(y, x);
        isApplied = false;
    }

    public void AddToTexture(Texture2D texture, int x, int y)
    {
        Color[] pixels = texture.GetPixels();
        // Cell (x, y) starts at x*width, y*height, so all tiles are expected to share the source's
        // size.
        _combinedTexture.SetPixels(x * texture.width, y * texture.height, texture.width, texture.height, pixels);
        isApplied = false;
    }

    public void AddToTexture(Rect rect, int x, int y)
    {
        Color[] pixels = _texture.GetPixels( (int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
        _combinedTexture.SetPixels(x * (int)rect.width, y * (int)rect.height, (int)rect.width, (int)rect.height, pixels);
        isApplied = false;
    }

    public void AddToTexture(Rect rect, int x, int y, int rotation)
    {
        Color[] pixels = _texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
        Texture2D tileTexture = new Texture2D((int)rect.width, (int)rect.height);
        tileTexture.SetPixels(pixels);

        Color[] pixelsRotated;
        // Rotation 0 to 3 means none, left, half circle, right; any other value is treated as 0.
        switch (rotation)
        {
            case 0:
                pixelsRotated = tileTexture.GetPixels();
                break;
            case 1:
                pixelsRotated = Texture2DExtensions.RotateWithArrayReturn(tileTexture, Texture2DExtensions.Rotation.Left);
                break;
            case 2:
                pixelsRotated = Texture2DExtensions.RotateWithArrayReturn(tileTexture, Texture2DExtensions.Rotation.HalfCircle);
                break;
            case 3:
                pixelsRotated = Texture2DExtensions.RotateWithArrayReturn(tileTexture, Texture2DExtensions.Rotation.Right);
                break;
            default:
                pixelsRotated = tileTexture.GetPixels();
                break;
        }

        // Rows are flipped so grid row 0 lands at the top: with _trackSize.y 3, no offset and
        // 16-pixel tiles, y 0 gives tempy |0 - 2| * 16 = 32 and y 2 gives 0.
        int tempx = (x - (int)_offsets.x) * tileTexture.width;
        float tempy = Mathf.Abs((y - (int)_offsets.y) - (_trackSize.y - 1)) * tileTexture.height;
        // Writes a fixed 16 by 16 block, so the rect must be 16 by 16 for the rotated array to
        // fill it.
        _combinedTexture.SetPixels(tempx, (int)tempy, 16, 16, pixelsRotated);
        isApplied = false;
    }

    public void AddToTexture(Sprite sprite, int x, int y, int rotation)
    {
        // Reads the sprite's whole backing texture, not just the sprite's rect.
        Texture2D sprite_texture    = sprite.texture;

        Color32[] pixels32;
        switch (rotation)
        {
            case 0:
                pixels32 = sprite_texture.GetPixels32();
                break;
            case 1:
                pixels32 = Texture2DExtensions.RotateWithArrayReturn32(sprite_texture, Texture2DExtensions.Rotation.Left);
                break;
            case 2:
                pixels32 = Texture2DExtensions.RotateWithArrayReturn32(sprite_texture, Texture2DExtensions.Rotation.HalfCircle);
                break;
            case 3:
                pixels32 = Texture2DExtensions.RotateWithArrayReturn32(sprite_texture, Texture2DExtensions.Rotation.Right);
                break;
            default:
                pixels32 = sprite_texture.GetPixels32();
                break;
        }

        int tempx = x * sprite_texture.width;
        int tempy = y * sprite_texture.height - 16;
        for (int i = 0; i < pixels32.Length; i++)
        {
            Vector2 temp = AiUtil.Get2DCoordinates(i, sprite_texture.width, sprite_texture.height);
            _combinedTexture.SetPixel((int)temp.x + tempx, (int)temp.y + tempy, pixels32[i]);
        }

        // Uploads right away instead of waiting for the CombinedTexture getter.
        _combinedTexture.Apply();

    }

    public void ResizeTexture(int sizex, int sizey)
    {
     
        // Pending writes are uploaded before the texture is passed to TextureScale.Point with the
        // new size.
        _combinedTexture.Apply();
        TextureScale.Point(_combinedTexture, sizex, sizey);
    }

   

    #endregion
}
