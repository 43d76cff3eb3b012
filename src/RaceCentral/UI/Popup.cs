/*
 * Configures a popup's text, icon and height. SetInformation fills the header, body and icon
 * depending on the popup's Type. SetPopUpSize sets the height from a size enum while leaving the
 * width unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellaria;

namespace RaceCentral.UI
{
    public class Popup : MonoBehaviour
    {
        public Enums.Popup Type;
        public Image ActiveIcon;
        public Text TextField;
        public Text HeaderText;
        public GameObject NoButton;
        public GameObject YesButton;

        /// <summary>
        /// CupResult popups keep their header and body untouched. Other types update only the
        /// fields passed as non-null, and the header also needs HeaderText to be assigned. For any
        /// type, a null icon keeps the current sprite.
        /// </summary>
        public void SetInformation(string paramHeaderText, string text, Sprite iconSprite)
        {
            switch (Type)
            {
                case Enums.Popup.CupResult: break;
                default:
                    {
                        if (paramHeaderText != null && HeaderText != null) { HeaderText.text = paramHeaderText; }
                        if (text != null) { TextField.text = text; }
                        break;
                    }
            }

            if (iconSprite != null && ActiveIcon != null) { ActiveIcon.sprite = iconSprite; }
        }

        public void SetPopUpSize(Enums.Size paramSize)
        {
            // Changes only the height of this object's RectTransform and keeps the width. Large is
            // 200, Medium 120 and Small 80. Any other size leaves the height unchanged.
            RectTransform rLocal = this.gameObject.GetComponent<RectTransform>();

            switch (paramSize)
            {
                case Enums.Size.Large: rLocal.sizeDelta = new Vector2(rLocal.sizeDelta.x, 200.0f); break;
                case Enums.Size.Medium: rLocal.sizeDelta = new Vector2(rLocal.sizeDelta.x, 120.0f); break;
                case Enums.Size.Small: rLocal.sizeDelta = new Vector2(rLocal.sizeDelta.x, 80.0f); break;
            }
        }
    }
}
