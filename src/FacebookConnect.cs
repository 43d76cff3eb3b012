/*
 * Drives the Facebook connect button: a press logs in or out through FacebookUtil, and the login,
 * logout and failure events restore the button and redraw it. ToggleState picks one of the
 * button's looks from the mobile app and Facebook state and keeps isConnected in step, which
 * decides what the next press does.
 */
using static RaceCentral.Enums;
using UnityEngine;
using UnityEngine.UI;
using RaceCentral.UI;
using Bellaria.Facebook;
using Bellaria.Azure;
using Bellaria.GameServices;
using Bellaria.Localization;

/// <summary>
/// Handle the FacebookConnect button in the mainMenu PlayerInfoMenuScreenShotMode
/// It handles the features in the following order:
/// FB context text
/// handling FB button each time FB Login() and Logout() is called
/// </summary>
public class FacebookConnect : MonoBehaviour {

	public Button Button;
	public Sprite EnabledSprite,DisabledSprite;
	public Text StateText;
	public GameObject PrizeIcon;

	private bool isConnected;
    private TranslatableItem translateItem;
  
	/// <summary>
	/// FacebookUtil must exist; without it the button hides itself and throws. Handlers added here
	/// are removed in OnDisable, so they only run while the object is active.
	/// </summary>
	private void OnEnable () {

        if(translateItem == null) {
            translateItem = StateText.GetComponent<TranslatableItem>();
        }

		if(FacebookUtil.instance != null) {
			FacebookUtil.OnLogin 		+= OnFacebookLogin;
			FacebookUtil.OnLogout 		+= OnFacebookLogout;
			FacebookUtil.OnLoginFail 	+= OnFacebookLoginFailed;

			ToggleState();
		}
		else {
			this.gameObject.SetActive(false);
			throw new System.NullReferenceException("FacebookUtil is null! have you attached it in to the scene?");
		}



	}

	private void OnDisable () {

		if (FacebookUtil.instance != null) {
			FacebookUtil.OnLogin 	 -= OnFacebookLogin;
			FacebookUtil.OnLogout 	 -= OnFacebookLogout;
			FacebookUtil.OnLoginFail -= OnFacebookLoginFailed;

			// A press still waiting for its result when the object was disabled would otherwise
			// leave the button dead on return.
			Button.interactable = true;
		}
	}



	/// <summary>
	/// The processing popup and disabled button stay until one of the three Facebook callbacks
	/// closes all popups and re-enables it.
	/// </summary>
	public void OnPressed() {
        PopupManager.ShowNonInteractive(string.Empty, BellariaLanguageManager.GetText("Common.Processing"), PopupType.Information);
		Button.interactable = false;

		if (isConnected) {
			FacebookUtil.Logout();
		}
		else {
			FacebookUtil.Login();
		}
	}


	private void OnFacebookLogin (string facebookId) {
		PopupManager.instance.CloseAllPopups();
		Button.interactable = true;
		ToggleState ();

        QuestManager.instance.Checker.TutorialQuestCheck(TutorialQuestType.GiveName);
	}

	/// <summary>
	/// Unlike login and logout, failure does not redraw the button; it only marks it not connected,
	/// so the next press tries Login again.
	/// </summary>
	private void OnFacebookLoginFailed (string message) {
		PopupManager.instance.CloseAllPopups();
		isConnected = false;
		Button.interactable = true;
	}
	private void OnFacebookLogout () {
		PopupManager.instance.CloseAllPopups();
		Button.interactable = true;
		ToggleState ();
    }


	/// <summary>
	/// No mobile app connection gives the disabled sprite; Facebook connected gives Disconnect;
	/// otherwise Connect if the user disconnected before, or +5000 with the prize icon if never
	/// connected.
	/// </summary>
	private void ToggleState() {
		if (!MobileApp.IsMobileAppConnected) {
			Button.image.sprite = DisabledSprite;
			isConnected = false;
			return;
		}

		bool fbAlreadyConn = FacebookUtil.Connected;

		if (fbAlreadyConn) {
			isConnected = true;
            if(translateItem != null) {
                translateItem.ChangeDefaultKey("Common.Disconnect");
            }
            else {
                StateText.text = "Disconnect";
            }
            
			PrizeIcon.SetActive(false);
		}

		else {
			if (FacebookUtil.DisconnectedBefore){
                if(translateItem != null) {
                    translateItem.ChangeDefaultKey("Common.Connect");
                }
                else {
                    StateText.text = "Connect";
                }
				PrizeIcon.SetActive(false);
			}
			else{
                if (translateItem != null) {
                    translateItem.ChangeDefaultKey(null);
                }
				StateText.text = "+5000";
				PrizeIcon.SetActive(true);
			}
			isConnected = false;
		}
	}
}
