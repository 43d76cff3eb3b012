/*
 * One track-editor grid cell, named by its index. A long press picks up the block in the cell and
 * moves it to another cell. Update turns a press held past DRAG_TIME into a drag, hands the block
 * to the manager and then moves a preview to the cell under the pointer. The release callbacks
 * drop the block on the hovered cell. Shared manager state (ScrollingGrid, MouseOverObj,
 * isDragingSlot, startDragBlock) decides which callbacks act.
 */
using UnityEngine;

public class DragSlot : MonoBehaviour {
	private RaceCentral.Trackeditor.TrackEditorManager TEM;
	private bool _active;
	private bool pressingDown;
	private bool DragingSlot;
	private bool DragSetup;
	private const float DRAG_TIME = 0.3f;
	private float pressDownTime;
	private int DragingBlock;
	private int DragBlockType;
	private GameObject DragObject;
	public Material DefaultMat;
	public Material LockMaterial;
	public MeshRenderer Renderer;
	public int BlockPlace;

	/// <summary>
	/// The GameObject's name must parse as an integer index into the manager's track array; every
	/// int.Parse(name) here relies on that.
	/// </summary>
	private int CurrentBlockInSlot { get { return RaceCentral.Trackeditor.TrackEditorManager.instance.track [int.Parse (name)]; } }

	/// <summary>
	/// Setting the flag also swaps the material, so locked cells look different. Inactive slots
	/// refuse presses and drops.
	/// </summary>
	public bool Active {
		get {
			return _active;
		}
		set {
			_active = value;
			if (value) {
				Renderer.material = DefaultMat;
			} else {
				Renderer.material = LockMaterial;
			}
		}
	}


	public bool InCameraArea{
		get {
			return isInCameraArea();
		}
	}

	void Start () {
		TEM = GameObject.Find("TrackEditorGUI").GetComponent<RaceCentral.Trackeditor.TrackEditorManager> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (pressingDown) {
			// A second finger cancels the press, so a two-finger pinch is not taken as a drag.
			if (Input.touchCount>1) {
				pressingDown = false;
			}
			// A drag starts only after the press has lasted more than 0.3 s, while the grid is not
			// scrolling, the cell holds something other than the default background block and the
			// pointer is still over this slot.
			if (pressDownTime + DRAG_TIME < Time.time && !RaceCentral.Trackeditor.TrackEditorManager.instance.ScrollingGrid && CurrentBlockInSlot != RaceCentral.Enums.DEFAULT_BACKGROUND_BLOCK1 &&  TEM.MouseOverObj == gameObject ) {
				// The block id, type and rotation are copied before the manager calls below,
				// because CurrentBlockInSlot reads the live track.
				DragingBlock = CurrentBlockInSlot;
				TEM.SlotSelectRotation = gameObject.transform.GetChild (0).rotation;
				DragBlockType = TEM.track_block_type [int.Parse (name)];
				TEM.selectBlock (18, TEM.BlockUsingHandler.FindTrackIntCategory(TEM.track_block_type));
				TEM.selectedBlock_rotate = GetComponent<RaceCentral.Trackeditor.TrackEditor_selectBlockControl> ().getRotate ();
				TEM.SetStartDragBlock (true);
				TEM.placeBlockInGrid (int.Parse (gameObject.name), new Quaternion(0,0,0,0));
				pressingDown = false;
				DragingSlot = true;
				DragSetup = false;
			} else if(RaceCentral.Trackeditor.TrackEditorManager.instance.ScrollingGrid){
				pressingDown = false;
				DragingSlot = false;
				DragSetup = false;
			}
		} else if(TEM.MouseOverObj != gameObject){
			pressingDown = false;
		}
		if (DragingSlot) {
			if (!DragSetup) {
				// The preview is built once, on the first drag frame.
				SelectSlotBlock ();
			}
			// A one-cell block sits on the hovered cell. Larger blocks are offset by the cell size
			// according to rotation 0–3; rotation 2, for example, shifts by +x and -y.
			if(TEM.getSelectedBlockSize()==1){
				DragObject.transform.position = TEM.MouseOverObj.transform.position + new Vector3 (0, 0, TEM.DRAG_OBJ_Z);
			} else if(DragObject.transform.position!=TEM.MouseOverObj.transform.position){
				if(TEM.selectedBlock_rotate==0){
					DragObject.transform.position = TEM.MouseOverObj.transform.position +new Vector3(0,0, TEM.DRAG_OBJ_Z);
				} else if(TEM.selectedBlock_rotate==1){
					DragObject.transform.position = TEM.MouseOverObj.transform.position +new Vector3(0,-TEM.GridSystem.CellSize.y, TEM.DRAG_OBJ_Z);
				} else if(TEM.selectedBlock_rotate==2){
					DragObject.transform.position = TEM.MouseOverObj.transform.position +new Vector3(TEM.GridSystem.CellSize.x,-TEM.GridSystem.CellSize.y, TEM.DRAG_OBJ_Z);
				} else if(TEM.selectedBlock_rotate==3){
					DragObject.transform.position = TEM.MouseOverObj.transform.position +new Vector3(TEM.GridSystem.CellSize.x,0, TEM.DRAG_OBJ_Z);
				}
			}
			// Releasing the button anywhere ends the drag and destroys the preview.
			if (Input.GetMouseButtonUp (0)) {
				DragingSlot = false;
				TEM.SetStartDragBlock (false);
				if(DragObject!=null) {
					DragSetup = false;
					DragingSlot = false;
					if(DragObject!=null) {
						Destroy (DragObject);
					}
					TEM.isDragingSlot = false;
				}
			}
		}
	}

