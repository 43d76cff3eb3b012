/*
 * Turns a mobile backend sign-in into a game login. While enabled it listens for MobileApp.OnLogin
 * and posts the country code for the device language to player/login/. On success it hands the
 * returned data to the client, to the progression state and to a SignalR connection, then raises
 * OnPlayerLogin. On failure it shows a notification and raises OnPlayerLogin with null, and the
 * client is soft-reset when the popup calls back.
 */
using Bellaria;
using Bellaria.Azure;
using Bellaria.Localization;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using System;
using UnityEngine;

namespace RaceCentral.Azure
{
    public class LoginManager : MonoBehaviour
    {
        public delegate void LoginEventHandler(LoginPlayerResult value);

        public static event LoginEventHandler OnPlayerLogin;

        private static LoginManager _instance;

        public static LoginManager instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<LoginManager>();
                return _instance;
            }
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable ties the listener to this component
        /// being active.
        /// </summary>
        private void OnEnable()
        {
            MobileApp.OnLogin += OnLoginEventHandler;
        }

        private void OnDisable()
        {
            MobileApp.OnLogin -= OnLoginEventHandler;
        }

        /// <summary>
        /// A null user throws instead of retrying.
        /// </summary>
        private void OnLoginEventHandler(MobileAppUser user)
        {
            if (user != null)
            {
                TryLoginPlayer();
                return;

            }
            throw new Exception("Fail login!");
        }

        public void TryLoginPlayer()
        {
            var countryCode = Bellaria.Utilities.GetCountryCode(Application.systemLanguage);
            var query = new CustomQuery<string>(countryCode);
            MobileApp.Instance.Post<CustomQuery<string>, LoginPlayerResult>("player/login/", query, this.OnLoginPlayer);
        }

        /// <summary>
        /// A null result posts the login again at once, with no delay or limit. Subscribers of
        /// OnPlayerLogin run after the client, progression and SignalR setup, and they receive null
        /// when the server reports a failure.
        /// </summary>
        protected void OnLoginPlayer(Result<LoginPlayerResult> result)
        {
            if (result != null)
            {
                if (result.Success)
                {
                    RaceCentralClient.Instance.Initialize(result.Data);
                    PlayerProgression.Init(result.Data);
                    // A trailing slash is trimmed from the server address, so host/ becomes host.
                    Bellaria.Azure.SignalR.Instance.Connect(MobileApp.CurrentServerAddress.TrimEnd('/'));
                    if (OnPlayerLogin != null)
                        OnPlayerLogin(result.Data);
                }
                else
                {
                    var message = BellariaLanguageManager.GetText("Popup.Connection.LoginFailed");
                    PopupManager.ShowNotification(string.Empty, message, PopupType.Error, this.OnLoginFailed, Enums.Size.Medium);
                    if (OnPlayerLogin != null)
                        OnPlayerLogin(null);   
                }
            }
            else
            {
                this.TryLoginPlayer();
            }
        }

        protected void OnLoginFailed()
        {
            RaceCentralClient.Instance.SoftReset();
        }
    }
}
