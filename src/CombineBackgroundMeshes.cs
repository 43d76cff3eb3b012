using System.Collections.Generic;
using UnityEngine;

public class CombineBackgroundMeshes : MonoBehaviour {
  /// <summary>
  /// Must be greater than zero because the batch count divides by it.
  /// </summary>
  public int NumberOfItemsPerNewMesh = 200;

  //The objects that hold the combined meshes
  public List<GameObject> ChildMeshes;

  //The material to be assigned to the combined mesh
  public Material itemMaterial;
  
  /// <summary>
  /// Template for every batch object; it needs both a MeshFilter and a MeshRenderer.
  /// </summary>
  public GameObject MeshStore;

  //Initialization code
  void Start () {
    //Grab all the MeshFilters from the Mesh Parent object and her children
    MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();

    //Keep only the MeshFilters whose name contains TREES
    MeshFilter[] childMeshArray = System.Array.FindAll(meshFilters, x => x.name.Contains("TREES"));

    //Only proceed when there are meshes to combine
    if (childMeshArray.Length > 0) {
      //Create a new list of child meshes
      ChildMeshes = new List<GameObject> ();

      //Create a new list to backup all game objects that we want to delete
      List<GameObject> ObjectsToDelete = new List<GameObject>();
      for (int i = 0; i < childMeshArray.Length; i++) {
        ObjectsToDelete.Add(childMeshArray[i].gameObject);
      }

      // Every batch takes the first match's material, so all TREES meshes end up rendered with one
      // material.
      itemMaterial = childMeshArray[0].gameObject.GetComponent<MeshRenderer>().sharedMaterial;
      // Batch count is Length / size + 1. For example, 450 meshes with 200 per batch gives 3
      // batches holding 200, 200 and 50.
      int number = (childMeshArray.Length / NumberOfItemsPerNewMesh);
      number += 1;
      // MeshStore itself is reused as the first batch, and the clones share its parent.
      ChildMeshes.Add(MeshStore);

      var parent = MeshStore.transform.parent;
      for (int i = 0; i < number - 1; i++) {
        // Clones sit at the origin with no rotation because the combined vertices are already
        // baked into world space by localToWorldMatrix.
        var ob = Instantiate(MeshStore, Vector3.zero, Quaternion.identity);
        ob.transform.SetParent(parent);
        ChildMeshes.Add(ob);
      }
      int index = 0;
      for (int i = 0; i < ChildMeshes.Count; i++) {
        CombineInstance[] combine;
        // The last batch takes only the remainder left after the full batches.
        if(i >= ChildMeshes.Count - 1) {
         combine = new CombineInstance[childMeshArray.Length - (NumberOfItemsPerNewMesh * i)];
        }
        else {
         combine = new CombineInstance[NumberOfItemsPerNewMesh];
        }

        int current = (i * NumberOfItemsPerNewMesh);
        int index2 = 0;
        while((current < (NumberOfItemsPerNewMesh + (i *NumberOfItemsPerNewMesh))) && (childMeshArray.Length > current) && (combine.Length > index2)) {
          combine[index2].mesh = childMeshArray[current].sharedMesh;
          combine[index2].transform = childMeshArray[current].transform.localToWorldMatrix;
          // Sources are hidden as soon as they are combined, but they are destroyed only after
          // every batch has been built.
          childMeshArray[current].gameObject.SetActive(false);
          current++;
          index2++;
          index++;
          if(index >= childMeshArray.Length) {
            break;
          }
        }

        if (ChildMeshes.Count > i) {
          // A new Mesh is created per batch so each batch object holds its own combined result.
          ChildMeshes[i].transform.GetComponent<MeshFilter> ().mesh = new Mesh ();
          ChildMeshes[i].transform.GetComponent<MeshFilter> ().mesh.CombineMeshes (combine);

          //Assign the child's material to the mesh (combined)
          ChildMeshes[i].transform.GetComponent<MeshRenderer> ().sharedMaterial = itemMaterial;

          //Enable the combined mesh
          ChildMeshes[i].transform.gameObject.SetActive (true);
        }
      }
      //Finally destroy all the old child meshes now that the new one is created
      foreach (var ab in ObjectsToDelete) {
        if (ab != null) {
          Destroy(ab);
        }
      }
    }
  }
}
