/*
 * Loads the block model prefab group for a track category and places its block models into grid
 * cells, the track, drag previews and UI slots through each target's ModelHandler. Each placement
 * method first calls SetCurrentModelObj, which caches the loaded group in CurrentModels keyed by
 * CurrentType. It then indexes that group's BlockModels.Blocks by block number and skips placement
 * when that entry is null. SortBlocksToRotation and GetBlockStart2x2 are pure helpers: one
 * reorders a 2x2 block's parts for a rotation, and the other finds the block's starting grid
 * index.
 */
using System.Linq;
using UnityEngine;

public class Block3dModelsControl : MonoBehaviour {

	/// <summary>
	/// Prefab group loaded for CurrentType. When the Resources path yields nothing it is null, and
	/// every placement is skipped until the type changes.
	/// </summary>
	GameObject CurrentModels;
	/// <summary>
	/// Starts at -1 so that the first SetCurrentModelObj call always loads a group.
	/// </summary>
	int CurrentType = -1;

	public void Initialize ( ) {

	}

	public void SetModelInGrid ( GameObject paramGridPlace, int paramBlockNum, int paramType ) {
		SetCurrentModelObj( paramType );
		if ( CurrentModels != null ) {
			// Blocks is indexed directly, so paramBlockNum must be a valid index into it.
			GameObject block = CurrentModels.GetComponent<RaceCentral.Blocks.BlockModels>().Blocks[ paramBlockNum ];
			if ( block != null ) {
				// The first child of the grid place both hosts the ModelHandler and becomes the
				// parent of the new model.
				paramGridPlace.transform.GetChild( 0 ).GetComponent<ModelHandler>().PlaceModelInBlock (
					paramGridPlace.transform.GetChild( 0 ).gameObject,
					block );
			}
		}
	}

	public GameObject SetModelInTrack ( GameObject paramGridPlace, int paramBlockNum, int paramType ) {
		SetCurrentModelObj( paramType );
		if ( CurrentModels != null ) {
			GameObject block = CurrentModels.GetComponent<RaceCentral.Blocks.BlockModels>().Blocks[ paramBlockNum ];
			if ( block != null ) {
				// The handler comes from paramGridPlace, but the model is parented under this
				// control's own GameObject. The caller gets the new instance, or null when no
				// model exists.
				return paramGridPlace.GetComponent<ModelHandler>().PlaceModelInTrack (
					gameObject,
					block );
			} else {
				return null;
			}

		} else {
			return null;
		}
	}

	/// <summary>
	/// Shifts each entry left by paramRotate with wrap-around. For example, rotate 1 on {0,1,2,3}:
	/// i=0 goes to -1+4=3 and i=1 goes to 0, giving {1,2,3,0}. Only one wrap-around is applied, so
	/// paramRotate must lie in 0..Length.
	/// </summary>
	public int[] SortBlocksToRotation ( int paramRotate, int[] paramSprites ) {
		int[] sortedSprites = new int[ paramSprites.Length ];
		for ( int i = 0; i < paramSprites.Length; i++ ) {
			int newPos = i;
			newPos = newPos - paramRotate;
			if ( newPos < 0 ) {
				newPos = paramSprites.Length + newPos;
			}

			sortedSprites[ newPos ] = paramSprites[ i ];
		}

		return sortedSprites;
	}

	public int[] GetDefault2x2 () {
		int[] sprites = new int[4];
		sprites[ 0 ] = 0;
		sprites[ 1 ] = 1;
		sprites[ 2 ] = 2;
		sprites[ 3 ] = 3;
		return sprites;
	}

	/// <summary>
	/// Picks the start index from how the rotation relates to the part number, both taken as 0..3.
	/// For those values the four branches cover all sixteen pairs, so -1 only comes from values
	/// outside that range. Example: rotation 1 and part 0 match the third branch and give
	/// paramBlocknum - Constants.GRIDSIZEMAX.
	/// </summary>
	public int GetBlockStart2x2 ( int paramRotation, int paramBlockname, int paramBlocknum ) {
		int startPlace = 0;
		// Parts two steps apart, in either direction, subtract both Constants.GRIDSIZEMAX and 1.
		if ( ( paramRotation - paramBlockname == 2 ) || ( ( paramBlockname - paramRotation ) == 2 ) ) {
			startPlace = paramBlocknum - Constants.GRIDSIZEMAX;
			startPlace--;
		} else if ( paramRotation == paramBlockname ) {
			startPlace = paramBlocknum;
		} else if ( ( paramRotation - 1 == paramBlockname ) || ( paramRotation == 0 && paramBlockname == 3 ) ) {
			startPlace = paramBlocknum - Constants.GRIDSIZEMAX;
		} else if ( ( paramRotation + 1 == paramBlockname ) || ( paramRotation == 3 && paramBlockname == 0 ) ) {
			startPlace = paramBlocknum - 1;
		} else {
			Debug.LogError( "Can't find grid place!" );
			startPlace = -1;
		}
		return startPlace;
	}

