/*
 * Static helpers that keep game state in PlayerPrefs. Player progress is stored as AES-encrypted
 * JSON under GAME_DATA, career and quest data as plain JSON under their own keys, and each editor
 * track under its slot number as the key. InitGame reads all three kinds of data into
 * PlayerProgression at start-up, and the Save methods write them back from it. Each Save method
 * does nothing when no GameManager instance exists. GetBackupData and SetBackUpdata export and
 * restore a smaller backup; the restore wipes the preferences and rebuilds them. Tutorial tour and
 * track data come from encrypted text assets rather than from preferences.
 */
using Bellaria.Security;
using Bellaria.Serialization;
using RaceCentral.Azure.Models;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace RaceCentral.System
{
    public class DataUtils
    {
        /// <summary>
        /// Loads player, quest and career data in that order and passes each to
        /// PlayerProgression.Load as returned. Any of them may be null: player or quest data when
        /// missing or unreadable, career data when it fails to parse. The client version keys are
        /// written last.
        /// </summary>
        public static void InitGame()
        {
            PlayerData paramData = LoadPlayerData<PlayerData>();
            PlayerProgression.Load(paramData);
            LocalQuestLogData questData = LoadQuestData();
            PlayerProgression.Load(questData);

            CareerData careerData = LoadCareerData();
            PlayerProgression.Load(careerData);

            PlayerPrefs.SetString("CLIENT_VERSION", "2.0.6");
            PlayerPrefs.SetInt("CLIENT_BUNDLE_VERSION_KEY", 3052);
        }

        /// <summary>
        /// Rebuilds a PlayerData from PlayerProgression, with cars sorted by Code. The tour, cup,
        /// rental, stats and win fields are written empty, because SaveCareerData stores those
        /// under CAREER_DATA instead.
        /// </summary>
        public static void SavePlayerData()
        {
            PlayerData updatedPlayertData = new PlayerData()
            {
                PurchasedCars = PlayerProgression.PurchasedCars.OrderBy(x => x.Code).ToList(),
                LastUsedCar = PlayerProgression.LastUsedCar,
                TrackeditorBlocks = PlayerProgression.TrackeditorBlocks,
                ActiveTourData = null,
                ActiveCupData = null,
                LeagueTrackPublish = PlayerProgression.LeagueTrackPublish,
                CarRentedEventId = null,
                TrackSlots = PlayerProgression.TrackSlots,
                BeatedBosses = PlayerProgression.BeatedBosses,
                Wins = 0,
                PlayerStats = null,
                WinsInRow = 0,
                LastNewsCount = PlayerProgression.LastNewsCount
            };

            string gameData = JSON.SerializeObject(updatedPlayertData);

            // Any exception in this block is caught and ignored.
            try
            {
                if (GameManager.instance != null)
                {
                    try
                    {
                        // LoadPlayerData and SetBackUpdata use the same AES arguments, so all
                        // three must change together.
                        string encryptedGameData = AES.Encrypt(gameData, "<aes-password>", null, null);
                        gameData = encryptedGameData;
                    }
                    catch (Exception e)
                    {
                        // If encryption fails, every preference is deleted, GAME_DATA is then
                        // written as null, and the client is soft-reset.
                        PlayerPrefs.DeleteAll();
                        gameData = null;
                        RaceCentralClient.Instance.SoftReset();
                    }

                    PlayerPrefs.SetString("GAME_DATA", gameData);
                    PlayerPrefs.Save();
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the backup as plain, unencrypted JSON. It holds the sorted cars, editor blocks,
        /// track slots, beaten bosses and the four bundle-shown flags, each flag defaulting to
        /// "FALSE" when never set. SetBackUpdata reads the same shape back.
        /// </summary>
        public static string GetBackupData()
        {
            BackupData updatedPlayertData = new BackupData()
            {
                PurchasedCars = PlayerProgression.PurchasedCars.OrderBy(x => x.Code).ToList(),

                TrackeditorBlocks = PlayerProgression.TrackeditorBlocks,

                TrackSlots = PlayerProgression.TrackSlots,

                BeatedBosses = PlayerProgression.BeatedBosses,
                BeginnerBundleShowed = PlayerPrefs.GetString("BEGINNER_BUNDLE_SHOWED", "FALSE"),
                AmateurBundleShowed = PlayerPrefs.GetString("AMATEUR_BUNDLE_SHOWED", "FALSE"),
                ProBundleShowed = PlayerPrefs.GetString("PRO_BUNDLE_SHOWED", "FALSE"),
                LegendBundleShowed = PlayerPrefs.GetString("LEGEND_BUNDLE_SHOWED", "FALSE")

            };

            string gameData = JSON.SerializeObject(updatedPlayertData);

            return gameData;
        }

        #region Editor Track Slots Handling

        /// <summary>
        /// Copies the GameManager grid arrays by reference into a new EditorMapData and stores its
        /// JSON under the slot number as the key; for example, slot 2 uses the key "2". IsNewTrack
        /// keeps its default of true in what is saved. Serialization errors are ignored.
        /// </summary>
        public static void SaveMapData(int paramSlot, bool paramIsReady, float paramTargetTime, bool paramIsLock = false, string paramMapId = null)
        {
            if (GameManager.instance != null)
            {
                EditorMapData MapData = new EditorMapData();
                MapData.TrackBlocks = GameManager.Track;
                MapData.TrackRotations = GameManager.Track_rotates;
                MapData.TrackTypes = GameManager.Track_Block_Type;
                MapData.TrackSpecials = GameManager.Track_Block_Special;
                MapData.isReadyToDrive = paramIsReady;
                MapData.TargetTime = paramTargetTime;
                MapData.Slot = paramSlot;
                MapData.MapId = paramMapId;
                try
                {
                    string gameData = JSON.SerializeObject(MapData);
                    PlayerPrefs.SetString(paramSlot.ToString(), gameData);
                    PlayerPrefs.Save();
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Returns null when the slot key is empty, holds two characters or fewer (such as "{}"),
        /// or fails to parse. ClearMap leaves an empty string behind, so a cleared slot reads back
        /// as null.
        /// </summary>
        public static EditorMapData LoadEditorMapData(int paramSlot)
        {
            EditorMapData paramData = null;
            try
            {
                string gameDataString = PlayerPrefs.GetString(paramSlot.ToString());
                if (!string.IsNullOrEmpty(gameDataString))
                {
                    if (gameDataString.Length > 2)
                    {
                        paramData = JSON.DeserializeObject<EditorMapData>(gameDataString);
                    }
                    
                }
            }
            catch (Exception e)
            {
                paramData = null;
            }
            return paramData;
        }

        #endregion

        /// <summary>
        /// Reads GAME_DATA and decrypts it. A decryption failure shows a fatal error and returns
        /// null, and a parse failure also returns null.
        /// </summary>
        public static T LoadPlayerData<T>() where T : class
        {
            T paramData = null;
            string gameDataString = PlayerPrefs.GetString("GAME_DATA", null);
            try
            {
                string decryptedData = AES.Decrypt(gameDataString, "<aes-password>", null, null);

                gameDataString = decryptedData;
            }
            catch (Exception e)
            {
                ErrorManager.ShowFatalError(e.Message);
                gameDataString = null;
            }
            try
            {
                if (!string.IsNullOrEmpty(gameDataString))
                {
                    // This uses Unity's JsonUtility, while the save paths use Bellaria JSON, so
                    // the saved shape must suit both serializers.
                    paramData = JsonUtility.FromJson<T>(gameDataString);
                }
            }
            catch (Exception e)
            {

            }
            return paramData;
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public static PlayerData MergeLoadData(PlayerData playerData)
        {
            return playerData;
        }

        /// <summary>
        /// All preferences are deleted first. ClearMaps then writes empty strings to slots 0 to 2,
        /// so those three keys exist again afterwards with empty values.
        /// </summary>
        public static void ClearAll()
        {
            ClearPlayerPrefs();
            ClearMaps();
        }

        public static void ClearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
        }

        public static void ClearMaps()
        {
            // Only slots 0, 1 and 2 are cleared.
            for (int i = 0; i < 3; i++)
            {
                ClearMap(i);
            }
        }

        public static void ClearMap(int slot)
        {
            PlayerPrefs.SetString(slot.ToString(), string.Empty);
            PlayerPrefs.Save();
        }

        public static void SaveQuestData(LocalQuestLogData paramData)
        {
            if (GameManager.instance != null)
            {
                // Copies the quest list, the tutorial flag, the last-received time and the reroll
                // flag into a fresh object, whose JSON is stored under QUEST_DATA.
                var data = new LocalQuestLogData
                 {
                     QuestDatas = paramData.QuestDatas,
                     TutorialQuestsSet = paramData.TutorialQuestsSet,
                     LastReceivedQuestDateTime = paramData.LastReceivedQuestDateTime,
                     DailyRerollDone = paramData.DailyRerollDone
                 };
                try
                {
                    string gameData = JSON.SerializeObject(data);
                    PlayerPrefs.SetString("QUEST_DATA", gameData);
                    PlayerPrefs.Save();
                }
                catch (Exception e)
                {
                }
            }
        }

        public static void SaveCareerData()
        {
            if (GameManager.instance != null)
            {
                // Play time is updated from Time.time before the snapshot is taken, so the saved
                // stats include the current session.
                PlayerProgression.CalculateCurrentPlayTime(Time.time);
                var data = new CareerData
                {
                    ActiveCupData = PlayerProgression.ActiveCup,
                    ActiveTourData = PlayerProgression.ActiveTour,
                    CarRentedEventId = PlayerProgression.CarRentedEventId,
                    PlayerStats = PlayerProgression.LocalPlayerStats,
                    Wins = PlayerProgression.Wins,
                    WinsInRow = PlayerProgression.WinsInRow,
                    BundleStartDateTime = PlayerProgression.BundleStartDateTime,
                    LastLoginBonus = PlayerProgression.LastLoginBonus

                };
                try
                {
                    string gameData = JSON.SerializeObject(data);
                    PlayerPrefs.SetString("CAREER_DATA", gameData);
                    PlayerPrefs.Save();
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Unlike the other loaders, this returns a new empty CareerData when nothing is stored,
        /// and returns null only when parsing fails.
        /// </summary>
        public static CareerData LoadCareerData()
        {
            CareerData paramData = new CareerData();
            try
            {
                string gameDataString = PlayerPrefs.GetString("CAREER_DATA");
                if (!string.IsNullOrEmpty(gameDataString))
                {
                    if (gameDataString.Length > 2)
                    {
                        paramData = JSON.DeserializeObject<CareerData>(gameDataString);
                    }
                }
            }
            catch (Exception e)
            {
                paramData = null;
            }
            return paramData;
        }

        /// <summary>
        /// Returns null when QUEST_DATA is missing, is two characters or shorter, or fails to
        /// parse.
        /// </summary>
        public static LocalQuestLogData LoadQuestData()
        {
            LocalQuestLogData paramData = null;
            try
            {
                string gameDataString = PlayerPrefs.GetString("QUEST_DATA");
                if (!string.IsNullOrEmpty(gameDataString))
                {
                    if (gameDataString.Length > 2)
                    {
                        paramData = JSON.DeserializeObject<LocalQuestLogData>(gameDataString);
                    }
                }
            }
            catch (Exception e)
            {
                paramData = null;
            }

            return paramData;
        }

        /// <summary>
        /// Loads the text asset "TutorialTourDatas/Tutorial" followed by the argument; for example,
        /// "A" becomes "TutorialTourDatas/TutorialA". It then decrypts and parses it. Nothing here
        /// catches a missing asset or a decrypt or parse failure, so the exception reaches the
        /// caller.
        /// </summary>
        public static ActiveTourData LoadCryptTourData(string paramTour)
        {
            ActiveTourData paramData = new ActiveTourData();

            var gameDataRes = Resources.Load<TextAsset>("TutorialTourDatas/Tutorial" + paramTour);
            var decryptedData = AES.Decrypt(gameDataRes.ToString(), "<aes-password>", null, null);
            paramData = JSON.DeserializeObject<ActiveTourData>(decryptedData);            
            return paramData;
        }

        /// <summary>
        /// Same steps as LoadCryptTourData, for the fixed asset "TutorialTourDatas/TutorialTrack".
        /// </summary>
        public static OfflineTutorialTrack LoadTutorialTrackData()
        {
            OfflineTutorialTrack paramData = new OfflineTutorialTrack();

            var gameDataRes = Resources.Load<TextAsset>("TutorialTourDatas/TutorialTrack");
            var decryptedData = AES.Decrypt(gameDataRes.ToString(), "<aes-password>", null, null);
            paramData = JSON.DeserializeObject<OfflineTutorialTrack>(decryptedData);
            return paramData;
        }

        /// <summary>
        /// Restores a backup produced by GetBackupData. An empty or too-short string leaves
        /// paramData null, so the Count check throws and the catch ends the call with nothing
        /// written. Every other exception is swallowed as well.
        /// </summary>
        public static void SetBackUpdata(string paramDataString)
        {
            BackupData paramData = null;
            try
            {
                string gameDataString = paramDataString;
                if (!string.IsNullOrEmpty(gameDataString))
                {
                    if (gameDataString.Length > 2)
                    {
                        paramData = JSON.DeserializeObject<BackupData>(gameDataString);
                    }
                }
                // The new save starts from defaults; only the backed-up lists are copied in, and
                // the first backed-up car becomes the last used car.
                PlayerData newData = new PlayerData();

                if (paramData.PurchasedCars.Count > 0)
                {
                    newData.LastUsedCar = paramData.PurchasedCars[0].Code;
                }
                
                newData.PurchasedCars = paramData.PurchasedCars;
                newData.TrackeditorBlocks = paramData.TrackeditorBlocks;
                newData.TrackSlots = paramData.TrackSlots;
                newData.BeatedBosses = paramData.BeatedBosses;

                gameDataString = JSON.SerializeObject(newData);

                // Without a GameManager, the parsed backup is discarded and nothing is written.
                if (GameManager.instance != null)
                {
                    string encryptedGameData = AES.Encrypt(gameDataString, "<aes-password>", null, null);

                    gameDataString = encryptedGameData;

                    // The five audio and display settings are read before DeleteAll, so they can
                    // be written back afterwards.
                    var sfxSetting = PlayerPrefs.GetString(Constants.SFX_ENABLED, "TRUE");
                    var musicSetting = PlayerPrefs.GetString(Constants.MUSIC_ENABLED, "TRUE");
                    var dashboardSetting = PlayerPrefs.GetString("DASHBOARD_ENABLED", "TRUE");
                    var arrowsSetting = PlayerPrefs.GetString("ARROWS_ENABLED", "TRUE");
                    var ghostSetting = PlayerPrefs.GetString("EVENT_GHOSTS_ENABLED", "TRUE");                    

                    // After every key is cleared, all tutorials are marked done and the services
                    // flag is set. Then the encrypted save is written, the kept settings are put
                    // back and the bundle flags are set from the backup.
                    PlayerPrefs.DeleteAll();
                    BackupManager.Restored = true;
                    PlayerPrefs.SetInt("TUTORIAL_STARTED", 1);
                    PlayerPrefs.SetInt("TUTORIAL_DONE", 1);
                    PlayerPrefs.SetInt("TUTORIAL_STAGE", 5);
                    PlayerPrefs.SetInt("TUTORIAL_TRACKEDITOR_DONE", 1);
                    PlayerPrefs.SetInt("KEY_TUTORIAL_MYTRACKS_DONE", 1);
                    PlayerPrefs.SetInt("KEY_TUTORIAL_TOUR_PROGRESS_DONE", 1);
                    PlayerPrefs.SetInt("KEY_TUTORIAL_GARAGE_DONE", 1);
                    PlayerPrefs.SetInt("TUTORIAL_STEP", 0);
                    PlayerPrefs.SetInt("TUTORIAL_SINGLE_STEP", 0);
                    PlayerPrefs.SetInt("ConnectedToServices", 1);
                    PlayerPrefs.SetString("GAME_DATA", gameDataString);
                    PlayerPrefs.SetInt("CLIENT_BUNDLE_VERSION_KEY", 3052);
                    PlayerPrefs.SetString(Constants.SFX_ENABLED, sfxSetting);
                    PlayerPrefs.SetString(Constants.MUSIC_ENABLED, musicSetting);
                    PlayerPrefs.SetString("DASHBOARD_ENABLED", dashboardSetting);
                    PlayerPrefs.SetString("ARROWS_ENABLED", arrowsSetting);
                    PlayerPrefs.SetString("EVENT_GHOSTS_ENABLED", ghostSetting);
                    PlayerPrefs.SetInt("KEY_A_TUTORIAL_TOUR_DONE", 1);
                    PlayerPrefs.SetInt("KEY_B_TUTORIAL_TOUR_DONE", 1);
                    PlayerPrefs.SetInt("KEY_C_TUTORIAL_TOUR_DONE", 1);
                    PlayerPrefs.SetString("BEGINNER_BUNDLE_SHOWED", paramData.BeginnerBundleShowed);
                    PlayerPrefs.SetString("AMATEUR_BUNDLE_SHOWED", paramData.AmateurBundleShowed);
                    PlayerPrefs.SetString("PRO_BUNDLE_SHOWED", paramData.ProBundleShowed);
                    PlayerPrefs.SetString("LEGEND_BUNDLE_SHOWED", paramData.LegendBundleShowed);
                    QuestManager.instance.ResetQuests(false);
                    PlayerPrefs.Save();
                    // After saving, the client is soft-reset and the player data just written is
                    // read back into PlayerProgression, so in-memory progress matches the restored
                    // save.
                    RaceCentralClient.Instance.SoftReset();
                    PlayerData paramDatas = LoadPlayerData<PlayerData>();
                    PlayerProgression.Load(paramDatas);
                }
            }
            catch (Exception e)
            {
                paramData = null;
            }
        }
    }
}