	void SelectSlotBlock () {
		TEM.SelectBlockOnSlot (DragingBlock, int.Parse (name), DragBlockType);
		DragSetup = true;
		TEM.isDragingSlot = true;
		// GetPrefab returns the same generic track block prefab for every block; the block's model
		// is attached to it by Block3dModelsControl.
		DragObject = Instantiate(GetPrefab(DragingBlock.ToString()), Input.mousePosition, TEM.SlotSelectRotation) as GameObject;
		RaceCentral.Trackeditor.TrackEditorManager.instance.TrackGrid.GetComponent<Block3dModelsControl > ().SetModelOnDragObj (DragObject , DragingBlock, DragBlockType);
		DragObject.GetComponent<Transform> ().localScale = new Vector3 (1, 1, 1);
		// Turning off raycast blocking lets pointer hits pass through the preview to the cells
		// beneath it.
		DragObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
		TEM.SetStartDragBlock(true);
	}

	private Object GetPrefab(string paramPrefabName){
		Object Prefab;
		Prefab= Resources.Load("editor/Prefabs/TrackBlockPrefab"); 
		return Prefab;
	}
		
	public Vector3 placeInCamera = new Vector3 (0f,0f,0f);
	/// <summary>
	/// Any exception raised by the checks is logged, and no press is recorded.
	/// </summary>
	void OnMouseDown(){
		try{
			// A press is recorded only when the slot is active, no block drag is running, the
			// pointer is inside the camera area, and no popup or mask is showing.
			if(	Active && !TEM.startDragBlock && InCameraArea &&  
				!RaceCentral.UI.PopupManager.instance.MaskButton.activeSelf && 
				!RaceCentral.UI.TrackEditorUIManager.instance.Mask.activeSelf && 
				!UIDialogManager.instance.MaskButton.activeSelf && !RaceCentral.UI.PopupManager.instance.IsPopUpOpen) {
				RaceCentral.Trackeditor.TrackEditorManager.instance.ScrollingGrid = false;
				pressingDown = true;
				pressDownTime = Time.time;
			}
		}  catch (System.Exception e) {
			Debug.Log (e.Message);
		}
	}
	
