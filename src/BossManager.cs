/*
 * Holds the configured bosses and prepares a boss race for the one picked by the static
 * SelectedBossIndex. GetBossData either requests the boss map from the backend behind a transition
 * dialog, or, when the map is already initialized, copies its block types into GameManager and
 * opens the garage. StartBoss charges an optional ticket cost, loads the map's blocks, rotations
 * and types into GameManager's track arrays and switches to boss mode. Outside the tutorial it
 * then moves to the game scene.
 */
using System;
using UnityEngine;
using RaceCentral;
using Bellaria;
using static RaceCentral.Enums;
using RaceCentral.Azure.Models;
using RaceCentral.UI;

public class BossManager : MonoBehaviour
{
    private static BossManager _instance;

    public static BossManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BossManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Static, so the selection is shared by all instances.
    /// </summary>
    public static int SelectedBossIndex { get; set; }

    public Boss[] Bosses;

    /// <summary>
    /// Stored per boss. The setter closes the boss join dialog and toggles the garage only while
    /// the career menu shows in boss mode, which lets a map that arrives later continue the flow.
    /// </summary>
    public bool Initialized
    {
        get { return SelectedBoss.Initialized; }
        set
        {
            SelectedBoss.Initialized = value;
            if (GameManager.CurrentWindow == Window.CareerMenu && GameManager.CurrentGameMode == GameModes.Boss)
            {
                UIDialogManager.instance.CloseBossJoin();
                UIManager.instance.ToggleGaragePanel();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Every boss starts uninitialized, so its map is fetched again after this component
        // starts.
        for (int i = 0; i < Bosses.Length; i++)
        {
            Bosses[i].Initialized = false;
        }
    }

    public Boss SelectedBoss
    {
        get
        {
            // An index past the end falls back to the first boss.
            if (SelectedBossIndex < Bosses.Length)
            {
                return Bosses[SelectedBossIndex];
            }
            return Bosses[0];
        }
    }

    public int BossCount
    {
        get
        {
            return Bosses.Length;
        }
    }

    public Sprite GetSelectedBossSprite
    {
        get
        {
            return SelectedBoss.BossSprite;
        }
    }

    public Sprite GetSelectedBossNameSprite
    {
        get
        {
            return SelectedBoss.BossNameSprite;
        }
    }

    public string GetBossCurrentLine
    {
        get
        {
            // CurrentLeagueLevel picks the line; an out-of-range level gives "Error!".
            if (SelectedBoss.CurrentLeagueLevel < SelectedBoss.Lines.Length)
            {
                return SelectedBoss.Lines[SelectedBoss.CurrentLeagueLevel];
            }
            return "Error!";
        }
    }

    public void StartBoss(int ticketCost = 0, bool paramIsTutorial = false)
    {
            if (SelectedBoss != null)
            {
                if (ticketCost > 0)
                {
                    // The cost goes in as the negative second field, recorded as used currency for
                    // a retry item.
                    PlayerProgression.UpdateStats(new StatsTransaction(0, -ticketCost, 0, 0), StatsChangeType.UsedCurrency, RaceCentral.Azure.Models.Item.Retry);
                }

                SetUpBossRace();
                // In the tutorial the race is set up but the scene is not changed here.
                if (!paramIsTutorial)
                {
                    ChangeScene();
                }
            }
            else
            {
                Debug.Log("Boss is null!");
            }
    }

    private void SetUpBossRace()
    {
        GameManager.CurrentTrackId = SelectedBoss.BossMap.Id;
        GameManager.LapsInRace = SelectedBoss.BossMap.Laps;
        // Each map string is a comma-separated list of integers; each list needs at least as many
        // entries as the array it fills, or indexing or parsing throws.
        string[] blocks = Utilities.GetListFromCommaSeparated(SelectedBoss.BossMap.BlockCharacters);
        string[] rotations = Utilities.GetListFromCommaSeparated(SelectedBoss.BossMap.RotationCharacters);
        string[] types = Utilities.GetListFromCommaSeparated(SelectedBoss.BossMap.TypeCharacters);
        for (int i = 0; i < GameManager.Track.Length; i++)
        {
            GameManager.Track[i] = int.Parse(blocks[i]);
        }

        for (int i = 0; i < GameManager.Track_rotates.Length; i++)
        {
            GameManager.Track_rotates[i] = int.Parse(rotations[i]);
        }

        // This loop is bounded by the length of Track_rotates.
        for (int i = 0; i < GameManager.Track_rotates.Length; i++)
        {
            GameManager.Track_Block_Type[i] = int.Parse(types[i]);
        }
        GameManager.CurrentGameMode = GameModes.Boss;

        UIDialogManager.instance.ClosePlayerCard();
    }

    private void ChangeScene()
    {
        // Remembers the window being left before marking the game as in-race.
        GameManager.PreviousWindow = GameManager.CurrentWindow;
        GameManager.CurrentWindow = Window.InGame;
        GameManager.NextScene = Scene.GameScene;
        RaceCentral.UI.TransitionManager.instance.CloseScene();
        PopupManager.instance.CloseAllPopups();
    }

    public void ShowBossline(int paramLineIndex)
    {
        if (SelectedBoss.Lines.Length > paramLineIndex)
        {
            // paramLineIndex only gates the dialog; the line shown is chosen from the player's
            // current league.
            SelectedBoss.CurrentLeagueLevel = PlayerProgression.PlayerCurrentLeague;
            Debug.Log("bossi höpinää!");
            UIManager.instance.GetMenu<CareerMenu>().OpenBossInfoDialog();
        }
        else
        {
            Debug.Log("bossi höpinä null!");
        }
    }

    public void ShowBossRace()
    {
        Debug.Log("Näytä bossi esittely!");
        InGameUIManager.instance.RaceStartDialog.GetComponent<RaceStartUI>().BossStartPanel.GetComponent<BossStartPanel>().StartBossIntroduction();
    }

    public void BeatBoss(bool win)
    {
        BossBackendHandler.instance.SendBossBeated(win);
    }

    public void GetBossData(int index)
    {
        // Stores the index, then behaves like the parameterless GetBossData.
        SelectedBossIndex = index;
        if (!Initialized)
        {
            UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Boss);
            BossBackendHandler.instance.GetBossMap(SelectedBoss.MapId);
            
        }
        else
        {
            string[] types = Instance.SelectedBoss.BossMap.TypeCharacters.Split(',');
            for (int i = 0; i < GameManager.Track_Block_Type.Length; i++)
            {
                GameManager.Track_Block_Type[i] = int.Parse(types[i]);
            }
            UIDialogManager.instance.CloseBossJoin();
            UIManager.instance.ToggleGaragePanel();
        }
    }

    public void GetBossData()
    {
        // When not initialized, shows the boss transition and requests the map; otherwise only
        // block types are refreshed before the garage opens.
        if (!Initialized)
        {
            UIDialogManager.instance.ToggleTransition().Init(TransitionDialog.HeaderType.Boss);
            BossBackendHandler.instance.GetBossMap(SelectedBoss.MapId);

        }
        else
        {
            string[] types = Instance.SelectedBoss.BossMap.TypeCharacters.Split(',');
            for (int i = 0; i < GameManager.Track_Block_Type.Length; i++)
            {
                GameManager.Track_Block_Type[i] = int.Parse(types[i]);
            }
            UIDialogManager.instance.CloseBossJoin();
            UIManager.instance.ToggleGaragePanel();
        }
    }

    /// <summary>
    /// Matches on BossId rather than array position and returns the first boss when no id matches.
    /// </summary>
    public Boss GetBossWithIndex(int paramIndex)
    {
        for (int i = 0; i < Bosses.Length; i++)
        {
            if (Bosses[i].BossId == paramIndex)
            {
                return Bosses[i];
            }
        }
        return Bosses[0];
    }
}
