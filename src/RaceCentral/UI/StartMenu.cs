/*
 * Loading screen that animates a progress bar and connection text, then, once loading is reported
 * done, swaps the bar for a tap-to-continue prompt. The bar's width eases toward a target that
 * creeps forward by itself each frame. The target jumps ahead when UpdateProgressionBar reports
 * higher progress and never moves backward. The retry button calls RaceCentralClient's SoftReset.
 */
using DG.Tweening;
using Bellaria.Localization;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RaceCentral.UI
{
public class StartMenu : BaseMenu
{
    private Vector2 BarVelocity = new Vector2();
        float ProgressBarSmoothTime = 0.5f;
        float AutomaticProgressBarMove = 2f; 
        public LoadingIcon LoadingIcon;
        public Image ProgressionBar;
        public Button RetryButton;
        public Text LoadingText;
        public Button ButtonTapToContinue;
        public Text TextTapToContinue;
        public RectTransform LoadingBar;
        private bool connecting;
        private float timer;
        private Vector2 CurrentProgressionBarWidht;
        private Vector2 ProgressionBarWidth;
        private float MaxBarWidth;
        private int progression;

        private void OnEnable()
        {
            MaxBarWidth = LoadingBar.sizeDelta.x - 4f; 
            CurrentProgressionBarWidht = new Vector2(0, ProgressionBar.rectTransform.sizeDelta.y);
            // The target resets to 0 on each enable while the bar's current size is kept, so
            // Update eases a wider bar back down.
            ProgressionBarWidth = new Vector2(0, ProgressionBar.rectTransform.sizeDelta.y);
            // Paired with the removal in OnDisable, so repeated enables don't stack listeners.
            RetryButton.onClick.AddListener(On_RetryButtonClick);
            ProgressionBar.gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            RetryButton.onClick.RemoveListener(On_RetryButtonClick);
        }

        private void Update()
        {
            // Eases the bar's size toward the target, with its speed capped at 100 units per
            // second.
            ProgressionBar.rectTransform.sizeDelta = Vector2.SmoothDamp(ProgressionBar.rectTransform.sizeDelta,ProgressionBarWidth,ref BarVelocity,ProgressBarSmoothTime, 100f, Time.deltaTime);
            // The target creeps forward by 2 units per second until it reaches MaxBarWidth; the
            // last step can pass it by a fraction of a unit.
            if (ProgressionBarWidth.x < MaxBarWidth)
                ProgressionBarWidth = new Vector2(ProgressionBarWidth.x + AutomaticProgressBarMove * Time.deltaTime, ProgressionBarWidth.y);
        }

        private void Start()
        {
            MenuSoundManager.instance.PlayCurtainFX();
            LoadingText.text = BellariaLanguageManager.GetText("Common.Connecting");
        }

        private void On_RetryButtonClick()
        {
            RaceCentralClient.Instance.SoftReset();

        }

        public void UpdateProgressionBar(float percent)
        {
            // Maps 0..100 onto 0..MaxBarWidth, clamped by Lerp: with MaxBarWidth 300, 50 gives
            // 150. Only a larger width replaces the target, so progress never goes backward.
            var newWidth = Mathf.Lerp(0, MaxBarWidth, percent / 100f);
            if (ProgressionBarWidth.x < newWidth) ProgressionBarWidth = new Vector2(newWidth, ProgressionBarWidth.y);
        }

        public void UpdateText(string text)
        {

            LoadingText.text = text;
        }

        public void IsProgressBarVisible(bool value)
        {

            if(!value)
            {
                    // Invoked by method name, so renaming ToggleTap breaks this without a compile
                    // error; the 1.5 s delay runs on scaled time.
                    Invoke("ToggleTap", 1.5f);
            }
            else {
                TextTapToContinue.gameObject.SetActive(false);
                ButtonTapToContinue.gameObject.SetActive(false);
                ButtonTapToContinue.interactable = false;
            }
        }

        void ToggleTap()
        {
            ProgressionBar.transform.parent.gameObject.SetActive(false);
            LoadingIcon.gameObject.SetActive(false);
            LoadingText.gameObject.SetActive(false);
            TextTapToContinue.GetComponent<DOTweenVisualManager>().enabled = true;
            TextTapToContinue.gameObject.SetActive(true);
            TextTapToContinue.text = BellariaLanguageManager.GetText("StartScreen.TapToContinue");
            ButtonTapToContinue.gameObject.SetActive(true);
            ButtonTapToContinue.interactable = true;
        }

}
}
