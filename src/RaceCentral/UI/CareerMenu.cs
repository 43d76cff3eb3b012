using System;
using System.Linq;
using Bellaria.Azure;
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.UI
{
    /// <summary>
    /// The career screen: the map with one tab per game mode (tour, cup, event) and the dialogs
    /// opened on it. The tabs set themselves up when they are enabled.
    /// </summary>
    public class CareerMenu : BaseMenu
    {
        public Transform MapPanel;
        public CareerBaseTab[] Tabs;
        public BaseMenuDialog[] Dialogs;

        [Header("Boss Info")]
        public GameObject BossInfoDialog;
        public Image BossImage;
        public Text BossLineText;

        /// <summary>
        /// The tabs are closed with the menu, so that opening it again starts only the tab that
        /// Initialize chooses (an enabled tab sets itself up for its mode).
        /// </summary>
        private void OnDisable()
        {
            foreach (CareerBaseTab tab in Tabs)
                tab.gameObject.SetActive(false);
        }

        public T GetTab<T>() where T : class
        {
            return Tabs.OfType<T>().FirstOrDefault();
        }

        public T GetDialog<T>() where T : class
        {
            return Dialogs.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Closes the dialogs and shows the tab of the given mode only.
        /// </summary>
        public void Initialize(Enums.GameModes mode)
        {
            foreach (BaseMenuDialog dialog in Dialogs)
                dialog.gameObject.SetActive(false);
            BossInfoDialog.SetActive(false);

            switch (mode)
            {
                case Enums.GameModes.Cup:
                    ShowTab<CareerCupTab>();
                    break;
                case Enums.GameModes.Event:
                    ShowTab<CareerEventTab>();
                    break;
                default:
                    ShowTab<CareerTourTab>();
                    break;
            }
        }

        private void ShowTab<T>()
        {
            foreach (CareerBaseTab tab in Tabs)
            {
                if (!(tab is T))
                    tab.gameObject.SetActive(false);
            }
            foreach (CareerBaseTab tab in Tabs)
            {
                if (tab is T)
                    tab.gameObject.SetActive(true);
            }
        }

        public void OpenTourTab()
        {
            Initialize(Enums.GameModes.Tour);
        }

        public void OpenRaceInfoDialog(MapPreview mapPreview)
        {
            TourMapPreview tourMap = mapPreview as TourMapPreview;
            RaceInfoDialog dialog = GetDialog<RaceInfoDialog>();
            dialog.gameObject.SetActive(true);
            dialog.Initialize(mapPreview, tourMap != null && tourMap.TourMapType == TourMapType.Premium);
        }

        public void CloseRaceInfoDialog()
        {
            GetDialog<RaceInfoDialog>().gameObject.SetActive(false);
        }

        public void UnselectAllMapItems()
        {
            foreach (CareerBaseTab tab in Tabs)
                tab.UnselectMapMarkers();
        }

        public void OpenTourInfoDialog()
        {
            GetDialog<TourInfoDialog>().gameObject.SetActive(true);
        }

        public void OpenTourFinishDialog()
        {
            GetDialog<TourFinishDialog>().gameObject.SetActive(true);
        }

        public void CloseTourFinishDialog()
        {
            GetDialog<TourFinishDialog>().gameObject.SetActive(false);
        }

        public void OpenCupStandingsDialog()
        {
            GetDialog<CupStandingsDialog>().gameObject.SetActive(true);
        }

        public void CloseCupStandingsDialog()
        {
            GetDialog<CupStandingsDialog>().gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the selected boss with the line of the player's league (BossManager.ShowBossline).
        /// </summary>
        public void OpenBossInfoDialog()
        {
            BossImage.sprite = BossManager.Instance.GetSelectedBossSprite;
            BossLineText.text = BossManager.Instance.GetBossCurrentLine;
            BossInfoDialog.SetActive(true);
        }

        public void CloseBossInfoDialog()
        {
            BossInfoDialog.SetActive(false);
        }

        /// <summary>
        /// The cup preview is a pop-up of UIDialogManager; a join there answers to joinCallback.
        /// </summary>
        public void OpenCupPreviewDialog(CupPreview cup, Action<Result<string>> joinCallback)
        {
            CupPreviewDialog dialog = UIDialogManager.instance.GetDialog<CupPreviewDialog>();
            dialog.Initialize(cup, joinCallback);
            dialog.gameObject.SetActive(true);
            UIDialogManager.instance.MaskButton.SetActive(true);
        }

        public void CloseCupPreviewDialog()
        {
            UIDialogManager.instance.CloseCupPreview();
        }
    }
}
