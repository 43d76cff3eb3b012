/*
 * Scales and places the current track preview sprite so it covers the track grid.
 * SetMiniMapPosition reads the sprite from GameManager and the column count from TrackPosition's
 * grid layout. The static accessor finds an instance lazily.
 */
using UnityEngine;

public class MiniMapHandler : MonoBehaviour {

  private static MiniMapHandler _instance;

  public static MiniMapHandler instance {
    get {
      if (_instance == null) {
        _instance = FindObjectOfType<MiniMapHandler>();
      }

      return _instance;
    }
  }

  public GameObject TrackPosition;

  private int cellsize = 30;

  public int YCellOffset;
  public int XCellOffset;

  int gridConstraint;

  SpriteRenderer spriteRenderer;



  public void SetMiniMapPosition() {
    this.spriteRenderer = this.GetComponent<SpriteRenderer>();
    this.spriteRenderer.sprite = GameManager.CurrentTrackPreviewSpr;

    // Four columns are taken off the grid's constraint count. With 14 columns and 30-unit cells,
    // the track is 10 × 30 = 300 units square.
    this.gridConstraint = TrackPosition.GetComponent<UnityEngine.UI.GridLayoutGroup>().constraintCount - 4;

    var trackWidth = this.gridConstraint * this.cellsize;
    var trackHeight = trackWidth;

    Debug.Log("trackwidth: " + trackWidth + " trackheight: " + trackHeight);

    // Dividing by the sprite's size in world units gives the scale, so a 300-unit track over a
    // 3-unit sprite scales it by 100.
    float projectWidth = trackWidth / spriteRenderer.sprite.bounds.size.x;
    float projectHeight = trackHeight / spriteRenderer.sprite.bounds.size.y;

    this.transform.localScale = new Vector3(projectWidth, projectHeight, 1);

    float trackx = (this.gridConstraint * this.cellsize) + XCellOffset;

    // x is just the X offset, while y is pushed down by the track width plus that same X offset.
    Vector2 pos = new Vector2(XCellOffset, -trackx);

    this.transform.position = pos;
  }
}
