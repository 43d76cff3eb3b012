/*
 * Searches teams by name. The search button is usable only while the input has text. A click shows
 * a processing popup and calls TeamApi.Search. The callback closes popups and, on success, stores
 * the results and rebuilds the list if the tab is still active. OnEnable redraws the last stored
 * results, so they persist across tab switches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Localization;

using Bellaria.Azure;
using RaceCentral.Azure.Models;

namespace RaceCentral.UI
{
    public class TeamSearchTab : MonoBehaviour
    {
        public GameObject TeamItemPrefab;
        public Button SearchButton;
        public InputField SearchInputField;
        public List TeamList;
        /// <summary>
        /// Starts empty, so the first OnEnable draws an empty list.
        /// </summary>
        List<TeamCompactData> teams = new List<TeamCompactData>();

        void OnEnable()
        {
            // Only disables here; with text present the button keeps its earlier state until the
            // input changes.
            if (string.IsNullOrEmpty(SearchInputField.text))
            {
                SearchButton.interactable = false;
            }

            SearchButton.onClick.AddListener(OnSearchButtonClick);
            SearchInputField.onValueChanged.AddListener(OnSearchInputValueChanged);
            RefreshList(teams);
        }

        void OnDisable()
        {
            SearchButton.onClick.RemoveListener(OnSearchButtonClick);
            SearchInputField.onValueChanged.RemoveListener(OnSearchInputValueChanged);
        }

        void OnSearchButtonClick()
        {
            PopupManager.ShowNonInteractive(string.Empty, BellariaLanguageManager.GetText("Common.Processing"), PopupType.Information);
            RaceCentralClient.TeamApi.Search(SearchInputField.text, OnSearchCallback);
        }

        void OnSearchInputValueChanged(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                SearchButton.interactable = true;
            }
            else
            {
                SearchButton.interactable = false;
            }
        }

        /// <summary>
        /// Popups close on every response. On failure the earlier results stay in place.
        /// </summary>
        void OnSearchCallback(Result<List<TeamCompactData>> response)
        {
            PopupManager.instance.CloseAllPopups();

            if (response.Success)
            {
                teams = response.Data;

                if (gameObject.activeInHierarchy)
                {
                    RefreshList(response.Data);
                }
            }
        }

        void RefreshList(List<TeamCompactData> teams)
        {
            TeamList.ClearAndDestroyListItems();
            foreach (TeamCompactData data in teams)
            {
                TeamDataItem itemObj = Instantiate(TeamItemPrefab).GetComponent<TeamDataItem>();
                // Search results get position 0, unlike the running rank used in the rankings tab.
                itemObj.Init(data, 0);
                TeamList.AddItem(itemObj);
            }
        }
    }
}
