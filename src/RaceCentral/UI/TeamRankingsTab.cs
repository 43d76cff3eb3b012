/*
 * Shows the global team rankings. OnEnable reuses the cached list unless none exists or the static
 * NeedsRefresh flag is set, which team creation and leaving set. Otherwise it clears the list,
 * shows a loading icon and requests the rankings. The callback caches the teams and redraws only
 * if the tab is still active. RefreshList clears the flag and hides the icon.
 */
using System.Collections.Generic;
using UnityEngine;
using RaceCentral.Azure.Models;

namespace RaceCentral.UI
{
    public class TeamRankingsTab : MonoBehaviour
    {
        public static bool NeedsRefresh;
        public GameObject PrefabTeamItem;
        public GameObject LoadingIcon;
        public List ListTeamRanking;
        List<TeamCompactData> teams;

        void OnEnable()
        {
            if (teams != null && !NeedsRefresh)
            {
                RefreshList(teams);
            }
            else
            {
                ListTeamRanking.ClearAndDestroyListItems();
                LoadingIcon.SetActive(true);
                RaceCentralClient.TeamApi.GetGlobalRankings(GetGlobalTeamRankingsCallback);
            }
        }

        void GetTeamRankingsCallback(Bellaria.Azure.Result<List<TeamCompactData>> response)
        {
            if (response.Success)
            {
                teams = response.Data;

                // If the tab was hidden before the response arrived, the data is still cached, and
                // the next OnEnable draws it from the cache.
                if (gameObject.activeInHierarchy)
                {
                    RefreshList(response.Data);
                }
            }
        }

        void GetGlobalTeamRankingsCallback(Bellaria.Azure.Result<TeamRankingsData> response)
        {
            // On failure nothing is cached or cleared, so the loading icon stays on.
            if (response.Success)
            {
                teams = response.Data.TeamDatas;

                if (gameObject.activeInHierarchy)
                {
                    RefreshList(response.Data.TeamDatas);
                }
            }
        }

        void RefreshList(List<TeamCompactData> teams)
        {
            NeedsRefresh = false;
            LoadingIcon.SetActive(false);
            ListTeamRanking.ClearAndDestroyListItems();
            // Ranks start at 1 and follow the order the server returned, with no sorting here.
            int i = 1;
            foreach (TeamCompactData data in teams)
            {
                TeamDataItem itemObj = Instantiate(PrefabTeamItem).GetComponent<TeamDataItem>();
                itemObj.Init(data, i);
                ListTeamRanking.AddItem(itemObj);
                i++;
            }
        }
    }
}
