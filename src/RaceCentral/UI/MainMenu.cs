using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The main menu: a navigation bar over its tabs (career, tracks, shop, ...), one shown at a time.
    /// </summary>
    public class MainMenu : BaseMenu
    {
        public BaseTab[] Tabs;
        public Button[] NavBarButtons;

        public T GetTab<T>() where T : class
        {
            return Tabs.OfType<T>().FirstOrDefault();
        }

        public void ToggleCareerTab()
        {
            ShowTab<CareerTab>();
        }

        public void ToggleTracksTab()
        {
            ShowTab<MenuTracksTab>();
            GetTab<MenuTracksTab>().Initialize(GameManager.UserId);
        }

        public void ToggleShopTab()
        {
            ShowTab<ShopTab>();
        }

        /// <summary>
        /// Makes every navigation button usable again (a tutorial step may have locked them).
        /// </summary>
        public void ResetNavBar()
        {
            foreach (Button button in NavBarButtons)
                button.interactable = true;
        }

        private void ShowTab<T>()
        {
            foreach (BaseTab tab in Tabs)
            {
                if (!(tab is T))
                    tab.gameObject.SetActive(false);
            }
            foreach (BaseTab tab in Tabs)
            {
                if (tab is T)
                    tab.gameObject.SetActive(true);
            }
        }
    }
}
