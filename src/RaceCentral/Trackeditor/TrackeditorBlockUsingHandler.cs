/*
 * Keeps the per-block counters for the track editor's block bar: which label shows the stock of
 * each block button, how many of each block a track places, and how many the player owns according
 * to PlayerProgression.TrackeditorBlocks. Inventory and track entries carry a numeric type code,
 * which this code treats as 0 Asphalt, 1 Gravel, 2 Decoration, 3 Graveyard and 4 Winter.
 * SetUpUsedBlocks must run for Asphalt and for Decoration before RefreshBlockNums, setBlockUsed or
 * GetUsedBlocks, since it creates the arrays they index. All non-decoration themes share one label
 * array and one usage array, both built by the Asphalt setup.
 */
using UnityEngine;
using UnityEngine.UI;
using static RaceCentral.Enums;

using Random = UnityEngine.Random;
using RaceCentral.Azure.Models;

namespace RaceCentral.Trackeditor
{
    public class TrackeditorBlockUsingHandler : MonoBehaviour
    {
        /// <summary>
        /// Usage count per block slot, indexed like the block array passed to SetUpUsedBlocks;
        /// shared by Asphalt, Gravel, Graveyard and Winter.
        /// </summary>
        private int[] UsedBlocks;
        private int[] UsedBlocksDecoration;

        /// <summary>
        /// Stock label per slot. An entry stays null when its block was null or inactive at setup,
        /// and the non-decoration refresh passes skip null entries.
        /// </summary>
        private Text[] BlockRemainingNumTextAsphalt;
        private Text[] BlockRemainingNumTextDecoration;
        /// <summary>
        /// Set after the first setup of each kind and never cleared. Later setup calls for the same
        /// kind are ignored, so the array lengths stay as first built.
        /// </summary>
        private bool setUpAsphalt;
        private bool setUpDecoration;

        /// <summary>
        /// Only Asphalt and Decoration build arrays here. A call with Gravel, Graveyard or Winter
        /// does nothing, because those themes reuse the Asphalt arrays.
        /// </summary>
        public void SetUpUsedBlocks(GameObject[] paramBlocks, Enums.TrackBlockCategory paramCategory)
        {
            if (paramCategory == TrackBlockCategory.Asphalt && !setUpAsphalt)
            {
                // Both arrays take the length of paramBlocks, so later calls must pass block
                // arrays in the same slot order.
                BlockRemainingNumTextAsphalt = new Text[paramBlocks.Length];
                UsedBlocks = new int[paramBlocks.Length];
                for (int i = 0; i < paramBlocks.Length; i++)
                {
                    if (paramBlocks[i] != null && paramBlocks[i].activeSelf)
                    {
                        // The label is the first Text found anywhere under the block's
                        // grandparent; a grandparent without any Text leaves the slot null.
                        if (paramBlocks[i].transform.parent.parent.gameObject.GetComponentsInChildren<Text>().Length > 0)
                            BlockRemainingNumTextAsphalt[i] = paramBlocks[i].transform.parent.parent.gameObject.GetComponentsInChildren<Text>()[0];
                        else
                            BlockRemainingNumTextAsphalt[i] = null;
                    }
                    // Usage starts at zero for every slot, including slots whose block is null or
                    // inactive.
                    UsedBlocks[i] = 0;
                }
                setUpAsphalt = true;
            }
            else if (paramCategory == TrackBlockCategory.Decoration && !setUpDecoration)
            {
                // Same layout as the Asphalt branch: slot i's label is the first Text under the
                // grandparent of block i.
                BlockRemainingNumTextDecoration = new Text[paramBlocks.Length];
                UsedBlocksDecoration = new int[paramBlocks.Length];
                for (int i = 0; i < paramBlocks.Length; i++)
                {
                    if (paramBlocks[i] != null && paramBlocks[i].activeSelf)
                    {
                        BlockRemainingNumTextDecoration[i] = paramBlocks[i].transform.parent.parent.gameObject.GetComponentsInChildren<Text>()[0];
                    }
                    UsedBlocksDecoration[i] = 0;
                }
                setUpDecoration = true;
            }
        }

