/*
 * End-to-end tests that drive the game's menus by calling their button handlers and then check
 * both what the UI shows and what the in-process server's store holds. `OtherPlayer` stands in for
 * extra accounts by posting to the server's REST API. Each step waits with `Online.Until` for
 * asynchronous replies, then reads `global::Server.Store` under its `Gate` lock. The tests share
 * one running game, so each one restores what it changed (Facebook test hooks, PlayerPrefs,
 * language, data folder) in a `finally` block for the tests that follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Bellaria.Azure;
using Bellaria.Facebook;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using RaceCentral.Azure.Models;
using RaceCentral.UI;
using UnityEngine;
using Xunit;
using static RaceCentral.Enums;

namespace Tests
{
    /// <summary>Another player of the server, registered and logged in through its REST API as a second device would.</summary>
    class OtherPlayer
    {
        /// <summary>
        /// Each player owns its own client, so the auth header added to it reaches only this
        /// player's calls.
        /// </summary>
        readonly HttpClient http = new HttpClient();
        public string Id;

        public OtherPlayer()
        {
            // A new Guid per instance gives every run a fresh account on the server.
            Id = Guid.NewGuid().ToString();
            // Register and login post the same JSON body.
            string auth = "{\"UserId\":\"" + Id + "\",\"Password\":\"pw\",\"IsMobile\":true}";
            Call("register/", auth);
            // The order matters: the token from login goes into the X-ZUMO-AUTH header, and only
            // after that can player/login be posted as this account.
            http.DefaultRequestHeaders.Add("X-ZUMO-AUTH", (string)Call("login/", auth)["AuthenticationToken"]);
            Call("player/login/", "{\"FirstItem\":\"FI\"}");
        }

        /// <summary>
        /// Posts the JSON body and blocks on `.Result` for the reply. A non-success status fails
        /// the test with the path and reply text. It returns a parsed object only when the text
        /// starts with "{"; an empty or non-object reply gives null.
        /// </summary>
        public JObject Call(string path, string body)
        {
            HttpResponseMessage reply = http.PostAsync(MobileApp.CurrentServerAddress + "api/" + path, new StringContent(body, Encoding.UTF8, "application/json")).Result;
            string text = reply.Content.ReadAsStringAsync().Result;
            Assert.True(reply.IsSuccessStatusCode, path + ": " + text);
            return text.StartsWith("{") ? JObject.Parse(text) : null;
        }
    }

    /// <summary>Past the licence gate, the restored install logs in with the account the backup brought (MobileApp's login after TryInitialization).</summary>
    public class RestoredLogin : MobileApp
    {
        /// <summary>
        /// The credentials come from `LoadCredentials`, so the login uses whatever account the
        /// current PlayerPrefs folder holds, for example one just restored from a backup.
        /// </summary>
        public void LogIn() { Post<AuthRequest, MobileAppUser>("login/", LoadCredentials(), OnLoginCallback); }
    }

    public class SocialTests
    {
        /// <summary>In the menu, past the start menu's "tap to continue" (which hands out the quests and opens the main menu).</summary>
        static void InMainMenu()
        {
            Online.InMenu();
            // A quest log that already exists means an earlier test in this process already tapped
            // through, so the tap is skipped.
            if (QuestManager.ActiveQuestLog == null)
            {
                Online.Until(() => UnityEngine.Object.FindObjectOfType<StartManager>().IsReady, 10, "the menu's loading");
                UIManager.instance.ToggleGameStartingState();
            }
        }

        static T Tab<T>() where T : BaseTab { return UIManager.instance.GetMenu<MainMenu>().GetTab<T>(); }

        /// <summary>
        /// Returns the first stored team with that name, or null when none is left. The lock keeps
        /// the lookup from racing the server's own changes to the store.
        /// </summary>
        static global::Server.Team StoredTeam(string name) { lock (global::Server.Store.Gate) return global::Server.Store.Teams.Values.FirstOrDefault(t => t.D.Name == name); }

        [Fact]
        public void TeamsAreFoundJoinedLeftRankedCreatedAndRunByTheirAdmin()
        {
            InMainMenu();
            Online.Until(() => SignalR.IsConnected, 15, "the hub, which brings the player's new team role");
            // `TickCount % 100000` makes the names differ between runs, because the search below
            // waits for exactly one result.
            string other = "Rivals" + Environment.TickCount % 100000, mine = "Mine" + Environment.TickCount % 100000;
            // This team is created by another account, so the player can search for it and join
            // it.
            new OtherPlayer().Call("team/", "{\"Name\":\"" + other + "\",\"Visibility\":0,\"AvatarCode\":\"t1\"}");
            UIManager.instance.ToggleMainMenu(MenuTabTypes.Clan);
            TeamTab tab = Tab<TeamTab>();
            tab.gameObject.SetActive(true);
            // One short engine step lets the newly activated tab set itself up before its buttons
            // are used.
            Engine.Run(0.1f);

            // Search, open the found team's dialog and join it.
            tab.TeamSearchButton.onClick.Invoke();
            tab.TeamSearchTab.SearchInputField.text = other;
            tab.TeamSearchTab.SearchButton.onClick.Invoke();
            Online.Until(() => tab.TeamSearchTab.TeamList.Items.Count == 1, 5, "the search result");
            TeamDataItem found = (TeamDataItem)tab.TeamSearchTab.TeamList.Items[0];
            Assert.Equal(other, found.NameText.text);
            found.OnItemClicked();
            TeamDialog dialog = UIDialogManager.instance.GetDialog<TeamDialog>();
            Online.Until(() => dialog.ButtonJoin.gameObject.activeSelf, 5, "the team dialog");
            Assert.Equal("Join", dialog.ButtonJoin.GetComponentInChildren<UnityEngine.UI.Text>().text);
            dialog.btnJoinClick();
            // Both conditions are needed: the client must have the team data and the dialog must
            // have hidden its Join button.
            Online.Until(() => RaceCentralClient.CurrentPlayer.TeamData != null && !dialog.ButtonJoin.gameObject.activeSelf, 5, "the join");
            // Two members: the other player who created the team, plus this player.
            Assert.Equal(2, StoredTeam(other).Members.Count);

            // The team view lists both members; leaving takes the player out.
            UIDialogManager.instance.CloseTeamDialog();
            tab.TeamEditButton.onClick.Invoke();
            Online.Until(() => tab.TeamViewTab.LeaveButton.activeSelf, 5, "the team view");
            Assert.Equal(other, tab.TeamViewTab.TeamContainerHeader.TeamNameText.text);
            Assert.Equal(2, tab.TeamViewTab.ListTeamMembers.Items.Count);
            tab.TeamViewTab.btnLeaveTeamClick();
            Online.Until(() => tab.TeamEditTab.gameObject.activeSelf, 5, "the leave");
            // Only the team's creator is left.
            Assert.Single(StoredTeam(other).Members);

            // Rankings list the stored teams.
            tab.TeamRankingsButton.onClick.Invoke();
            Online.Until(() => tab.TeamRankingsTab.ListTeamRanking.Items.Count > 0, 5, "the rankings");
            Assert.Contains(tab.TeamRankingsTab.ListTeamRanking.Items, i => ((TeamDataItem)i).NameText.text == other);

            // Create an invite-only team; two players ask to join; one is accepted, promoted and kicked, the other declined.
            tab.TeamEditButton.onClick.Invoke();
            tab.TeamEditTab.TeamNameInputField.text = mine;
            tab.TeamEditTab.TeamTypeSelector.InviteToggle.isOn = true;
            tab.TeamEditTab.btnCreateTeamClick();
            Online.Until(() => tab.TeamViewTab.gameObject.activeSelf && tab.TeamViewTab.TeamContainerHeader.TeamNameText.text == mine, 5, "the created team");
            string teamId = StoredTeam(mine).D.Id;
            // The invite-only toggle is stored as visibility 1; the searchable team above was
            // posted with 0.
            Assert.Equal(1, StoredTeam(mine).D.Visibility);
            // These two join requests go through the REST API as team/join with the team id and
            // the requesting player's id.
            OtherPlayer accepted = new OtherPlayer(), declined = new OtherPlayer();
            foreach (OtherPlayer p in new[] { accepted, declined })
                p.Call("team/join/", "{\"FirstItem\":\"" + teamId + "\",\"SecondItem\":\"" + p.Id + "\"}");
            // The Creator role reaches the client through the hub, which is why the test waited
            // for `SignalR` above.
            Online.Until(() => RaceCentralClient.CurrentPlayer.TeamRole == TeamRole.Creator, 5, "the creator role");
            // Switching to rankings and back to the team view reloads the member list, so the
            // pending requests show up.
            tab.TeamRankingsButton.onClick.Invoke();
            tab.TeamEditButton.onClick.Invoke();
            // Three rows: the creator and the two requests.
            Online.Until(() => tab.TeamViewTab.ListTeamMembers.Items.Count == 3, 5, "the join requests");
            // Rows are matched by the nickname the server stored for each player. The `i &&` uses
            // Unity's object truth test to skip rows that have already been destroyed.
            Func<OtherPlayer, TeamMemberItem> row = p => tab.TeamViewTab.ListTeamMembers.Items.OfType<TeamMemberItem>().First(i => i && i.NameText.text == NickOf(p.Id));
            TeamMemberItem a = row(accepted);
            // A pending request offers Accept and Decline but not Kick.
            Assert.True(a.AcceptButton.activeSelf && a.DeclineButton.activeSelf && !a.KickButton.activeSelf);
            a.OnAcceptButtonClicked();
            Online.Until(() => a.RoleText.text == "Normal" && a.PromoteButton.activeSelf, 5, "the accept");
            a.OnPromoteButtonClicked();
            Online.Until(() => a.RoleText.text == "Administrator", 5, "the promotion");
            // The server stores an administrator's role as 1.
            Assert.Equal(1, StoredRole(mine, accepted.Id));
            a.OnKickButtonClicked();
            row(declined).OnDeclineButtonClicked();
            Online.Until(() => StoredTeam(mine).Members.Count == 1, 5, "the kick and the decline");
            // Destroyed rows can stay in `Items` for a moment, so only live rows are counted.
            Online.Until(() => tab.TeamViewTab.ListTeamMembers.Items.Count(i => i) == 1, 2, "the rows removed");

            // The creator leaves after confirming; the team is gone.
            tab.TeamViewTab.btnLeaveTeamClick();
            // Leaving as creator asks for confirmation, and the popup is answered yes.
            PopupManager.instance.HandleButtons(true);
            Online.Until(() => tab.TeamEditTab.gameObject.activeSelf, 5, "the creator's leave");
            // After its creator leaves, the team is gone from the store.
            Assert.Null(StoredTeam(mine));
            tab.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds a user in the shape the Facebook stub returns: id, first_name and
        /// picture.data.url. The picture URL points at the test server's api/test, so loading the
        /// picture stays on that server.
        /// </summary>
        static Dictionary<string, object> FacebookUser(string id, string name)
        {
            var picture = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", MobileApp.CurrentServerAddress + "api/test" } } } };
            return new Dictionary<string, object> { { "id", id }, { "first_name", name }, { "picture", picture } };
        }

        static string StoredFacebookId(string id) { lock (global::Server.Store.Gate) return global::Server.Store.PlayerOf(id).P.FacebookId; }

        [Fact]
        public void FacebookConnectSendsTheIdMapsTheFriendsAndDisconnectClearsIt()
        {
            InMainMenu();
            OtherPlayer friend = new OtherPlayer();
            string me = RaceCentralClient.CurrentPlayer.Id;
            // The friend's account stores a Facebook id, so the server can map the Facebook friend
            // "fb-<id>" back to this player.
            friend.Call("player/", "{\"Id\":\"" + friend.Id + "\",\"FacebookId\":\"fb-" + friend.Id + "\"}");
            FB.TestUser = FacebookUser("fb-" + me, "Me");
            // The stranger has no account. `FacebookUtil.Friends` keeps both Facebook friends
            // (count 2), while `RaceCentralClient.Friends` should gain only the mapped one.
            FB.TestFriends = new List<object> { FacebookUser("fb-" + friend.Id, "Friend"), FacebookUser("fb-stranger", "Stranger") };
            FacebookConnect button = UnityEngine.Object.FindObjectOfType<FacebookConnect>();
            try
            {
                button.OnPressed();
                Online.Until(() => RaceCentralClient.Friends.Contains(friend.Id) && StoredFacebookId(me) == "fb-" + me, 5, "the Facebook id sent and the friends mapped");
                Assert.Equal("Disconnect", button.StateText.text);
                Assert.Equal(2, FacebookUtil.Friends.Count);

                // The same button toggles: a second press disconnects and clears the stored
                // Facebook id.
                button.OnPressed();
                Online.Until(() => StoredFacebookId(me) == null, 5, "the Facebook id cleared");
                Assert.Equal("Connect", button.StateText.text);
                Assert.False(FacebookUtil.Connected);
                Assert.Empty(FacebookUtil.Friends);
            }
            finally
            {
                // Resets the stub's user and friends so later tests start unconnected.
                FB.TestUser = null;
                FB.TestFriends = new List<object>();
            }
        }

        static string TapToContinue() { return UIManager.instance.GetMenu<StartMenu>().TextTapToContinue.text; }

        /// <summary>
        /// Reads the current music event's FMOD playback state, which the asserts compare against
        /// PLAYING and STOPPED.
        /// </summary>
        static FMOD.Studio.PLAYBACK_STATE Music() { FMOD.Studio.PLAYBACK_STATE state; SoundManager.currentMusic.getPlaybackState(out state); return state; }

        [Fact]
        public void SoundMusicDisplayAndLanguageSettingsAreSavedAndApplied()
        {
            InMainMenu();
            SettingsTab settings = Tab<SettingsTab>();
            settings.gameObject.SetActive(true);
            // Precondition: sound, music and playing music all start enabled, as restored by this
            // test's `finally`.
            Assert.True(SoundManager.SFXEnabled && SoundManager.MusicEnabled);
            Assert.Equal(FMOD.Studio.PLAYBACK_STATE.PLAYING, Music());
            try
            {
                settings.ToggleSound();
                settings.ToggleMusic();
                // Each toggle writes "FALSE" to its PlayerPrefs key right away, and music off
                // stops the playing event.
                Assert.Equal("FALSE", PlayerPrefs.GetString("SFX_ENABLED"));
                Assert.Equal("FALSE", PlayerPrefs.GetString("MUSIC_ENABLED"));
                Assert.Equal(FMOD.Studio.PLAYBACK_STATE.STOPPED, Music());

                settings.btnAdvancedClick();
                AdvancedSettingsDialog advanced = UIDialogManager.instance.GetDialog<AdvancedSettingsDialog>();
                Assert.True(advanced.gameObject.activeInHierarchy);
                advanced.OnDashboardToggled(false);
                advanced.OnArrowsToggled(false);
                Assert.Equal("FALSE", PlayerPrefs.GetString(UIManager.DASHBOARD_ENABLED));
                Assert.Equal("FALSE", PlayerPrefs.GetString(UIManager.ARROWS_ENABLED));
                // Checked first in English, so the change to Finnish below is seen to update the
                // open menu at once.
                Assert.Equal("Tap to continue", TapToContinue());
                advanced.OnLanguageSelected("fi");
                Assert.Equal("fi", PlayerPrefs.GetString("LANGUAGE"));
                Assert.Equal("Jäsenet", Bellaria.Localization.BellariaLanguageManager.GetText("Common.Members"));
                Assert.Equal("Napauta jatkaaksesi", TapToContinue());
                UIDialogManager.instance.CloseAllDialogs();

                // The menu loaded anew reads them back: no music, no dashboard.
                GameManager.LoadScene(Scene.MenuScene);
                Online.Until(() => UIManager.instance != null && SoundManager.currentMusic != null, 10, "the menu reloaded");
                Engine.Run(0.5f);
                Assert.False(SoundManager.SFXEnabled || SoundManager.MusicEnabled || UIManager.DashboardEnabled || UIManager.ArrowsEnabled);
                Assert.NotEqual(FMOD.Studio.PLAYBACK_STATE.PLAYING, Music());
                Assert.Equal("Napauta jatkaaksesi", TapToContinue());
            }
            finally
            {
                Bellaria.Localization.BellariaLanguageManager.ChangeLanguage("en");
                // Puts every changed key and static flag back to "TRUE"/true and the language back
                // to "en" for the tests that follow.
                foreach (string key in new[] { "SFX_ENABLED", "MUSIC_ENABLED", UIManager.DASHBOARD_ENABLED, UIManager.ARROWS_ENABLED }) PlayerPrefs.SetString(key, "TRUE");
                SoundManager.SFXEnabled = SoundManager.MusicEnabled = UIManager.DashboardEnabled = UIManager.ArrowsEnabled = true;
            }
        }

        /// <summary>
        /// Counts the server's stored backups for the logged-in player.
        /// </summary>
        static int Backups() { lock (global::Server.Store.Gate) return global::Server.Store.Backups.Count(b => b.UserId == RaceCentralClient.CurrentPlayer.Id); }

        /// <summary>Another install of the game on this machine: its own, empty PlayerPrefs folder.</summary>
        static void FreshInstall()
        {
            // A random folder under the temp directory's game-tests. Pointing `persistentDataPath`
            // at it makes later PlayerPrefs reads and writes see an empty install.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
        }

        /// <summary>The tour finish dialog's button ends the tour (posted after the transition) and backs the player's data up.</summary>
        static void FinishTour()
        {
            UIManager.instance.ToggleCareerMenu(GameModes.Tour);
            Online.Until(() => PlayerProgression.ActiveTour != null, 20, "the tour set");
            // Keeps the current tour so the wait below can tell when a new tour object has
            // replaced it.
            var tour = PlayerProgression.ActiveTour;
            UIManager.instance.GetMenu<CareerMenu>().OpenTourFinishDialog();
            UnityEngine.Object.FindObjectOfType<TourFinishDialog>().OnFinishTourButtonClicked();
            // A changed `ActiveTour` reference means the finish was posted after the transition.
            Online.Until(() => PlayerProgression.ActiveTour != tour, 10, "the finished tour posted");
        }

        [Fact]
        public void BackupIsRestoredOnAnotherInstallOrDeletedWhenDeclined()
        {
            InMainMenu();
            // The original install's folder is kept so it can be restored, both midway through and
            // in the `finally` block.
            string install = Application.persistentDataPath, me = RaceCentralClient.CurrentPlayer.Id;
            // The Facebook connection comes first; the "fb-backup-" prefix keeps this id apart
            // from the other Facebook test's id.
            FB.TestUser = FacebookUser("fb-backup-" + me, "Me");
            UnityEngine.Object.FindObjectOfType<FacebookConnect>().OnPressed();
            Online.Until(() => FacebookUtil.Connected && RaceCentralClient.CurrentPlayer.FacebookId != null, 5, "the Facebook connection");
            SettingsTab settings = Tab<SettingsTab>();
            settings.gameObject.SetActive(true);
            // A snapshot of the progression taken before the backup, compared later with what the
            // restore writes.
            string[] cars = PlayerProgression.PurchasedCars.Select(c => c.Code).OrderBy(c => c).ToArray();
            int blocks = PlayerProgression.TrackeditorBlocks.Count, slots = PlayerProgression.TrackSlots.Count, bosses = PlayerProgression.BeatedBosses.Count;
            Assert.NotEmpty(cars);
            try
            {
                FinishTour();
                Online.Until(() => Backups() == 1, 5, "the backup");

                // Another install declines the restore: the backup is deleted.
                FreshInstall();
                settings.OnRestoreButtonClicked();
                Online.Until(() => PopupManager.instance.IsPopUpOpen, 5, "the restore question");
                PopupManager.instance.HandleButtons(false);
                Online.Until(() => Backups() == 0, 5, "the backup deleted");
                // After a declined restore, the button stays usable.
                Assert.True(settings.RestoreButton.interactable);

                // Backed up again; a third install accepts: its PlayerPrefs hold the backed-up data and account.
                Application.persistentDataPath = install;
                FinishTour();
                Online.Until(() => Backups() == 1, 5, "the second backup");
                FreshInstall();
                settings.OnRestoreButtonClicked();
                Online.Until(() => PopupManager.instance.IsPopUpOpen, 5, "the restore question");
                PopupManager.instance.HandleButtons(true);
                // Accepting reloads the menu. The restored USER_ID in the fresh folder's
                // PlayerPrefs shows that the account came with the backup.
                Online.Until(() => UIManager.instance != null && PlayerPrefs.GetString("USER_ID") == me, 10, "the restore and the menu reloaded");
                Assert.Equal("TRUE", PlayerPrefs.GetString("RESTORED"));
                Assert.Equal(1, PlayerPrefs.GetInt("KEY_C_TUTORIAL_TOUR_DONE"));
                PlayerData restored = RaceCentral.System.DataUtils.LoadPlayerData<PlayerData>();
                Assert.Equal(cars, restored.PurchasedCars.Select(c => c.Code).OrderBy(c => c).ToArray());
                Assert.Equal(blocks, restored.TrackeditorBlocks.Count);
                Assert.Equal(slots, restored.TrackSlots.Count);
                Assert.Equal(bosses, restored.BeatedBosses.Count);
                // A separate `RestoredLogin` component logs in with the credentials now held in
                // the restored PlayerPrefs.
                new GameObject("RestoredLogin").AddComponent<RestoredLogin>().LogIn();
                Online.Until(() => SignalR.IsConnected && RaceCentralClient.CurrentPlayer.Id == me, 15, "the restored account logged in");
            }
            finally
            {
                // Returns to the original install and disconnects Facebook so later tests find the
                // same state this one started from.
                Application.persistentDataPath = install;
                FacebookUtil.Logout();
                FB.TestUser = null;
            }
        }

        /// <summary>
        /// Returns null when the player is not a member of the named team, otherwise that member's
        /// stored role number.
        /// </summary>
        static int? StoredRole(string team, string id) { var m = StoredTeam(team).Members.FirstOrDefault(x => x.Player.Id == id); return m == null ? (int?)null : m.TeamRole; }

        static string NickOf(string id) { lock (global::Server.Store.Gate) return global::Server.Store.PlayerOf(id).P.Nickname; }
    }
}
