/*
 * Keeps the Facebook avatar toggle usable only while Facebook is connected and, on each value
 * change, copies the selector's current avatar into AvatarManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellaria.Facebook;
using RaceCentral.UI;

public class FacebookPictureToggle : MonoBehaviour {

    public Toggle ToggleObject;

    private AvatarSelector avatarSelector;

    private void Awake() {
        avatarSelector = FindObjectOfType<AvatarSelector>();
    }

    private void OnEnable() {
        ToggleObject.onValueChanged.AddListener(ValueChanged);

        FacebookUtil.OnLogin += OnFacebookLogin;
        FacebookUtil.OnLogout += OnFacebookLogout;

        // The listener is added first, so setting isOn here can already fire ValueChanged.
        if (FacebookUtil.Connected) {
            ToggleObject.interactable = true;
            ToggleObject.isOn = AvatarManager.UseFacebookAvatar;
        }
        else {
            ToggleObject.interactable = false;
        }
    }

    private void OnDisable() {
        ToggleObject.onValueChanged.RemoveListener(ValueChanged);

        FacebookUtil.OnLogin -= OnFacebookLogin;
        FacebookUtil.OnLogout -= OnFacebookLogout;
    }

    private void OnFacebookLogin(string fbId) {
        if (ToggleObject != null) {
            ToggleObject.interactable = true;
            // Turning it on at login can fire ValueChanged and update the avatar.
            ToggleObject.isOn = true;
        }
    }

    private void OnFacebookLogout() {
        if (ToggleObject != null) {
            ToggleObject.interactable = false;
        }
    }

    /// <summary>
    /// The new value is unused; the avatar comes from the AvatarSelector found in Awake.
    /// </summary>
    private void ValueChanged(bool value) {
        AvatarManager.instance.CurrentAvatar = avatarSelector.CurrentAvatar;
    }
}