	public void SetModelOnDragObj ( GameObject paramDragObjPlace, int paramBlockNum, int paramType ) {
		SetCurrentModelObj( paramType );
		if ( CurrentModels != null ) {
			GameObject block = CurrentModels.GetComponent<RaceCentral.Blocks.BlockModels>().Blocks[ paramBlockNum ];
			if ( block != null ) {
				paramDragObjPlace.transform.GetChild( 0 ).GetComponent<ModelHandler>().PlaceDragModel (
					paramDragObjPlace.transform.GetChild( 0 ).gameObject,
					block );
			}
		}
	}

	/// <summary>
	/// is2x2 selects the 2x2 offsets in ModelHandler. The method returns true whether or not a
	/// model was placed.
	/// </summary>
	public bool SetModelToUI ( GameObject paramParent, int paramBlockNum, int paramType, bool paramIsBig = false ) {
		SetCurrentModelObj( paramType );
		bool is2x2 = RaceCentral.Enums.Blocks2x2.Contains( paramBlockNum );
		if ( CurrentModels != null ) {
			GameObject block = CurrentModels.GetComponent<RaceCentral.Blocks.BlockModels>().Blocks[ paramBlockNum ];
			if ( block != null ) {
				// A ModelHandler is added on demand, so any UI slot can host a model.
				if ( paramParent.GetComponent<ModelHandler>() == null ) {
					paramParent.AddComponent<ModelHandler>();
				}
				if ( paramIsBig == false ) {
					paramParent.GetComponent<ModelHandler>().PlaceUIModel (
						paramParent,
						block,
						is2x2 );
				} else {
					paramParent.GetComponent<ModelHandler>().PlaceUIModelBig (
						paramParent,
						block,
						is2x2 );
				}

			}
		}

		return true;

	}

	public void SetCarModelUI ( GameObject paramParent, string paramCarCode, int paramSkin ) {
		// The car prefab container is loaded on every call. The first Car with a matching CarCode
		// supplies the body, and an unknown code leaves the parent untouched.
		GameObject CarPrefabs = Resources.Load<GameObject>( "CarValuesPrefab" );
		var carList = CarPrefabs.GetComponentsInChildren<Car>().ToList();
		GameObject carPrefab;
		if ( carList.Any( x => x.CarCode == paramCarCode ) ) {
			carPrefab = carList.Find( x => x.CarCode == paramCarCode ).CarBody;
		} else {
			return;
		}
		if ( paramParent.GetComponent<ModelHandler>( ) == null ) {
			paramParent.AddComponent<ModelHandler>();
		}
		paramParent.GetComponent<ModelHandler>( ).PlaceCarInUI( paramParent, carPrefab, paramSkin );
	}

	/// <summary>
	/// Besides answering the question, this switches the cached group to paramType, and later
	/// placements reuse it.
	/// </summary>
	public bool IsModelExists ( int paramBlockNum, int paramType ) {
		SetCurrentModelObj( paramType );
		if ( CurrentModels != null ) {
			GameObject block = CurrentModels.GetComponent<RaceCentral.Blocks.BlockModels>().Blocks[ paramBlockNum ];
			if ( block != null ) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	void SetCurrentModelObj ( int paramType ) {
		// Reloads only when the type changes, so alternating between categories reloads on every
		// switch.
		if ( paramType != CurrentType ) {
			CurrentType = paramType;
			CurrentModels = FindModelPrefab( CurrentType );
		}
	}

	/// <summary>
	/// Any value that matches none of the four named categories, including the initial -1, loads
	/// the decoration group.
	/// </summary>
	GameObject FindModelPrefab ( int paramType ) {
		if ( paramType == (int)RaceCentral.Enums.TrackBlockCategory.Asphalt ) {
			return Resources.Load<GameObject>( "track_blocks/AsphaltBlocks" );
		} else if ( paramType == (int)RaceCentral.Enums.TrackBlockCategory.Gravel ) {
			return Resources.Load<GameObject>( "track_blocks/GravelBlocks" );
		} else if ( paramType == (int)RaceCentral.Enums.TrackBlockCategory.Graveyard ) {
			return Resources.Load<GameObject>( "track_blocks/GraveBlocks" );
		} else if ( paramType == (int)RaceCentral.Enums.TrackBlockCategory.Winter ) {
			return Resources.Load<GameObject>( "track_blocks/WinterBlocks" );
		} else {
			return Resources.Load<GameObject>( "track_blocks/DecorationBlocks" );
		}

	}
}
