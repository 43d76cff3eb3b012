/*
 * A persistent UI manager sets which canvas elements show for the current navigation mode: the top
 * bar, its shop buttons and button mask, and the processing mask. The mode is static and is set
 * either directly or from the scene through ResetNavigationMode. Every change goes through
 * SetNavModeCanvasElements, which first clears the button mask and hides the processing mask
 * before applying the mode. It also listens to QuestManager.OnQuestCompletion from Start until
 * OnDestroy to open the quest completion panel.
 */
using RaceCentral.UI;
using UnityEngine;
using MenuNavigationModes = RaceCentral.Enums.MenuNavigationModes;
using Scene = RaceCentral.Enums.Scene;
using Window = RaceCentral.Enums.Window;

public class MenuNavigationUIManager : BaseUIManager {
    private static MenuNavigationUIManager _instance;

    public GameObject TopBar;

    public ShopProcessingMask ProcessingMask;

    public ProTipPanel ProTipPanel;

    public GameObject QuestCompletionPanel;

    /// <summary>
    /// Found once with FindObjectOfType and cached. It returns null if no such object exists in the
    /// loaded scenes.
    /// </summary>
    public static MenuNavigationUIManager instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<MenuNavigationUIManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Static, so the mode is shared and kept across scene loads.
    /// </summary>
    public static MenuNavigationModes CurrentNavMode {get; set;}

    private void Awake() {
        DontDestroyOnLoad(this.gameObject);
    }

    protected override void Start() {
        base.Start();
        QuestManager.OnQuestCompletion += PopQuestCompletionPanel;
    }

    /// <summary>
    /// Removing the handler stops the static event from calling into a destroyed manager.
    /// </summary>
    private void OnDestroy() {
        QuestManager.OnQuestCompletion -= PopQuestCompletionPanel;
    }

    public void ResetNavigationMode(Scene currentScene) {
        // Menu and track editor allow full navigation; game and track test scenes allow popups
        // only. Any other scene keeps the current mode but still reapplies the canvas state.
        switch (currentScene) {
            case Scene.MenuScene:
                CurrentNavMode = MenuNavigationModes.Full;
                break;
            case Scene.GameScene:
                CurrentNavMode = MenuNavigationModes.Popups;
                break;
            case Scene.TrackEditorScene:
                CurrentNavMode = MenuNavigationModes.Full;
                break;
            case Scene.TrackTestScene:
                CurrentNavMode = MenuNavigationModes.Popups;
                break;
            default:
                break;
        }
        SetNavModeCanvasElements(CurrentNavMode);
    }

    public void SetNavigationMode(MenuNavigationModes mode) {
        CurrentNavMode = mode;
        SetNavModeCanvasElements(CurrentNavMode);
    }

    private void SetNavModeCanvasElements(MenuNavigationModes mode) {
        // Resetting first means only PopupsAndCurrency ever leaves the top bar's buttons masked.
        TopBar.GetComponent<TopBarUI>().ToggleButtonsMask(false);
        if (ProcessingMask.gameObject.activeSelf) {
            ProcessingMask.gameObject.SetActive(false);
        }

        switch (mode) {
            case MenuNavigationModes.Full:
                // In full mode the top bar is hidden only while the start menu window is current.
                if (GameManager.CurrentWindow == Window.StartMenu) {
                    TopBar.SetActive(false);
                } else {
                    TopBar.SetActive(true);
                    TopBar.GetComponent<TopBarUI>().ToggleShopRedirectButtons(true);
                }
                break;
            case MenuNavigationModes.Popups:
                TopBar.SetActive(false);
                break;
            case MenuNavigationModes.PopupsAndCurrency:
                if (!TopBar.activeSelf) {
                    TopBar.SetActive(true);
                }
                TopBar.GetComponent<TopBarUI>().ToggleShopRedirectButtons(false);
                //Buttons inside the top bar should be disabled but not the topbar itself.
                TopBar.GetComponent<TopBarUI>().ToggleButtonsMask(true);
                
                break;
            default:
                break;
        }
    }

    public void ToggleProcessingMask(bool open) {
        ProcessingMask.gameObject.SetActive(open);
    }

    private void PopQuestCompletionPanel() {
        if (!QuestCompletionPanel.activeSelf) {
            QuestCompletionPanel.SetActive(true);
        }
    }

    /// <summary>
    /// On failure the mask stays open and is only told that processing failed.
    /// </summary>
    public void FinishProcessing(bool success) {
        if (success) {
            ProcessingMask.ProcessingFinished(true);
            ToggleProcessingMask(false);
        } else {
            ProcessingMask.ProcessingFinished(false);
        }
    }

}
