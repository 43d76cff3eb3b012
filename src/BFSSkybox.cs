/*
 * Restyles the scene for the current track type. UpdateSkybox loads a themed material from
 * Resources onto this object's renderer, then calls UpdateGrassColor to paint the main camera's
 * background with the matching grass colour. Both switches read TrackManager.instance.TrackType
 * separately and fall back to the asphalt look for any unlisted type, so a new track type needs a
 * case in each.
 */
using UnityEngine;
using RaceCentral;

public class BFSSkybox : MonoBehaviour
{
    private Material ThemeMaterial;

    public void UpdateSkybox()
    {
        switch (TrackManager.instance.TrackType)
        {
            case Enums.TrackTypeCategorys.Asphalt:
                ThemeMaterial = Resources.Load("Materials/TrackAsphalt") as Material;
                break;

            case Enums.TrackTypeCategorys.Gravel:
                ThemeMaterial = Resources.Load("Materials/TrackGravel") as Material;
                break;

            case Enums.TrackTypeCategorys.Graveyard:
                ThemeMaterial = Resources.Load("Materials/TrackGraveyard") as Material;
                break;

            case Enums.TrackTypeCategorys.Winter:
                ThemeMaterial = Resources.Load("Materials/TrackShow") as Material;
                break;

            default:
                ThemeMaterial = Resources.Load("Materials/TrackAsphalt") as Material;
                break;
        }

        GetComponent<Renderer>().material = ThemeMaterial;

        UpdateGrassColor();
    }

    public void UpdateGrassColor()
    {
        Color32 grassColor = Enums.COLOR_GRASS_ASPHALT;

        switch (TrackManager.instance.TrackType)
        {
            case Enums.TrackTypeCategorys.Asphalt:
                grassColor = Enums.COLOR_GRASS_ASPHALT;
                break;

            case Enums.TrackTypeCategorys.Gravel:
                grassColor = Enums.COLOR_GRASS_GRAVEL;
                break;

            case Enums.TrackTypeCategorys.Graveyard:
                grassColor = Enums.COLOR_GRASS_GRAVEYARD;
                break;

            case Enums.TrackTypeCategorys.Winter:
                grassColor = Enums.COLOR_GRASS_WINTER;
                break;

            default:
                grassColor = Enums.COLOR_GRASS_ASPHALT;
                break;
        }

        // FindGameObjectWithTag returns null when no object has the MainCamera tag, and the
        // GetComponent call then throws.
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().backgroundColor = grassColor;
    }
}
