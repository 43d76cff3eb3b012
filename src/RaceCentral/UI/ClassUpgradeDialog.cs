using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Confirms the class upgrade of the selected car at its price.
    /// </summary>
    public class ClassUpgradeDialog : BaseDialog
    {
        public Text PriceText;

        private void OnEnable()
        {
            PriceText.text = TuningManager.instance.GetClassUpgradePrice(GameManager.selectedCar.CarPerformanceClass).ToString();
        }

        public void OnUpgradeButtonClicked()
        {
            gameObject.SetActive(false);
            UIDialogManager.instance.MaskButton.SetActive(false);
            TuningManager.instance.UpgradeClassButtonClick();
        }
    }
}
