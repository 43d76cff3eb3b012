/*
 * Instantiates block and car prefabs under a given parent and adapts them for grid cells, drag
 * previews, UI slots or the track. Every placement goes through InstantiateModel, which parents
 * the copy and resets its local transform. All but the track placement then call
 * TurnOffBlocksCollidersAndPhysics, so the copy neither collides nor moves and its piles, trees
 * and coffins are hidden. The UI variants also clear earlier children, move every object onto the
 * UI layer, swap SpriteRenderers for UI Images and apply their own offsets and scales.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ModelHandler : MonoBehaviour {

	/// <summary>
	/// Names of child objects whose meshes are hidden in non-track placements. COFFIN is matched
	/// case-insensitively inside renderer names.
	/// </summary>
	const string WHEELPILES = "WheelPiles";
	const string HAYPILES = "Haypiles";
	const string TREES = "TREES";
	const string COFFIN = "coffin";

	/// <summary>
	/// Earlier children are queued for destruction before the new model is added, so they remain
	/// until the end of the frame.
	/// </summary>
	public void PlaceModelInBlock ( GameObject paramParentObj, GameObject paramModelPrefab ) {
		if ( paramParentObj.transform.childCount > 0 ) {
			DeletePreviousBlock( paramParentObj );
		}

		GameObject newModel = InstantiateModel( paramParentObj, paramModelPrefab );

		TurnOffBlocksCollidersAndPhysics( newModel );
	}

	/// <summary>
	/// Keeps colliders, bodies and renderers active and does not clear existing children; the
	/// caller gets the new instance.
	/// </summary>
	public GameObject PlaceModelInTrack ( GameObject paramParentObj, GameObject paramModelPrefab ) {
		GameObject newModel = InstantiateModel( paramParentObj, paramModelPrefab );
		return newModel;
	}

	/// <summary>
	/// Earlier children are not cleared, so repeated calls on one parent stack copies.
	/// </summary>
	public void PlaceDragModel ( GameObject paramParentObj, GameObject paramModelPrefab ) {
		GameObject newModel = InstantiateModel( paramParentObj, paramModelPrefab );
		TurnOffBlocksCollidersAndPhysics( newModel );
	}

	public void PlaceCarInUI ( GameObject paramParentObj, GameObject paramModelPrefab, int paramSkin ) {
		if ( paramParentObj.transform.childCount > 0 ) {
			DeletePreviousBlock( paramParentObj );
		}

		GameObject newModel = InstantiateModel( paramParentObj, paramModelPrefab );

		TurnOffBlocksCollidersAndPhysics( newModel );
		// GetComponentsInChildren includes the root, so the car object itself also moves to the UI
		// layer.
		var cars = newModel.GetComponentsInChildren<Transform>();
		for (int i = 0; i < cars.Length; i++) {
			 cars[i].gameObject.layer = LayerMask.NameToLayer( "UI" );
		}

		newModel.GetComponent<CarSkin>().ChangeSkin( 0 );

		// These values replace the defaults set by InstantiateModel.
		newModel.transform.localPosition = new Vector3( 3f, 0f, -15f );
		newModel.transform.localEulerAngles = new Vector3( -60f, 180f, -60f );
		newModel.transform.localScale = new Vector3( 15f, 15f, 15f );
	}

	public void PlaceUIModel ( GameObject paramParentObj, GameObject paramModelPrefab, bool paramIs2x2 = false ) {
		if ( paramParentObj.transform.childCount > 0 ) {
			DeletePreviousBlock( paramParentObj );
		}
		GameObject newModel = InstantiateModel( paramParentObj, paramModelPrefab );
		TurnOffBlocksCollidersAndPhysics( newModel );
		var block = newModel.GetComponentsInChildren<Transform>();
		for (int i = 0; i < block.Length; i++) {
			block[ i ].gameObject.layer = LayerMask.NameToLayer( "UI" );
		}

		// Each sprite moves onto a UI Image on the same object. The SpriteRenderer is removed at
		// the end of the frame, after the Image has been added.
		SpriteRenderer[] spriteRenderers = newModel.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < spriteRenderers.Length; i++) {
			Sprite sprite = spriteRenderers[ i ].sprite;
			Image image = spriteRenderers[ i ].gameObject.AddComponent<Image>();
			image.sprite = sprite;
			GameObject.Destroy(spriteRenderers[i]);
		}


		// 2x2 blocks are shifted and scaled down further than single blocks.
		if ( paramIs2x2 ) {
			newModel.transform.localPosition = new Vector3( -10f, 10f, -20f );
			newModel.transform.localScale = new Vector3( 0.4f, 0.4f, 0.4f );
		} else {
			newModel.transform.localPosition = new Vector3( 0f, 0f, -15f );
			newModel.transform.localScale = new Vector3( 0.7f, 0.7f, 0.7f );
		}

		newModel.transform.localEulerAngles = new Vector3( 0f, 0f, 0f );
	}

	public void PlaceUIModelBig ( GameObject paramParentObj, GameObject paramModelPrefab, bool paramIs2x2 = false ) {
		if ( paramParentObj.transform.childCount > 0 ) {
			DeletePreviousBlock( paramParentObj );
		}

		GameObject newModel = InstantiateModel( paramParentObj, paramModelPrefab );
		TurnOffBlocksCollidersAndPhysics( newModel );
		var block = newModel.GetComponentsInChildren<Transform>();
		for (int i = 0; i < block.Length; i++) {
			block[ i ].gameObject.layer = LayerMask.NameToLayer( "UI" );
		}

		SpriteRenderer[] spriteRenderers = newModel.GetComponentsInChildren<SpriteRenderer>();
		for ( int i = 0; i < spriteRenderers.Length; i++ ) {
			Sprite sprite = spriteRenderers[ i ].sprite;
			Image image = spriteRenderers[ i ].gameObject.AddComponent<Image>();
			image.sprite = sprite;
			GameObject.Destroy( spriteRenderers[ i ] );
		}

		if ( paramIs2x2 ) {
			newModel.transform.localPosition = new Vector3( -15f, 15f, -15f );
			newModel.transform.localScale = new Vector3( 0.6f, 0.6f, 0.6f );
			// The big variant also moves the parent slot itself, to the same spot in both
			// branches.
			paramParentObj.transform.localPosition = new Vector3( 0f, 4f, -15f );
		} else {
			newModel.transform.localScale = new Vector3( 1.2f, 1.2f, 1.2f );
			newModel.transform.localPosition = new Vector3( 0f, 0f, -15f );
			paramParentObj.transform.localPosition = new Vector3( 0f, 4f, -15f );
		}

		newModel.transform.localEulerAngles = new Vector3( 0f, 0f, 0f );
	}

	/// <summary>
	/// The 0.6 scale and zero position are defaults; the UI and car placements overwrite them.
	/// </summary>
	GameObject InstantiateModel ( GameObject paramParentObj, GameObject paramModelPrefab ) {
		GameObject newModel = Instantiate( paramModelPrefab );
		newModel.transform.SetParent( paramParentObj.transform );

		newModel.GetComponent<Transform>().localScale = new Vector3( 0.6f, 0.6f, 0.6f );
		newModel.GetComponent<Transform>().localPosition = new Vector3( 0f, 0f, 0f );
		newModel.GetComponent<Transform>().localRotation = new Quaternion( 0, 0, 0, 0 );
		return newModel;
	}

	void DeletePreviousBlock ( GameObject paramObj ) {
		// Destroy is deferred to the end of the frame, so childCount does not shrink during the
		// loop and every child is visited.
		for ( int i = 0; i < paramObj.transform.childCount; i++ ) {
			Destroy( paramObj.transform.GetChild( i ).gameObject );
		}
	}

	void TurnOffBlocksCollidersAndPhysics ( GameObject paramObj ) {
		// Only active objects are gathered, because GetComponentsInChildren skips inactive ones by
		// default.
		BoxCollider2D[] boxCol = paramObj.GetComponentsInChildren<BoxCollider2D>();
		CircleCollider2D[] circleCol = paramObj.GetComponentsInChildren<CircleCollider2D>();
		PolygonCollider2D[] polyCol = paramObj.GetComponentsInChildren<PolygonCollider2D>();
		Rigidbody2D[] rigidBody = paramObj.GetComponentsInChildren<Rigidbody2D>();
		MeshRenderer[] renderBody = paramObj.GetComponentsInChildren<MeshRenderer>();

		// FindChild looks up a direct child by name, or a path such as "Graphics/TREES", so piles
		// nested deeper are not matched.
		if ( paramObj.transform.FindChild( WHEELPILES ) ) {
			MeshRenderer[] wheelRender = paramObj.transform.FindChild( WHEELPILES ).GetComponentsInChildren<MeshRenderer>();
			for ( int i = 0; i < wheelRender.Length; i++ ) {
				wheelRender[ i ].enabled = false;
			}
		}

		if ( paramObj.transform.FindChild( HAYPILES ) ) {
			MeshRenderer[] hayRender = paramObj.transform.FindChild( HAYPILES ).GetComponentsInChildren<MeshRenderer>();
			for ( int i = 0; i < hayRender.Length; i++ ) {
				hayRender[ i ].enabled = false;
			}
		}
		if ( paramObj.transform.FindChild( "Graphics/TREES" ) ) {
			MeshRenderer[] treesRend = paramObj.transform.FindChild( "Graphics/TREES" ).GetComponentsInChildren<MeshRenderer>();
			for ( int i = 0; i < treesRend.Length; i++ ) {
				treesRend[ i ].enabled = false;
			}
		}
		if ( paramObj.transform.FindChild( TREES ) ) {
			MeshRenderer[] treesRend = paramObj.transform.FindChild( TREES ).GetComponentsInChildren<MeshRenderer>();
			for ( int i = 0; i < treesRend.Length; i++ ) {
				treesRend[ i ].enabled = false;
			}
		}
		// Renderer names are lowercased before matching, so any casing of the coffin name is
		// hidden.
		if ( Array.FindAll(renderBody, x => x.name.ToLower().Contains(COFFIN)).Length > 0 ) {
			MeshRenderer[] treesRend =Array.FindAll(renderBody, x => x.name.ToLower().Contains(COFFIN));
			for ( int i = 0; i < treesRend.Length; i++ ) {
				treesRend[ i ].enabled = false;
			}
		}

		for ( int i = 0; i < boxCol.Length; i++ ) {
			boxCol[ i ].enabled = false;
		}

		for ( int i = 0; i < circleCol.Length; i++ ) {
			circleCol[ i ].enabled = false;
		}

		for ( int i = 0; i < polyCol.Length; i++ ) {
			polyCol[ i ].enabled = false;
		}

		// Bodies are made kinematic rather than removed, so the copy stays where it was placed
		// without physics forces.
		for ( int i = 0; i < rigidBody.Length; i++ ) {
			rigidBody[ i ].isKinematic = true;
		}
	}
}
