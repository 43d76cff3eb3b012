/*
 * Fills in a shop bundle card. SetBundleInfo writes fixed ticket and coin amounts and picks a car
 * model according to BundleType, and UpdateTimeLeft shows or hides the remaining time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using RaceCentral;

namespace RaceCentral.UI
{
    /// <summary>
    /// Handles the bundle item info in the shop
    /// </summary>
    public class ShopBundleItem : MonoBehaviour
    {
        [Header("Bundle Info Texts")]
        public Text TimeLeftText;
        public Text TicketsText;
        public Text CoinsText;

        public GameObject ModelObj;

        public Enums.ShopBundles BundleType;

        /// <summary>
        /// Gets the model control script
        /// </summary>
        Block3dModelsControl ModelControl
        {
            // GetComponent runs on every access, so the Block3dModelsControl must be on the same
            // GameObject as this component.
            get
            {
                return GetComponent<Block3dModelsControl>();
            }
        }

        public void SetBundleInfo()
        {
            // Amounts use the n0 format, which groups digits and shows no decimals under the
            // current culture; for example, 200000 shows as +200,000 in en-US. A BundleType that
            // is not listed here leaves the texts and the model unchanged.
            switch (BundleType)
            {
                case Enums.ShopBundles.Beginner:
                    TicketsText.text = "+" + 30.ToString("n0");
                    CoinsText.text = "+" + 30000.ToString("n0");
                    ModelControl.SetCarModelUI(ModelObj, "Street14", 0);
                    break;
                case Enums.ShopBundles.Amateur:
                    TicketsText.text = "+" + 30.ToString("n0");
                    CoinsText.text = "+" + 30000.ToString("n0");
                    ModelControl.SetCarModelUI(ModelObj, "Rally7", 0);
                    break;
                case Enums.ShopBundles.Pro:
                    TicketsText.text = "+" + 30.ToString("n0");
                    CoinsText.text = "+" + 200000.ToString("n0");
                    ModelControl.SetCarModelUI(ModelObj, "Street6", 0);
                    break;
                case Enums.ShopBundles.Legend:
                    TicketsText.text = "+" + 30.ToString("n0");
                    CoinsText.text = "+" + 350000.ToString("n0");
                    ModelControl.SetCarModelUI(ModelObj, "Race1", 0);
                    break;
            }
        }

        public void UpdateTimeLeft(TimeSpan timeLeft)
        {
            // Only a positive span is written and shown. A zero or negative span hides the text
            // and leaves its old value in place.
            if (timeLeft.TotalSeconds > 0)
            {
                TimeLeftText.text = Bellaria.Utilities.GetTimeHHMM(timeLeft);
                ShowTimeLeft(true);
            }
            else
            {
                ShowTimeLeft(false);
            }
        }

        public void ShowTimeLeft(bool open)
        {
            TimeLeftText.gameObject.SetActive(open);
        }
    }
}
