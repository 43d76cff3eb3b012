/*
 * Tests for the track editor and the player's track slots, driven through the editor's and menus'
 * own handlers. `OpenEditor` and `Place` open the editor for a slot and put a piece with a given
 * rotation on a grid cell. The first test builds the `Loop` table by hand, including buying a
 * piece it lacks, and checks that leaving the editor saves the draft. `Published` writes a
 * finished track straight into the server store, so the second test can check the income shown and
 * claimed and race both its own track and another player's.
 */
using System;
using RaceCentral;
using RaceCentral.System;
using RaceCentral.Trackeditor;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TrackEditorTests
    {
        // A closed 3x2 loop in the grid (cell = row * 14 + column; block; rotation): corners, the start line, a straight.
        // The player owns one corner piece 4 (BaseData): the second one is bought where it is placed.
        static readonly int[,] Loop = { { 45, 4, 1 }, { 46, 2, 0 }, { 47, 4, 0 }, { 61, 3, 3 }, { 60, 1, 1 }, { 59, 3, 2 } };

        static MyTrackSlot OwnSlot(int slot)
        {
            UIManager.instance.ToggleMyTracks();
            MyTrackSlot own = UIManager.instance.GetMenu<MainMenu>().GetTab<MenuTracksTab>().SlotContainer.GetComponentsInChildren<MyTrackSlot>()[slot];
            // A slot shown before keeps what it loaded then: it is refreshed as after a claim.
            own.Refresh(slot);
            Online.Until(() => own.HeaderContainer.activeSelf, 10, "the slot's track");
            return own;
        }

        internal static TrackEditorManager OpenEditor(int slot)
        {
            Online.InMenu();
            MyTrackSlot own = OwnSlot(slot);
            own.UI_OnBuildButtonUiClicked();
            if (PopupManager.instance.IsPopUpOpen) PopupManager.instance.HandleButtons(true);
            // The grid cell objects are named "Grid/<cell>", so finding cell 45 means the grid has
            // been built.
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.TrackEditorScene && GameObject.Find("Grid/" + 45) != null, 10, "the track editor");
            // Half a second of engine time lets the editor finish setting up before pieces are
            // placed.
            Engine.Run(0.5f);
            return TrackEditorManager.instance;
        }

        // What the bar and the grid do: a tap on a bar piece selects it (a second tap turns it), a tap on a cell places it.
        internal static void Place(TrackEditorManager editor, int cell, int block, int rotation)
        {
            editor.rotateBlock(block);
            while (editor.trackBlocksValuesAsphalt[block].getRotate() != rotation) editor.rotateBlock(block);
            editor.GridSlotButton(cell);
        }

        /// <summary>A track published on the server some hours ago (its income building up since): the given loop.</summary>
        static global::Server.MapData Published(string creator, int slot, double hoursAgo)
        {
            // 196 cells is the 14 x 14 grid. Every cell starts as block 18, which is what the
            // editor's eraser leaves in a cell, and the `Loop` rows then overwrite their cells.
            // For example, the row {61, 3, 3} puts block 3 with rotation 3 at row 4, column 5.
            int[] blocks = new int[196], zeros = new int[196];
            for (int i = 0; i < blocks.Length; i++) blocks[i] = 18;
            for (int i = 0; i < Loop.GetLength(0); i++) blocks[Loop[i, 0]] = Loop[i, 1];
            int[] rotations = (int[])zeros.Clone();
            for (int i = 0; i < Loop.GetLength(0); i++) rotations[Loop[i, 0]] = Loop[i, 2];
            global::Server.MapData map = new global::Server.MapData
            {
                Id = global::Server.Store.NewId(), Name = "Loop", Laps = 3, TargetTime = 30, BlockCharacters = string.Join(",", blocks),
                RotationCharacters = string.Join(",", rotations), TypeCharacters = string.Join(",", zeros), DecorationCharacters = string.Join(",", zeros)
            };
            // Published and last claimed are both set hoursAgo in the past, so the income shown
            // has built up over that time.
            DateTime then = DateTime.UtcNow.AddHours(-hoursAgo);
            global::Server.Store.Maps[map.Id] = new global::Server.MapState { Map = map, CreatorId = creator, Slot = slot, Listed = true, LastClaimed = then, Published = then };
            return map;
        }

        static void RaceFromGarage(string mapId)
        {
            Online.Until(() => GameManager.CurrentWindow == Enums.Window.GarageMenu, 5, "the garage");
            UIManager.instance.StartGame();
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.GameScene && TrackManager.instance != null && TrackManager.instance.CheckPoints.Count > 0, 20, "the track's race");
            Assert.Equal(Enums.GameModes.MyTracks, GameManager.CurrentGameMode);
            Assert.Equal(mapId, GameManager.CurrentTrackId);
            Assert.Equal(2, GameManager.Track[46]);
            Online.InMenu();
        }

        /// <summary>
        /// The Test Track button is found by name, and it is interactable only while the track
        /// forms a closed loop.
        /// </summary>
        internal static bool TestButton { get { return GameObject.Find("Test Track Button").GetComponent<Button>().interactable; } }

        [Fact]
        public void PiecesArePlacedBoughtTurnedAndErasedOnlyAClosedLoopIsReadyAndLeavingSavesTheDraft()
        {
            TrackEditorManager editor = OpenEditor(0);
            // Clears pieces left in slot 0 by an earlier run, so the placements start from an
            // empty grid.
            if (Array.Exists(editor.track, b => b != 18)) editor.ResetTrack();
            int coins = PlayerProgression.Coins, stored = global::Server.Store.PlayerOf(GameManager.UserId).P.Coins;
            for (int i = 0; i < Loop.GetLength(0); i++)
            {
                Place(editor, Loop[i, 0], Loop[i, 1], i == 4 ? 1 : Loop[i, 2]);
                // Only the third row, the second corner at cell 47, needs buying. Placing it opens
                // the buy menu and leaves the cell empty (18) until the purchase.
                if (i != 2) continue;
                Assert.True(TrackEditorUIManager.instance.BuyTrackpieceMenu.gameObject.activeSelf);
                Assert.Equal(18, editor.track[47]);
                TrackEditorUIManager.instance.BuyTrackpieceMenu.UI_BuyButtonClicked();
                Assert.Equal(4, editor.track[47]);
            }
            int price = Constants.AsphaltBlockPrice[4];
            // Local coins drop by the piece's price at once; the server's copy follows later
            // through updatestats.
            Assert.Equal(coins - price, PlayerProgression.Coins);
            Online.Until(() => global::Server.Store.PlayerOf(GameManager.UserId).P.Coins == stored - price, 5, "updatestats");
            Assert.False(TestButton);
            // Tapping a cell that is already filled turns its piece: cell 60 goes from rotation 1
            // to 2, which closes the loop.
            editor.GridSlotButton(60);
            Assert.Equal(2, editor.track_rotate[60]);
            Assert.True(TestButton);

            // The eraser is toggled on, empties cell 47 (which opens the loop again) and is
            // toggled off. Block 3 with rotation 0 then closes the loop once more.
            editor.setEraserMode();
            editor.GridSlotButton(47);
            Assert.Equal(18, editor.track[47]);
            Assert.False(TestButton);
            editor.setEraserMode();
            Place(editor, 47, 3, 0);
            Assert.True(TestButton);

            TrackEditorUIManager.instance.BackToMenuButton();
            Online.Until(() => GameManager.CurrentScene == Enums.Scene.MenuScene && UIManager.instance != null, 10, "the menu");
            // One second of engine time after the menu loads gives the draft's save time to finish
            // before it is read back.
            Engine.Run(1);
            EditorMapData draft = DataUtils.LoadEditorMapData(0);
            Assert.True(draft.isReadyToDrive);
            Assert.Equal(2, draft.TrackBlocks[46]);
            // A saved draft that is ready to drive is still shown as not released in its slot.
            Assert.Equal(PublicTrackSlot.SlotType.NotReleased, OwnSlot(0).CurrentSlotType);
        }

        [Fact]
        public void SlotsShowTheServersTracksIncomeIsClaimedAndOwnAndOthersTracksAreRaced()
        {
            Online.InMenu();
            // Two hours ago, this player published in slot 2 and "another player" published in
            // slot 0.
            global::Server.MapData own = Published(GameManager.UserId, 2, 2), others = Published("another player", 0, 2);
            MyTrackSlot slot = OwnSlot(2);
            Assert.Equal(PublicTrackSlot.SlotType.Published, slot.CurrentSlotType);
            // Two hours at the per-hour rate; the text shows this income over the slot's maximum.
            int income = 2 * global::Server.Catalogue.MyTrackCoinsPerHour;
            Assert.Equal(income + "/" + global::Server.Catalogue.MyTrackMaxCoins, slot.ClaimContainer.MoneyAmountText.text);

            int coins = PlayerProgression.Coins, stored = global::Server.Store.PlayerOf(GameManager.UserId).P.Coins;
            slot.ClaimContainer.btnClaimIncomeClick();
            UnityEngine.Object.FindObjectOfType<IncomeDoubleDialog>().OnClaimButtonClicked();
            Assert.Equal(coins + income, PlayerProgression.Coins);
            // The claim counts as reached only when the server has a fresh `LastClaimed` (within
            // the last minute) and the player's stored coins have changed.
            Online.Until(() => global::Server.Store.Maps[own.Id].LastClaimed > DateTime.UtcNow.AddMinutes(-1) && global::Server.Store.PlayerOf(GameManager.UserId).P.Coins != stored, 5, "the claim");
            Engine.Run(1);
            Assert.Equal(stored + income, global::Server.Store.PlayerOf(GameManager.UserId).P.Coins);
            // Right after a claim, the track's current income is 0.
            Assert.Equal(0, global::Server.Store.CurrentCoins(global::Server.Store.Maps[own.Id]));

            slot.UI_OnPlayButtonUiClicked();
            RaceFromGarage(own.Id);

            UIManager.instance.ToggleWindow<MyTracksMenu>();
            MyTracksMenu menu = UIManager.instance.GetMenu<MyTracksMenu>();
            // Opening the menu for another player's id lists that player's public tracks; its
            // first slot should load the track published in slot 0.
            menu.Initialize("another player");
            PublicTrackSlot public0 = menu.SlotContainer.FirstSlot;
            Online.Until(() => public0.CurrentSlotType == PublicTrackSlot.SlotType.Online && public0.CurrentMyTrack != null, 10, "the other player's track");
            public0.UI_OnPlayButtonUiClicked();
            RaceFromGarage(others.Id);
        }

        internal static void Build(TrackEditorManager editor, int[,] loop)
        {
            // Places each row of the table in order, with no buy step, so the player must already
            // own every piece it uses.
            for (int i = 0; i < loop.GetLength(0); i++) Place(editor, loop[i, 0], loop[i, 1], loop[i, 2]);
        }
    }
}
