// The track editor's scene: its managers, the piece bar (one slot per block number, as the editor indexes
// it), the buttons the code finds by name, and the assets it loads: the grid cell prefab (editor/Block,
// whose first child "Sprite" holds the model's holder) and the themes' block sets (track_blocks/*, as the race builds them).
using System.Linq;
using RaceCentral;
using RaceCentral.Trackeditor;
using RaceCentral.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        static partial void TrackEditor(SceneContent s)
        {
            BlockAssets();
            s.Add<GameManager>();
            s.Add<Camera>("Main Camera").gameObject.tag = "MainCamera";
            TrackEditorUIManager ui = s.Add<TrackEditorUIManager>();
            TrackEditorManager editor = s.Add<TrackEditorManager>("TrackEditorGUI");
            s.On<TrackeditorBlockUsingHandler>(editor);
            ui.Mask = s.Add<Button>("Dialog Mask", false).gameObject;
            ui.BuyTrackpieceMenu = s.Add<TrackpieceBuyHandler>("Trackpiece Menu", false);
            s.Add<trackChecker>();
            s.Add<TrackEditorSoundManager>();
            s.Add<AvatarManager>();
            s.Add<ProgressionHandler>();
            s.Add<UIDialogManager>();
            s.Add<TicketConvertDialog>(null, false);
            s.Add<PopupManager>();
            foreach (Enums.Popup type in System.Enum.GetValues(typeof(Enums.Popup)))
                s.Add<Popup>(type + "Popup", false).Type = type;
            s.Add<Button>("Test Track Button");
            editor.EraserButton = s.Add<BellariaButton>("Erasermode Button");
            editor.DecorationButton = s.Add<BellariaButton>("Decoration Button");

            GameObject grid = s.Add<Block3dModelsControl>(Enums.GRID).gameObject;
            grid.AddComponent<TrackEditorPuffEffect>().PuffEffect = Engine.Asset("PuffEffect");
            editor.GridSystem = grid.AddComponent<SimpleGridSystem>();
            editor.TrackGrid = grid;

            Transform mask = new GameObject("Mask").transform;
            mask.SetParent(s.Add<BlockBarControl>("Blocks").transform, false);
            editor.BlockObjectsAsphalt = Bar(s, s.Add<BarScrollControl>("TrackBlocks", true, mask), Constants.AsphaltBlockPrice.Length, Enums.TrackBlockCategory.Asphalt);
            TrackeditorDecorationHandler decorations = s.Add<TrackeditorDecorationHandler>("DecorationBlocks", true, mask);
            editor.BlockObjectsDecoration = Bar(s, s.On<BarScrollControl>(decorations), Constants.DecorationBlockPrice.Length, Enums.TrackBlockCategory.Decoration);
            editor.startLineBlocks = Constants.STARTLINEBLOCKS.Select(n => editor.BlockObjectsAsphalt[n].transform.parent.parent.GetComponent<Button>()).ToArray();
        }

        /// <summary>A piece bar: a slot per block number (dragged out, tapped, its count shown) holding the piece named by its number.</summary>
        static GameObject[] Bar(SceneContent s, Component bar, int count, Enums.TrackBlockCategory category)
        {
            GameObject[] pieces = new GameObject[count];
            for (int n = 0; n < count; n++)
            {
                DragHandeler slot = s.Add<DragHandeler>("Slot " + n, true, bar.transform);
                slot.PrefabName = n.ToString();
                slot.blockType = (int)category;
                s.On<Button>(slot);
                s.Add<Text>("Count", true, slot.transform);
                Transform holder = new GameObject(category.ToString()).transform;
                holder.SetParent(slot.transform, false);
                TrackEditor_selectBlockControl piece = s.Add<TrackEditor_selectBlockControl>(n.ToString(), true, holder);
                piece.Type = category;
                piece.size = Enums.Blocks2x2.Contains(n) && category != Enums.TrackBlockCategory.Decoration ? Enums.BLOCK2X2 : Enums.BLOCK1X1;
                Engine.Blank("Model", piece.transform);
                pieces[n] = piece.gameObject;
            }
            return pieces;
        }

        /// <summary>The menu's tracks: the own slots of the Tracks tab and another player's slots, three each.</summary>
        static void MyTracks(SceneContent s)
        {
            MenuTracksTab tab = s.Add<MenuTracksTab>(null, false);
            tab.SlotContainer = Slots<MyTrackSlot>(s, tab.transform);
            foreach (MyTrackSlot slot in tab.GetComponentsInChildren<MyTrackSlot>(true))
            {
                slot.StatusContainer = s.Add<StatusContainer>(null, true, slot.transform);
                slot.ClaimContainer = s.Add<ClaimContainer>(null, true, slot.transform);
            }
            MyTracksMenu menu = s.Add<MyTracksMenu>(null, false);
            menu.SlotContainer = Slots<PublicTrackSlot>(s, menu.transform);
        }

        static SlotContainer Slots<T>(SceneContent s, Transform parent) where T : PublicTrackSlot
        {
            SlotContainer slots = s.Add<SlotContainer>(null, true, parent);
            slots.FirstSlot = s.Add<T>("Slot 0", true, slots.transform);
            slots.SecondSlot = s.Add<T>("Slot 1", true, slots.transform);
            slots.ThirdSlot = s.Add<T>("Slot 2", true, slots.transform);
            return slots;
        }

        static partial void TrackTest(SceneContent s)
        {
            Race(s);
        }

        /// <summary>The editor's cell prefab, its model holder under its first child; the themes' block sets.</summary>
        static void BlockAssets()
        {
            GameObject cell = Resources.Load<GameObject>("editor/Block");
            if (cell.transform.childCount == 0)
            {
                Transform sprite = Engine.Asset("Sprite").transform;
                sprite.SetParent(cell.transform, false);
                Engine.Asset("Model").transform.SetParent(sprite, false);
            }
            BlockSets();
        }
    }
}
