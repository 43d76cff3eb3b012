/*
 * Builds the competitor list for an offline tour from ghost JSON files stored under a Resources
 * folder named after the map. LoadGhostsForMap returns the list at once, while a coroutine fills
 * it one file per frame. Each ghost gets a random nickname, avatar and skin, and a ghost-less
 * competitor is appended at the end, after which Ready is set. Callers must wait for Ready before
 * using the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RaceCentral.Azure.Models;
using System.Linq;
using Bellaria;
using Bellaria.Serialization;

public class OfflineTourData : MonoBehaviour
{
    /// <summary>
    /// Shared by LoadGhostsForMap and the coroutine. The list returned to the caller is this same
    /// object, so it keeps growing after it has been returned.
    /// </summary>
    private List<TourCompetitor> offlineGhostDatas;
    private OfflineGhostDataItem ghosts;
    private TextAsset[] ghostfiles;
    public bool Ready;

    /// <summary>
    /// Used as the exclusive upper bound of Random.Range, so indices 0 to 10 are drawn; the avatar
    /// list must hold at least 11 entries.
    /// </summary>
    private const int AVATAR_MAX_INDEX = 11;

    /// <summary>
    /// 23 candidate nicknames; RandomizeUserName never gives two competitors in one list the same
    /// name.
    /// </summary>
    private List<string> UserNames = new List<string>() {"Carlos", "Rodrigo", "Kelly", "Alain", "Weston",
                                                          "Nigel", "Catrina", "Remy", "Dave", "Ricky",
                                                          "Julian", "Olga", "Faye", "Geralt", "Rhys",
                                                          "Josmar", "Alfred", "Seb", "Lasse", "Al",
                                                          "Thomas", "Violet", "Keira"};

    public List<TourCompetitor> LoadGhostsForMap(string mapId)
    {
        ghostfiles = Resources.LoadAll<TextAsset>("TutorialTourDatas/TourGhostItems/" + mapId);

        offlineGhostDatas = new List<TourCompetitor>();

        ghosts = new OfflineGhostDataItem()
        {
            MapId = mapId, DataFiles = ghostfiles
        };

        try
        {
            // The coroutine is started by its name as a string, so renaming SetGhostsCoroutine
            // breaks this call.
            StartCoroutine("SetGhostsCoroutine");
            return offlineGhostDatas;
        }
        catch (System.Exception e)
        {
            Ready = true;
            return null;
        }
    }

    IEnumerator SetGhostsCoroutine()
    {
        for (int i = 0; i < ghosts.DataFiles.Length; i++)
        {
            // Each file waits for the end of a frame first, so N files take at least N frames.
            yield return new WaitForEndOfFrame();
            OfflineTourCompetitor offlineComp;

            try
            {
                offlineComp = JSON.DeserializeObject<OfflineTourCompetitor>(ghosts.DataFiles[i].ToString());
            }
            catch (System.Exception e)
            {
                // A file that fails to parse stops the whole coroutine: later files are skipped,
                // the extra competitor is not added, and Ready is not set here.
                Debug.LogError("serialisointi fail! \n" + e.ToString());
                yield break;
            }

            TourCompetitor co = new TourCompetitor()
            {
                CoinPrize = offlineComp.CoinPrize,
                GhostCar = offlineComp.GhostCar
            };

            // Override data which is stored in ghostdata
            co.GhostCar.Highscore.Player.Nickname = RandomizeUserName(offlineGhostDatas);
            co.GhostCar.Highscore.Player.AvatarCode = RandomizeAvatar();
            co.GhostCar.Highscore.VehicleData.Skin = Utilities.FindRandomSkin();

            offlineGhostDatas.Add(co);
        }

        // Add crap tier ghost
        TourCompetitor coCrapTier = new TourCompetitor()
        {
            CoinPrize = 100 * (int)PlayerProgression.MultiplierData.CoinMultipliersCombined,
            GhostCar = null
        };

        // Its prize truncates the multiplier to int before multiplying, so a multiplier of 1.5
        // gives 100 × 1 = 100. It has no GhostCar, so it must come after every RandomizeUserName
        // call, because that lookup reads each competitor's GhostCar.
        offlineGhostDatas.Add(coCrapTier);

        Ready = true;
    }

    private string RandomizeAvatar()
    {
        int randomAvatar = Random.Range(0, AVATAR_MAX_INDEX);
        return AvatarManager.instance.Avatars[randomAvatar].name;
    }

    /// <summary>
    /// Draws random names until it finds one that no competitor in the list already uses. With 23
    /// names, the loop only ends while fewer than 23 competitors are present.
    /// </summary>
    private string RandomizeUserName(List<TourCompetitor> competitors)
    {
        bool nameApproved = true;
        int index = 0;

        while (nameApproved)
        {
            index = Random.Range(0, UserNames.Count);

            if (!competitors.Any(x => x.GhostCar.Highscore.Player.Nickname == UserNames[index]))
            {
                nameApproved = false;
            }
        }

        return UserNames[index];
    }
}

/// <summary>
/// The shape each ghost JSON file is parsed into.
/// </summary>
[System.Serializable]
public class OfflineTourCompetitor
{
    public GhostCarData GhostCar { get; set; }
    public int CoinPrize { get; set; }
}