        /// <summary>
        /// Writes the owned count from the inventory into each slot's label. A block matches an
        /// inventory entry when the block's name equals the entry's Code as text and the entry's
        /// Type equals the theme's code. For example, a Gravel button named "7" with an entry of
        /// Code 7, Type 1, Own 3 shows "3". paramBlocks must line up with the arrays built in
        /// SetUpUsedBlocks, since slot i reads paramBlocks[i].
        /// </summary>
        public void RefreshBlockNums(GameObject[] paramBlocks, Enums.TrackBlockCategory paramCategory)
        {
            bool found = false;
            int remaining = 0;

            if (paramCategory == TrackBlockCategory.Asphalt)
            {
                // A slot is processed only when it has a label, so paramBlocks[i] is never read
                // for a null label.
                for (int i = 0; i < BlockRemainingNumTextAsphalt.Length; i++)
                {
                    if (BlockRemainingNumTextAsphalt[i] != null)
                    {
                        found = false;

                        // The scan does not stop at a match. When several entries match, the last
                        // one's Own ends up in both the label and remaining.
                        for (int j = 0; j < PlayerProgression.TrackeditorBlocks.Count; j++)
                        {
                            if (paramBlocks[i].name.Equals(PlayerProgression.TrackeditorBlocks[j].Code.ToString()) && PlayerProgression.TrackeditorBlocks[j].Type != 2 && PlayerProgression.TrackeditorBlocks[j].Type == 0)
                            {
                                found = true;
                                remaining = PlayerProgression.TrackeditorBlocks[j].Own;
                                SetBarFramesColor(remaining, BlockRemainingNumTextAsphalt[i].transform.parent.GetComponentsInChildren<Image>());
                                BlockRemainingNumTextAsphalt[i].text = remaining.ToString();
                            }
                        }

                        // In eraser mode, labels with no inventory match keep their previous text,
                        // and the selection is not re-checked.
                        if (!TrackEditorManager.EraserMode)
                        {
                            if (!found)
                            {
                                remaining = 0;
                                if (BlockRemainingNumTextAsphalt[i] != null)
                                    BlockRemainingNumTextAsphalt[i].text = remaining.ToString();
                            }
                            else
                            {
                                if (remaining <= 0)
                                {
                                    // When the selected block has just run out, the manager is
                                    // asked to update its selection; other blocks are only
                                    // relabelled.
                                    if (paramBlocks[i].name.Equals(TrackEditorManager.instance.selectedBlock.ToString()))
                                    {
                                        TrackEditorManager.instance.updateSelectTrackBlock();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Gravel, Graveyard and Winter repeat the Asphalt pass with type codes 1, 3 and 4, and
            // all three write into the Asphalt label array.
            if (paramCategory == TrackBlockCategory.Gravel)
            {
                for (int i = 0; i < BlockRemainingNumTextAsphalt.Length; i++)
                {
                    if (BlockRemainingNumTextAsphalt[i] != null)
                    {
                        found = false;

                        for (int j = 0; j < PlayerProgression.TrackeditorBlocks.Count; j++)
                        {
                            if (paramBlocks[i].name.Equals(PlayerProgression.TrackeditorBlocks[j].Code.ToString()) && PlayerProgression.TrackeditorBlocks[j].Type != 2 && PlayerProgression.TrackeditorBlocks[j].Type == 1)
                            {
                                found = true;
                                remaining = PlayerProgression.TrackeditorBlocks[j].Own;
                                SetBarFramesColor(remaining, BlockRemainingNumTextAsphalt[i].transform.parent.GetComponentsInChildren<Image>());
                                BlockRemainingNumTextAsphalt[i].text = remaining.ToString();
                            }
                        }

                        if (!TrackEditorManager.EraserMode)
                        {
                            if (!found)
                            {
                                remaining = 0;
                                if (BlockRemainingNumTextAsphalt[i] != null)
                                    BlockRemainingNumTextAsphalt[i].text = remaining.ToString();
                            }
                            else
                            {
                                if (remaining <= 0)
                                {
                                    if (paramBlocks[i].name.Equals(TrackEditorManager.instance.selectedBlock.ToString()))
                                    {
                                        TrackEditorManager.instance.updateSelectTrackBlock();
                                    }
                                }
                            }
                        }
                    }
                }

            }

            if (paramCategory == TrackBlockCategory.Graveyard)
            {
                for (int i = 0; i < BlockRemainingNumTextAsphalt.Length; i++)
                {
                    if (BlockRemainingNumTextAsphalt[i] != null)
                    {
                        found = false;

                        for (int j = 0; j < PlayerProgression.TrackeditorBlocks.Count; j++)
                        {
                            if (paramBlocks[i].name.Equals(PlayerProgression.TrackeditorBlocks[j].Code.ToString()) && PlayerProgression.TrackeditorBlocks[j].Type != 2 && PlayerProgression.TrackeditorBlocks[j].Type == 3)
                            {
                                found = true;
                                remaining = PlayerProgression.TrackeditorBlocks[j].Own;
                                SetBarFramesColor(remaining, BlockRemainingNumTextAsphalt[i].transform.parent.GetComponentsInChildren<Image>());
                                BlockRemainingNumTextAsphalt[i].text = remaining.ToString();
                            }
                        }

                        if (!TrackEditorManager.EraserMode)
                        {
                            if (!found)
                            {
                                remaining = 0;
                                if (BlockRemainingNumTextAsphalt[i] != null)
                                    BlockRemainingNumTextAsphalt[i].text = remaining.ToString();
                            }
                            else
                            {
                                if (remaining <= 0)
                                {
                                    if (paramBlocks[i].name.Equals(TrackEditorManager.instance.selectedBlock.ToString()))
                                    {
                                        TrackEditorManager.instance.updateSelectTrackBlock();
                                    }
                                }
                            }
                        }
                    }
                }

            }

            if (paramCategory == TrackBlockCategory.Winter)
            {
                for (int i = 0; i < BlockRemainingNumTextAsphalt.Length; i++)
                {
                    if (BlockRemainingNumTextAsphalt[i] != null)
                    {
                        found = false;

                        for (int j = 0; j < PlayerProgression.TrackeditorBlocks.Count; j++)
                        {
                            if (paramBlocks[i].name.Equals(PlayerProgression.TrackeditorBlocks[j].Code.ToString()) && PlayerProgression.TrackeditorBlocks[j].Type != 2 && PlayerProgression.TrackeditorBlocks[j].Type == 4)
                            {
                                found = true;
                                remaining = PlayerProgression.TrackeditorBlocks[j].Own;
                                SetBarFramesColor(remaining, BlockRemainingNumTextAsphalt[i].transform.parent.GetComponentsInChildren<Image>());
                                BlockRemainingNumTextAsphalt[i].text = remaining.ToString();
                            }
                        }

                        if (!TrackEditorManager.EraserMode)
                        {
                            if (!found)
                            {
                                remaining = 0;
                                if (BlockRemainingNumTextAsphalt[i] != null)
                                    BlockRemainingNumTextAsphalt[i].text = remaining.ToString();
                            }
                            else
                            {
                                if (remaining <= 0)
                                {
                                    if (paramBlocks[i].name.Equals(TrackEditorManager.instance.selectedBlock.ToString()))
                                    {
                                        TrackEditorManager.instance.updateSelectTrackBlock();
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // A null block is skipped by the match test, and a null label is left unwritten.
            if (paramCategory == TrackBlockCategory.Decoration)
            {
                // Unlike the theme passes, this one matches type code 2 and ignores eraser mode,
                // so a label with no match is always reset to 0.
                for (int i = 0; i < BlockRemainingNumTextDecoration.Length; i++)
                {
                    found = false;

                    for (int j = 0; j < PlayerProgression.TrackeditorBlocks.Count; j++)
                    {
                        if (paramBlocks[i] != null && paramBlocks[i].name.Equals(PlayerProgression.TrackeditorBlocks[j].Code.ToString()) && PlayerProgression.TrackeditorBlocks[j].Type == 2)
                        {
                            found = true;
                            remaining = PlayerProgression.TrackeditorBlocks[j].Own;
                            if (BlockRemainingNumTextDecoration[i] != null)
                            {
                                SetBarFramesColor(remaining, BlockRemainingNumTextDecoration[i].transform.parent.GetComponentsInChildren<Image>());
                                BlockRemainingNumTextDecoration[i].text = remaining.ToString();
                            }
                        }
                    }

                    if (!found)
                    {
                        remaining = 0;
                        if (BlockRemainingNumTextDecoration[i] != null)
                            BlockRemainingNumTextDecoration[i].text = remaining.ToString();
                    }
                    else
                    {
                        if (remaining <= 0)
                        {
                            // Reached only when found is true, which needs a non-null
                            // paramBlocks[i], so this name read has a block behind it.
                            if (paramBlocks[i].name.Equals(TrackEditorManager.instance.selectedBlock.ToString()))
                            {
                                TrackEditorManager.instance.updateSelectTrackBlock();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gravel, Graveyard and Winter clear the shared UsedBlocks array, like Asphalt.
        /// </summary>
        private void ClearUsedBlocks(Enums.TrackBlockCategory paramCategory)
        {
            if (paramCategory == TrackBlockCategory.Asphalt || paramCategory == TrackBlockCategory.Gravel || paramCategory == TrackBlockCategory.Graveyard || paramCategory == TrackBlockCategory.Winter)
            {
                for (int i = 0; i < UsedBlocks.Length; i++)
                {
                    UsedBlocks[i] = 0;
                }
            }
            else if (paramCategory == TrackBlockCategory.Decoration)
            {
                for (int i = 0; i < UsedBlocksDecoration.Length; i++)
                {
                    UsedBlocksDecoration[i] = 0;
                }
            }
        }

        /// <summary>
        /// Recounts from zero how many times each block appears in a track. paramTrack holds block
        /// codes, and paramTypes holds the type code at the same index, so paramTypes must be at
        /// least as long as paramTrack. A track entry counts for slot j when its code as text
        /// equals block j's name. Non-decoration themes take every entry whose type is not 2, and
        /// decoration takes only type 2.
        /// </summary>
        public void setBlockUsed(int[] paramTrack, int[] paramTypes, GameObject[] paramBlocks, Enums.TrackBlockCategory paramCategory)
        {
            ClearUsedBlocks(paramCategory);
            int n = 0;
            int k = 0;
            if (paramCategory != TrackBlockCategory.Decoration)
            {
                for (int i = 0; i < paramTrack.Length; i++)
                {
                    for (int j = 0; j < paramBlocks.Length; j++)
                    {
                        if (paramBlocks[j] != null && paramTrack[i].ToString().Equals(paramBlocks[j].name) && paramTypes[i] != 2)
                        {
                            // Entries with code 19 are tallied together instead of per slot; k
                            // keeps the last slot whose name matched 19.
                            if (paramTrack[i] == 19)
                            {
                                n++;
                                k = j;
                            }
                            else
                            {
                                UsedBlocks[j]++;
                            }
                        }
                    }
                }
                // Slot k is written only when block 19 appears.
                if (n > 0)
                    UsedBlocks[k] = n / 4;
            }
            else if (paramCategory == TrackBlockCategory.Decoration)
            {
                for (int i = 0; i < paramTrack.Length; i++)
                {
                    for (int j = 0; j < paramBlocks.Length; j++)
                    {
                        if (paramBlocks[j] != null && paramTrack[i].ToString().Equals(paramBlocks[j].name) && paramTypes[i] == 2)
                        {
                            UsedBlocksDecoration[j]++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the theme from the first entry whose code is 0, 1, 3 or 4; code 2 and any other
        /// codes are skipped. For example, {2, 2, 3, 0} gives Graveyard. An empty array, or one
        /// holding only skipped codes, gives Asphalt.
        /// </summary>
        public Enums.TrackBlockCategory FindTrackCategory(int[] paramTrackType)
        {
            TrackBlockCategory category = TrackBlockCategory.Asphalt;
            for (int i = 0; i < paramTrackType.Length; i++)
            {
                if (paramTrackType[i] == 0)
                {
                    category = TrackBlockCategory.Asphalt;
                    // Setting i to the length ends the loop right after this match.
                    i = paramTrackType.Length;
                }
                else if (paramTrackType[i] == 1)
                {
                    category = TrackBlockCategory.Gravel;
                    i = paramTrackType.Length;
                }
                else if (paramTrackType[i] == 3)
                {
                    category = TrackBlockCategory.Graveyard;
                    i = paramTrackType.Length;
                }

                else if (paramTrackType[i] == 4)
                {
                    category = TrackBlockCategory.Winter;
                    i = paramTrackType.Length;
                }
            }
            return category;
        }

        /// <summary>
        /// Same scan as FindTrackCategory but returns the raw type code, with 0 as the default.
        /// </summary>
        public int FindTrackIntCategory(int[] paramTrackType)
        {
            int category = 0;
            for (int i = 0; i < paramTrackType.Length; i++)
            {
                if (paramTrackType[i] == 0)
                {
                    category = 0;
                    i = paramTrackType.Length;
                }
                else if (paramTrackType[i] == 1)
                {
                    category = 1;
                    i = paramTrackType.Length;
                }
                else if (paramTrackType[i] == 3)
                {
                    category = 3;
                    i = paramTrackType.Length;
                }
                else if (paramTrackType[i] == 4)
                {
                    category = 4;
                    i = paramTrackType.Length;
                }
            }
            return category;
        }

        /// <summary>
        /// Any type other than 2 reads the shared theme array. paramBlockIndex must be inside the
        /// length set by SetUpUsedBlocks.
        /// </summary>
        public int GetUsedBlocks(int paramBlockIndex, int paramType)
        {
            int n = 0;
            if (paramType != 2)
            {
                n = UsedBlocks[paramBlockIndex];
            }
            else
            {
                n = UsedBlocksDecoration[paramBlockIndex];
            }
            return n;
        }

        /// <summary>
        /// -1 means no block and returns 0, as does a block that is not in the inventory.
        /// </summary>
        public int GetRemainingBlocks(int paramBlockNum, int paramBlockType)
        {
            int remaining = 0;
            if (paramBlockNum != -1)
            {
                int x = -1;
                // There is no early exit, and the type must match exactly. When several entries
                // share the same code and type, the last one's Own is returned.
                for (int i = 0; i < PlayerProgression.TrackeditorBlocks.Count; i++)
                {
                    if (PlayerProgression.TrackeditorBlocks[i].Code == paramBlockNum && PlayerProgression.TrackeditorBlocks[i].Type == paramBlockType)
                    {
                        x = i;
                    }
                }

                if (x == -1)
                {
                    remaining = 0;
                }
                else if (paramBlockType != 2)
                {
                    remaining = PlayerProgression.TrackeditorBlocks[x].Own;
                }
                else
                {
                    remaining = PlayerProgression.TrackeditorBlocks[x].Own;
                }
            }

            return remaining;
        }

        private void SetBarFramesColor(int paramRemain, Image[] paramImages)
        {
        }
    }
}
