using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// Offers the current shop bundle with its car; the buy button leads to the shop.
    /// </summary>
    public class BundleDialog : BaseDialog
    {
        public Text BundleNameText;
        public Text CarNameText;
        public Image CarImage;

        public void Initialize(Enums.ShopBundles bundle)
        {
            Car car = CarSelectHandler.instance.GetCarValuesWithCarcode(PlayerProgression.GetBundleCar(bundle));
            BundleNameText.text = bundle.ToString();
            CarNameText.text = car.CarName;
            CarImage.sprite = car.PreviewImage;
        }

        public void OnShopButtonClicked()
        {
            UIDialogManager.instance.CloseBundleDialog();
            UIManager.instance.ToggleMainMenu(Enums.MenuTabTypes.Shop);
        }
    }
}
