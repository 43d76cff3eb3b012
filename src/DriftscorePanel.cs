/*
 * A drift score popup. It scales in when enabled and can slide up when pushed. When it ends, it
 * may show a rating sprite, then shrinks, fades and destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DriftscorePanel : MonoBehaviour {
	public Text DriftScoreText;
	public Image DriftFeedback;
	public bool Showing = true;
	public Sprite[] DriftFeedbackSprites;
	private int currentScore = 0;
	/// <summary>
	/// Rating bands: below 100 shows no sprite, 100–249 shows the first sprite, and 250 or more
	/// shows the second.
	/// </summary>
	private static int DRIFTSCORE_LOW = 100, DRIFTSCORE_MEDIUM = 250;
	// Use this for initialization
	void OnEnable(){
		StartAnimation ();
	}

	public void DisableObject(){
		Destroy (gameObject);
	}

	public void UpdateDriftScore(float paramScore){
		// The score used for the rating is floored, while the text is rounded by "f0". So 249.6
		// displays "250" but still gets the first sprite.
		currentScore = Mathf.FloorToInt(paramScore);
		DriftScoreText.text = paramScore.ToString("f0");
	}

	public void EndAnimation(){
		Showing = false;
		SetFeedbackSprite ();
		// The shrink waits 1 s so the rating can be seen. The fade runs from 0.9 s to 1.2 s, and
		// the shrink ends at 1.4 s, when the object is destroyed.
		transform.DOScale (0, 0.4f).SetDelay (1f).OnComplete (DisableObject);
		transform.GetComponent<CanvasGroup> ().DOFade (0, 0.3f).SetDelay (0.9f);
	}

	public void EndPushedAnimation(){
		Showing = false;
		RectTransform RT = gameObject.GetComponent<RectTransform> ();
		RT.DOAnchorPos (new Vector2 (RT.anchoredPosition.x, RT.anchoredPosition.y+20), 0.4f).SetEase(Ease.OutExpo);
	}

	public void StartAnimation(){
		transform.DOScale (1, 0.1f);
		// A feedback image still visible on enable is shrunk and then deactivated.
		if (DriftFeedback.gameObject.activeSelf) {
			EndFeedbackAnimation ();
		}
	}

	void SetFeedbackSprite(){
		//start feedback anim
		if (currentScore >= DRIFTSCORE_LOW) {
			if (currentScore < DRIFTSCORE_MEDIUM) {
				DriftFeedback.sprite = DriftFeedbackSprites [0];
			} else if (currentScore >= DRIFTSCORE_MEDIUM) {
				DriftFeedback.sprite = DriftFeedbackSprites [1];
			}
			StartFeedbackAnimation ();
		}
	}

	void EndFeedbackAnimation(){
		DriftFeedback.transform.DOScale (0, 0.2f).OnComplete (DisableFeedback);
	}

	void StartFeedbackAnimation(){
		DriftFeedback.gameObject.SetActive (true);
	}

	void DisableFeedback(){
		DriftFeedback.gameObject.SetActive (false);
	}
}
