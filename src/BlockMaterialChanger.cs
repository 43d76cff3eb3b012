/*
 * When this object wakes, every material slot on its own and its children's renderers is replaced
 * with the gravel material if the gravel theme is active. In the track editor scene, the editor's
 * selected theme decides; in other scenes, GameManager.TrackCategory decides.
 */
using UnityEngine;
using RaceCentral;
using RaceCentral.Trackeditor;

public class BlockMaterialChanger : MonoBehaviour
{
    private void Awake()
    {
        if (GameManager.CurrentScene == Enums.Scene.TrackEditorScene)
        {
            if (TrackEditorManager.instance.selectedTheme == Enums.TrackBlockCategory.Gravel)
            {
                ChangeMaterial();
            }
        }
        else
        {
            if (GameManager.TrackCategory == Enums.TrackBlockCategory.Gravel)
            {
                ChangeMaterial();
            }
        }
    }

    private void ChangeMaterial() {
        Material GravelMaterial = Resources.Load("Materials/TrackGravel") as Material;
        Renderer[] rends = GetComponentsInChildren<Renderer>();

        foreach (Renderer r in rends)
        {
            // An array of the same length filled with the gravel material is assigned back, so all
            // submeshes change together.
            Material[] mats = new Material[r.materials.Length];
            for (int i = 0; i < r.materials.Length; i++)
            {
                mats[i] = GravelMaterial;
            }
            r.materials = mats;
        }
    }
}