	void OnMouseUp(){
		pressingDown = false;
		// Unity sends OnMouseUp to the object where the press began, so this handles a slot drag
		// released over another cell. That cell must be active and inside the camera area, blocks
		// of the selected kind must remain, and a slot drag must be running.
		if (TEM.MouseOverObj != gameObject && !RaceCentral.UI.PopupManager.instance.MaskButton.activeSelf  && !UIDialogManager.instance.MaskButton.activeSelf && 
			!RaceCentral.Trackeditor.TrackEditorManager.instance.ScrollingGrid  && TEM.MouseOverObj.GetComponent<DragSlot> ().InCameraArea && 
			!RaceCentral.UI.TrackEditorUIManager.instance.Mask.activeSelf && TEM.MouseOverObj.GetComponent<DragSlot> ().Active && 
			TEM.BlockUsingHandler.GetRemainingBlocks (TEM.selectedBlock, TEM.selectedBlock_type) > 0 && TEM.isDragingSlot) {
			// Since isDragingSlot is required above, each branch takes its first arm: it places
			// with the rotation saved at drag start, then sets the selection to -1.
			if (TEM.selectedBlock_type != 2) {
				if (TEM.isDragingSlot) {
					TEM.placeBlockInGrid (int.Parse (TEM.MouseOverObj.name), TEM.SlotSelectRotation);
					TEM.selectBlock (-1, TEM.BlockUsingHandler.FindTrackIntCategory (TEM.track_block_type));
				} else {
					TEM.placeBlockInGrid (int.Parse (TEM.MouseOverObj.name), TEM.trackBlocksValuesAsphalt [TEM.selectedBlock].GetQuaternionRotation);
				}
			} else {
				if (TEM.isDragingSlot) {
					TEM.placeBlockInGrid (int.Parse (TEM.MouseOverObj.name), TEM.SlotSelectRotation);
					TEM.selectBlock (-1, TEM.BlockUsingHandler.FindTrackIntCategory(TEM.track_block_type));
				} else  {
					TEM.placeBlockInGrid (int.Parse (TEM.MouseOverObj.name), TEM.trackBlocksValuesDecoration[TEM.selectedBlock].GetQuaternionRotation);
				}
			}
			DragSetup = false;
			DragingSlot = false;
			if (DragObject != null) {
				Destroy (DragObject);
			}
			TEM.isDragingSlot = false;
			TEM.SetStartDragBlock (false);
		}
		// The scrolling flag is cleared on every release.
		RaceCentral.Trackeditor.TrackEditorManager.instance.ScrollingGrid = false;
	}

	/// <summary>
	/// A tap released on the same slot either drops a dragged block here or passes the cell tap to
	/// the manager's GridSlotButton.
	/// </summary>
	void OnMouseUpAsButton(){
		pressingDown = false;
		if (TEM.MouseOverObj == gameObject && Active  && !RaceCentral.UI.PopupManager.instance.MaskButton.activeSelf  && !UIDialogManager.instance.MaskButton.activeSelf && 
			!RaceCentral.Trackeditor.TrackEditorManager.instance.MouseOverBlocking && !RaceCentral.Trackeditor.TrackEditorManager.instance.ScrollingGrid && InCameraArea && 
			!RaceCentral.UI.TrackEditorUIManager.instance.Mask.activeSelf) {
			if (TEM.isDragingSlot) {
				TEM.placeBlockInGrid (int.Parse (TEM.MouseOverObj.name), TEM.SlotSelectRotation);
				TEM.selectBlock (-1, TEM.BlockUsingHandler.FindTrackIntCategory(TEM.track_block_type));
			} else {
				TEM.GridSlotButton (int.Parse (name));
			}
		} 
		TEM.SetStartDragBlock (false);
		RaceCentral.Trackeditor.TrackEditorManager.instance.ScrollingGrid = false;
	}

	/// <summary>
	/// Viewport coordinates run from 0 to 1. The pointer counts as inside only between 0.1 and 0.9
	/// horizontally and between 0.25 and 0.85 vertically; (0.5, 0.2) fails.
	/// </summary>
	bool isInCameraArea(){
		placeInCamera = RaceCentral.Trackeditor.TrackEditorManager.instance.GridCamera.ScreenToViewportPoint(Input.mousePosition);

		if (placeInCamera.x > 0.1f && placeInCamera.x < 0.9f && placeInCamera.y < 0.85f && placeInCamera.y > 0.25f) {
			return true;
		} else {
			return false;
		}
	}
}
