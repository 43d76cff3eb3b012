/*
 * Fills the editor's block bar with big UI previews for one track category and hides slots that
 * have no model in that category. Each entry in BlockObjects is named by its block number, which
 * is parsed and passed to the Block3dModelsControl on the track grid. A slot is shown by
 * activating its grandparent and rendering into its first child. After the loop the bar's scroll
 * width is set per category, and RefreshBlockBarBlockTypes later updates the drag and selection
 * components of the entries still active.
 */
using UnityEngine;
using static RaceCentral.Enums;
using RaceCentral.Trackeditor;

public class BlockBarControl : MonoBehaviour {

	/// <summary>
	/// Looked up through the editor manager singleton on every access, so the track grid must exist
	/// whenever the bar is filled.
	/// </summary>
	private Block3dModelsControl ModelsControl => TrackEditorManager.instance.TrackGrid.GetComponent<Block3dModelsControl>();

	/// <summary>
	/// Categories other than the four handled here change no slots; only unused assets are
	/// unloaded. Entry names must be numeric, because int.Parse throws otherwise.
	/// </summary>
	public void SetTrackBlockSprites ( TrackBlockCategory paramCategory, GameObject[] BlockObjects ) {

		if ( paramCategory == TrackBlockCategory.Asphalt ) {
			for ( int i = 0; i < BlockObjects.Length; i++ ) {
				if ( BlockObjects[ i ] != null && ModelsControl.IsModelExists(
					int.Parse( BlockObjects[ i ].name ),
					(int)TrackBlockCategory.Asphalt ) ) {
					// The grandparent is the slot container, so activating it shows the whole
					// slot.
					BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( true );
					ModelsControl.SetModelToUI(
						BlockObjects[ i ].transform.GetChild( 0 ).gameObject,
						int.Parse( BlockObjects[ i ].name ),
						(int)TrackBlockCategory.Asphalt,
						true );
				} else if ( BlockObjects[ i ] != null ) {
					// If the entry's parent is named like the first block category, only the entry
					// itself is hidden and its container stays. Otherwise the container is hidden.
					if ( TrackEditorManager.instance.BlockCategorys[ 0 ].name == BlockObjects[ i ].transform.parent.name ) {
						BlockObjects[ i ].SetActive( false );
					} else {
						BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( false );
					}

				}

			}
			GetComponentInChildren<BarScrollControl>().SetWidthPoints( 440, 630 );
		} else if ( paramCategory == TrackBlockCategory.Gravel ) {
			for ( int i = 0; i < BlockObjects.Length; i++ ) {
				if ( BlockObjects[ i ] != null &&
					ModelsControl.IsModelExists( int.Parse( BlockObjects[ i ].name ), (int)TrackBlockCategory.Gravel ) ) {
					BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( true );
					ModelsControl.SetModelToUI(
						BlockObjects[ i ].transform.GetChild( 0 ).gameObject,
						int.Parse( BlockObjects[ i ].name ),
						(int)TrackBlockCategory.Gravel,
						true );
				} else if ( BlockObjects[ i ] != null ) {
					if ( ModelsControl.IsModelExists(
						int.Parse( BlockObjects[ i ].name ), (int)TrackBlockCategory.Gravel ) ) {
						if ( TrackEditorManager.instance.BlockCategorys[ 0 ].name == BlockObjects[ i ].transform.parent.name ) {
							BlockObjects[ i ].SetActive( false );
						} else {
							BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( false );
						}
					} else {
						// An entry without a model for this category hides its whole container.
						BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( false );
					}
				}
			}
			GetComponentInChildren<BarScrollControl>().SetWidthPoints( 440, 630 );
		} else if ( paramCategory == TrackBlockCategory.Graveyard ) {
			for ( int i = 0; i < BlockObjects.Length; i++ ) {
				if ( BlockObjects[ i ] != null &&
					ModelsControl.IsModelExists( int.Parse( BlockObjects[ i ].name ), (int)TrackBlockCategory.Graveyard ) ) {
					BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( true );
					ModelsControl.SetModelToUI(
						BlockObjects[ i ].transform.GetChild( 0 ).gameObject,
						int.Parse( BlockObjects[ i ].name ),
						(int)TrackBlockCategory.Graveyard,
						true );
				} else if ( BlockObjects[ i ] != null ) {
					if ( ModelsControl.IsModelExists(
						int.Parse( BlockObjects[ i ].name ), (int)TrackBlockCategory.Gravel ) ) {
						if ( TrackEditorManager.instance.BlockCategorys[ 0 ].name == BlockObjects[ i ].transform.parent.name ) {
							BlockObjects[ i ].SetActive( false );
						} else {
							BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( false );
						}
					} else {
						BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( false );
					}
				}
			}
			GetComponentInChildren<BarScrollControl>().SetWidthPoints( 440, 400 );
		} else if ( paramCategory == TrackBlockCategory.Winter ) {
			for ( int i = 0; i < BlockObjects.Length; i++ ) {
				if ( BlockObjects[ i ] != null &&
					ModelsControl.IsModelExists( int.Parse( BlockObjects[ i ].name ), (int)TrackBlockCategory.Winter ) ) {
					BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( true );
					ModelsControl.SetModelToUI(
						BlockObjects[ i ].transform.GetChild( 0 ).gameObject,
						int.Parse( BlockObjects[ i ].name ),
						(int)TrackBlockCategory.Winter,
						true );
				} else if ( BlockObjects[ i ] != null ) {
					if ( TrackEditorManager.instance.BlockCategorys[ 0 ].name == BlockObjects[ i ].transform.parent.name ) {
						BlockObjects[ i ].SetActive( false );
					} else {
						BlockObjects[ i ].transform.parent.parent.gameObject.SetActive( false );
					}
				}
			}
			GetComponentInChildren<BarScrollControl>().SetWidthPoints( 440, 200 );
		}
		// Frees assets that are no longer referenced once the previews have been instantiated.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Only entries that are non-null and active themselves are updated, so hidden entries keep
	/// their old block type.
	/// </summary>
	public void RefreshBlockBarBlockTypes ( GameObject[] paramBlocks, int paramCategory ) {
		for ( int i = 0; i < paramBlocks.Length; i++ ) {
			if ( paramBlocks[ i ] != null && paramBlocks[ i ].activeSelf ) {
				// The DragHandeler sits on the slot container two levels up, the same object the
				// fill pass toggles.
				paramBlocks[ i ].transform.parent.parent.GetComponent<DragHandeler>().UpdateBlockType( paramCategory );
				// The selection type comes from the manager's selected theme, not from
				// paramCategory. The rotation is reset to 0 for every refreshed entry.
				paramBlocks[ i ].GetComponent<RaceCentral.Trackeditor.TrackEditor_selectBlockControl>().Type = TrackEditorManager.instance.selectedTheme;
				paramBlocks[ i ].GetComponent<RaceCentral.Trackeditor.TrackEditor_selectBlockControl>().setRotate(0);
			}
		}
	}



}
