/*
 * Drags a block from a palette button onto the editor grid. OnDrag creates a preview once the
 * pointer rises past a height set from the palette bar, selects the block in the manager and keeps
 * the preview on the hovered cell. OnEndDrag places the block if the hovered slot is active and
 * inside the camera area, then removes the preview. Start must run SetPrefab before reading BSC.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragHandeler : MonoBehaviour, IDragHandler, IEndDragHandler {
	private GameObject DragItem;
	private Object Prefab;
	private float startYPoint, blocksize = 1f;
	private bool StartDrag, SetUpDone;
	private RaceCentral.Trackeditor.TrackEditorManager TEM;
	private RaceCentral.Trackeditor.TrackEditor_selectBlockControl ValueControl {
		// Looked up again on each access.
		get { return GetComponentInChildren<RaceCentral.Trackeditor.TrackEditor_selectBlockControl>(); }
	}
	private BarScrollControl BSC;
	private Vector3 DragStartPoint, Mousepoint;
	public int blockType;
	private int blockNum;
	public string PrefabName;

	// Use this for initialization
	void Start () {
		TEM = GameObject.Find ("TrackEditorGUI").GetComponent<RaceCentral.Trackeditor.TrackEditorManager> ();
		SetPrefab ();
		// Twice the bar's screen height: a preview is made only once the pointer is above this.
		startYPoint = Camera.main.WorldToScreenPoint (BSC.MyTransform.position).y * 2;
		// PrefabName must parse as an integer block number.
		blockNum = int.Parse (PrefabName);
	}

	public void OnDrag(PointerEventData eventData){
			if (Input.mousePosition.y > startYPoint && !SetUpDone) {
				// While a start line is set, block 2 can be dragged only when the selected block
				// type is 2.
				if (!TEM.isStartLine || (TEM.isStartLine && blockNum != 2 || TEM.selectedBlock_type == 2)) {
					if (RaceCentral.Trackeditor.TrackEditorManager.EraserMode) {
						RaceCentral.Trackeditor.TrackEditorManager.instance.setEraserMode ();
					}
					DragItem = Instantiate (Prefab, Input.mousePosition, ValueControl.GetQuaternionRotation) as GameObject;
					// The x rotation is zeroed, so the preview keeps only the y and z of the
					// selected rotation.
					DragItem.transform.localEulerAngles = new Vector3 (0, DragItem.transform.localEulerAngles.y, DragItem.transform.localEulerAngles.z);
					DragItem.name = PrefabName;
					RaceCentral.Trackeditor.TrackEditorManager.instance.TrackGrid.GetComponent<Block3dModelsControl> ().SetModelOnDragObj (DragItem, int.Parse (PrefabName), blockType);
					DragItem.GetComponent<CanvasGroup> ().blocksRaycasts = false;
					TEM.selectBlock (int.Parse (PrefabName), blockType);
					TEM.SetStartDragBlock (true);
					RaceCentral.Trackeditor.TrackEditorManager.instance.ScrollingGrid = false;
					DragItem.GetComponent<Transform> ().localScale = new Vector3 (blocksize, blocksize, blocksize);
					BSC.setIsDrag (true);
					// SetUpDone stops later OnDrag calls from spawning more previews.
					SetUpDone = true;
					StartDrag = true;
				}
			}
			if (StartDrag) {
				// The same cell-size offsets per rotation as in DragSlot.
				if(TEM.getSelectedBlockSize()==1){
					DragItem.transform.position = TEM.MouseOverObj.transform.position + new Vector3 (0, 0, TEM.DRAG_OBJ_Z);
				} else if(TEM.selectedBlock_rotate==0){
					DragItem.transform.position = TEM.MouseOverObj.transform.position +new Vector3(0,0, TEM.DRAG_OBJ_Z);
				} else if(TEM.selectedBlock_rotate==1){
					DragItem.transform.position = TEM.MouseOverObj.transform.position +new Vector3(0,-TEM.GridSystem.CellSize.y, TEM.DRAG_OBJ_Z);
				} else if(TEM.selectedBlock_rotate==2){
					DragItem.transform.position = TEM.MouseOverObj.transform.position +new Vector3(TEM.GridSystem.CellSize.x,-TEM.GridSystem.CellSize.y, TEM.DRAG_OBJ_Z);
				} else if(TEM.selectedBlock_rotate==3){
					DragItem.transform.position = TEM.MouseOverObj.transform.position +new Vector3(TEM.GridSystem.CellSize.x,0, TEM.DRAG_OBJ_Z);
				}
			}
	}

	public void OnEndDrag(PointerEventData eventData){

		// An end without a started drag does nothing.
		if (StartDrag) {
			if (TEM.MouseOverObj.GetComponent<DragSlot> ().Active && TEM.MouseOverObj.GetComponent<DragSlot> ().InCameraArea) {
				// Both branches place with the preview's rotation, so the block type does not
				// change placement.
				if (TEM.selectedBlock_type != 2) {
					TEM.placeBlockInGrid (int.Parse (TEM.MouseOverObj.name), DragItem.transform.rotation);
				} else  {
					TEM.placeBlockInGrid (int.Parse (TEM.MouseOverObj.name), DragItem.transform.rotation);
				}
			}
			SetUpDone = false;
			StartDrag = false;
			BSC.setIsDrag (false);
			DragItem.GetComponent<CanvasGroup>().blocksRaycasts = true;
			TEM.SetStartDragBlock(false);
			Destroy (DragItem);
		}
	}

	/// <summary>
	/// Changing the type reloads the prefab and switches between the track bar and the decoration
	/// bar (type 2).
	/// </summary>
	public void UpdateBlockType(int paramType){
		blockType = paramType;
		SetPrefab ();
	}

	void SetPrefab(){
		Prefab= Resources.Load ("editor/Prefabs/TrackBlockPrefab"); 
		if (blockType != 2) {
			BSC = GameObject.Find ("Blocks/Mask/TrackBlocks").GetComponent<BarScrollControl> ();
		} else {
			BSC = GameObject.Find ("Blocks/Mask/DecorationBlocks").GetComponent<BarScrollControl> ();
		}
	}
}
