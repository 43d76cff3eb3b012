/*
 * Shows in the block bar only the decoration buttons that belong to the chosen theme. Each block
 * object's name is compared with that theme's decoration list in Constants. On a match, the
 * button's container (the object's grandparent) is made active, and the decoration's 3D model is
 * rendered into the object's first child through the grid's Block3dModelsControl. On a non-match,
 * the container is hidden. Afterwards the bar's scroll width points are set and unused assets are
 * released.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace RaceCentral.Trackeditor
{
    public class TrackeditorDecorationHandler : MonoBehaviour
    {
        /// <summary>
        /// Decoration, or any category without a branch here, changes no buttons and skips the
        /// scroll setup, but still unloads unused assets.
        /// </summary>
        public void SetBlocksActivateWithTheme(GameObject[] paramObjects, Enums.TrackBlockCategory paramCategory)
        {
           // Reset for each non-null object before its name is compared with the list.
           bool called = false;

           if (paramCategory == Enums.TrackBlockCategory.Asphalt)
           {
               for (int i = 0; i < paramObjects.Length; i++)
               {
                   if (paramObjects[i] != null)
                   {
                       called = false;
                       for (int j = 0; j < Constants.ASPHALTDECORATIONS.Length; j++)
                       {
                           // int.Parse reads the block code from the object's name, and type code
                           // 2 is passed as the decoration type. A name that matches more than one
                           // list entry renders its model once per match.
                           if (paramObjects[i].name.Equals(Constants.ASPHALTDECORATIONS[j].ToString()))
                           {
                               called = true;
                               paramObjects[i].transform.parent.parent.gameObject.SetActive(true);
                               TrackEditorManager.instance.TrackGrid.GetComponent<Block3dModelsControl>().SetModelToUI(paramObjects[i].transform.GetChild(0).gameObject, int.Parse(paramObjects[i].name), 2, true);
                            }
                        }

                       // Asphalt hides the container of every unmatched block.
                       if (!called)
                       {
                           called = true;
                           paramObjects[i].transform.parent.parent.gameObject.SetActive(false);
                       }
                   }
               }
                // Every theme applies the same width points, 360 and 230.
                this.GetComponent<BarScrollControl>().SetWidthPoints(360f, 230f);

           }
           else if (paramCategory == Enums.TrackBlockCategory.Gravel)
           {
               for (int i = 0; i < paramObjects.Length; i++)
               {
                   if (paramObjects[i] != null)
                   {
                       called = false;
                       for (int j = 0; j < Constants.RALLYDECORATIONS.Length; j++)
                       {
                           if (paramObjects[i].name.Equals(Constants.RALLYDECORATIONS[j].ToString()))
                           {
                               called = true;
                               paramObjects[i].transform.parent.parent.gameObject.SetActive(true);
                               TrackEditorManager.instance.TrackGrid.GetComponent<Block3dModelsControl>().SetModelToUI(paramObjects[i].transform.GetChild(0).gameObject, int.Parse(paramObjects[i].name), 2, true);
                            }
                        }

                       // Gravel, Graveyard and Winter hide the container only when the block
                       // object itself is active, so an inactive block leaves its container as it
                       // was.
                       if (!called)
                       {
                            if(paramObjects[i].activeSelf)
                                paramObjects[i].transform.parent.parent.gameObject.SetActive(false);
                        }
                   }
               }
                this.GetComponent<BarScrollControl>().SetWidthPoints(360f, 230f);
            }
           else if (paramCategory == Enums.TrackBlockCategory.Graveyard)
           {
               for (int i = 0; i < paramObjects.Length; i++)
               {
                   if (paramObjects[i] != null)
                   {
                       called = false;
                       for (int j = 0; j < Constants.GRAVEYARDDECORATIONS.Length; j++)
                       {
                           if (paramObjects[i].name.Equals(Constants.GRAVEYARDDECORATIONS[j].ToString()))
                           {
                               called = true;
                               paramObjects[i].transform.parent.parent.gameObject.SetActive(true);
                               TrackEditorManager.instance.TrackGrid.GetComponent<Block3dModelsControl>().SetModelToUI(paramObjects[i].transform.GetChild(0).gameObject, int.Parse(paramObjects[i].name), 2, true);
                           }
                       }

                       if (!called)
                       {
                           if (paramObjects[i].activeSelf)
                               paramObjects[i].transform.parent.parent.gameObject.SetActive(false);
                       }
                   }
               }
                this.GetComponent<BarScrollControl>().SetWidthPoints(360f, 230f);
            }

           else if (paramCategory == Enums.TrackBlockCategory.Winter)
           {
               for (int i = 0; i < paramObjects.Length; i++)
               {
                   if (paramObjects[i] != null)
                   {
                       called = false;
                       for (int j = 0; j < Constants.WINTERDECORATIONS.Length; j++)
                       {
                           if (paramObjects[i].name.Equals(Constants.WINTERDECORATIONS[j].ToString()))
                           {
                               called = true;
                               paramObjects[i].transform.parent.parent.gameObject.SetActive(true);
                               TrackEditorManager.instance.TrackGrid.GetComponent<Block3dModelsControl>().SetModelToUI(paramObjects[i].transform.GetChild(0).gameObject, int.Parse(paramObjects[i].name), 2, true);
                           }
                       }

                       if (!called)
                       {
                           if (paramObjects[i].activeSelf)
                               paramObjects[i].transform.parent.parent.gameObject.SetActive(false);
                       }
                   }
               }
                this.GetComponent<BarScrollControl>().SetWidthPoints(360f, 230f);
            }

            // Runs after every call, whatever the category.
            Resources.UnloadUnusedAssets();

        }
    }
}
