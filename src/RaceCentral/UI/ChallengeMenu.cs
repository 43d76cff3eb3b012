/*
 * Lets the player look up another player by name. The search button sends PlayerNameInput.text to
 * PlayerApi.Search, and the callback puts the first match's nickname on ResultButton and enables
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine.Events;
using RaceCentral.System;

namespace RaceCentral.UI
{
    /// <summary>
    /// Bu menü, ekranda Challenge menüsünü göstermek için kullanılır.
    /// </summary>
    public class ChallengeMenu : BaseMenu
    {
        public Button SearchPlayerButton;
        public InputField PlayerNameInput;
        public InputField BetAmountInput;
        public Button ResultButton;

        private void Awake()
        {
            // Listeners are added in Awake, so they are attached once per instance.
            SearchPlayerButton.onClick.AddListener(() => { OnSearchPlayerButtonClick(); });
            ResultButton.onClick.AddListener(() => { OnResultButtonClick(); });
        }

        private void OnSearchPlayerButtonClick()
        {
            RaceCentralClient.PlayerApi.Search(PlayerNameInput.text, SearchPlayerCallback);
        }

        private void OnResultButtonClick()
        {

        }

        private void SearchPlayerCallback(Result<List<Player>> result)
        {
            // A null result, a failed call or an empty list leaves the button as it was; when
            // several players match, only Data[0] is shown.
            if (result != null && result.Success && result.Data.Count > 0)
            {
                ResultButton.interactable = true;
                ResultButton.GetComponentInChildren<Text>().text = result.Data[0].Nickname;
            }
        }

        private void SendChallengeCallback(Result<ChallengeData> response)
        {
            if (response != null && response.Success)
            {
                
            }
        }
    }
}
