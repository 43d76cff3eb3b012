/*
 * Backs up player game data to the server and offers a one-time restore of it. A "TRUE"/"FALSE"
 * string in PlayerPrefs records whether a restore was done, so Restore asks the server only until
 * one is accepted. When the server returns data, the player chooses to apply it or delete it.
 * Applying stores the data and credentials and re-initializes the app; deleting re-enables the
 * settings restore button.
 */
using UnityEngine;
using System.Linq;
using Bellaria.Azure;
using Bellaria.Facebook;
using Bellaria.Localization;
using RaceCentral;
using RaceCentral.System;
using RaceCentral.Azure.Models;
using RaceCentral.UI;

public class BackupManager : MonoBehaviour
{
    private const string USER_ID = "USER_ID";
    private const string PASSWORD = "PASSWORD";
    private const string RESTORED = "RESTORED";

    public static bool Restored
    {
        // A missing key or any value other than "TRUE" reads as false.
        get
        { 
            if (PlayerPrefs.HasKey(RESTORED))
            {
                if (PlayerPrefs.GetString(RESTORED).Equals("TRUE"))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetString(RESTORED, "TRUE");
            }
            else
            {
                PlayerPrefs.SetString(RESTORED, "FALSE");
            }
        }
    }

    /// <summary>
    /// Backup playergame data to azure.
    /// </summary>
    public static void Backup()
    {
        // GetInt returns 0 for a missing key, so nothing is backed up until the tutorial tour flag
        // equals 1.
        if (PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE") == 1)
        {
            RaceCentralClient.DataApi.Backup(DataUtils.GetBackupData(), DataApiBackupCallback);
        }
    }

    /// <summary>
    /// Restore data from azure.
    /// </summary>
    public static void Restore()
    {
        if (!Restored)
        {
            RaceCentralClient.DataApi.Restore(DataApiRestoreCallback);
        }
    }

    public static void DataApiBackupCallback(Result<PlayerGameData> data)
    {
    }

    public static void DataApiRestoreCallback(Result<PlayerGameData> data)
    {
        // With no data on the server, no popup is shown.
        if (data.Data != null)
        {
            PopupManager.ShowConfirmation(BellariaLanguageManager.GetText("Popup.Restore.Header"),
                BellariaLanguageManager.GetText("Popup.Restore.Text"),
                PopupType.Question,
                () => RestoreDatasNotificationCallback(data.Data), () => RaceCentralClient.DataApi.Delete(DeleteOldDataCallback));
        }
    }

    public static void RestoreDatasNotificationCallback(PlayerGameData data)
    {
        // Set first so later Restore calls skip the server request.
        Restored = true;

        FindObjectOfType<SettingsTab>().RestoreButton.interactable = false;

        DataUtils.SetBackUpdata(data.DataString);
        PlayerPrefs.SetString(USER_ID, data.UserId);
        PlayerPrefs.SetString(PASSWORD, data.UserPassword);

        // Set playergameinfo
        MobileApp.Instance.TryInitialization();
        // A zero-valued transaction changes no stats but runs UpdateStats over the restored data.
        PlayerProgression.UpdateStats(new StatsTransaction(0, 0, 0, 0), StatsChangeType.Default, Item.Default);
    }

    public static void DeleteOldDataCallback(Result<string> result)
    {
        // Runs for any delete result.
        FindObjectOfType<SettingsTab>().RestoreButton.interactable = true;
    }
}
