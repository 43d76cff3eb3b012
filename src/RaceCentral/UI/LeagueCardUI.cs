/*
 * Shows a clicked player's league card and builds a league leaderboard around them.
 * SetClickedPlayerInfo fills in the avatar, the name, the points against the next rank's
 * threshold, the league icons and the progress bar. SetLeagueScores creates one hidden item per
 * score in LeagueScoreList, tints the clicked player and the current user, and picks snapTarget.
 * Update then waits until the list holds the expected count, shows the items and sets _scoresSet.
 * PollForScoreList, waiting on that flag, then scrolls the view to snapTarget.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Bellaria.Azure;
using Bellaria.Facebook;
using Bellaria.GhostSystem;

using RaceCentral.Azure.Models;

namespace RaceCentral.UI
{
    public class LeagueCardUI : MonoBehaviour
    {
        [Header("Player Information")]
        public Image PlayerAvatar;
        public Image LeagueIcon;
        public Image LeagueLevelIcon;
        public Text LeaguePointsProgressText;
        public Text PlayerNameText;

        [Header("League Leaderbaord Elements")]
        public List LeagueScoreList;
        public GameObject LeagueLeaderboardItemPrefab;
        public GameObject LeagueLeaderboardPanel;
        public ScrollRect LeagueLbScrollRect;
        public float LoadNewBatchScrollPoint;

        [Header("League Progress Bar")]
        public Image CurrentLeagueRankIcon;
        public Image CurrentLeagueRankLevelIcon;
        public RectTransform BarFill;

        private List<LeagueScore> leagueScoresList;

        private int leagueLevelIndex;
        private int leagueItemCount;

        /// <summary>
        /// userItemColor tints the current user's row, and clickedPlayerItemColor tints the clicked
        /// player's row.
        /// </summary>
        private Color userItemColor = new Color(0.66f, 0.26f, 0.26f);
        private Color clickedPlayerItemColor = new Color(0.26f, 0.66f, 0.26f);

        /// <summary>
        /// _settingScores is true from SetLeagueScores until Update sees every item. _scoresSet
        /// hands that moment from Update to PollForScoreList.
        /// </summary>
        private bool _settingScores;
        private bool _scoresSet;
        private RectTransform snapTarget;

        public void SetClickedPlayerInfo(Result<RaceCentral.Azure.Models.PublicPlayer> playerInfo)
        {
            int leagueIndex = PlayerProgression.GetLeagueIndex(playerInfo.Data.LeaguePoints);
            PlayerAvatar.sprite = AvatarManager.instance.GetPlayerAvatar(playerInfo.Data.AvatarCode, playerInfo.Data.FacebookId, 80, PictureCallback);
            PlayerNameText.text = playerInfo.Data.Nickname;

            // At the top rank there is no next rank, so the index is clamped and the text compares
            // the player's points with the top rank's own threshold.
            int nextIndex = leagueIndex + 1;
            if (nextIndex >= PlayerProgression.LeagueRanks.Count)
                nextIndex = PlayerProgression.LeagueRanks.Count - 1;
            LeaguePointsProgressText.text = playerInfo.Data.LeaguePoints.ToString() + "/" + PlayerProgression.LeagueRanks[nextIndex].LeaguePointsNeeded.ToString();

            LeagueIcon.sprite = AvatarManager.instance.GetLeagueRankIcon(leagueIndex);
            LeagueLevelIcon.gameObject.SetActive(true);
            // League indices 0 and 13 hide the level icon; every other index shows one.
            if (leagueIndex != 13 && leagueIndex != 0)
                LeagueLevelIcon.sprite = AvatarManager.instance.GetLeagueRankLevelIcon(leagueIndex);
            else
                LeagueLevelIcon.gameObject.SetActive(false);

            SetLeagueProgressBar(playerInfo.Data.LeaguePoints);
        }

        private void Start()
        {
        }

        private void Update()
        {
            // temp fix for inserting into the item list
            if (_settingScores && LeagueScoreList.Items.Count >= leagueItemCount)
            {
                // This fires once the list count reaches leagueItemCount, which was set from
                // scores.Count in SetLeagueScores.
                _scoresSet = true;
                ToggleLeaderboardItems(true);
            }
        }

        private void OnEnable()
        {
            // Clears any unfinished request from an earlier enable, so Update doesn't act on stale
            // state.
            _settingScores = false;
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// set scores when item is clicked from League Leaderboard
        /// </summary>
        /// <param name="scores"></param>
        public void SetLeagueScores(List<LeagueScore> scores, string clickedUserId)
        {
            // StartCoroutine needs an active component, so scores passed while the card is
            // inactive are ignored.
            if (isActiveAndEnabled)
            {
                leagueItemCount = scores.Count;
                _settingScores = true;
                StartCoroutine(PollForScoreList());
                // Cleared so a target from an earlier list is not reused; it is set again below
                // only if the clicked user or the current user is in the list.
                snapTarget = null;

                for (int i = 0; i < scores.Count; i++)
                {
                    GameObject leaderboardItemGo = GameObject.Instantiate(LeagueLeaderboardItemPrefab);
                    LeaderboardItem leaderboardItem = leaderboardItemGo.GetComponent<LeaderboardItem>();

                    leaderboardItem.AvatarCode = scores[i].Player.AvatarCode;
                    leaderboardItem.Player = scores[i].Player;
                    leaderboardItem.NickName = scores[i].Player.Nickname;
                    leaderboardItem.LeaguePoints = scores[i].Player.LeaguePoints;
                    leaderboardItem.Position = scores[i].Position;

                    leaderboardItem.AvatarImage.sprite =
                        AvatarManager.instance.GetPlayerAvatar(leaderboardItem.AvatarCode, leaderboardItem.Player.FacebookId, 80, leaderboardItem.PictureCallback);
                    leaderboardItem.NameText.text = leaderboardItem.NickName;
                    leaderboardItem.PositionText.text = leaderboardItem.Position.ToString();
                    leaderboardItem.LeaguePointsText.text = leaderboardItem.LeaguePoints.ToString();
                    leaderboardItem.LeagueIcon.sprite = AvatarManager.instance.GetLeagueIcon(leaderboardItem.LeaguePoints);

                    LeagueScoreList.AddItem(leaderboardItem);
                    // Items stay hidden until Update sees that all of them are in the list.
                    leaderboardItem.gameObject.SetActive(false);

                    if (scores[i].Player.Id == clickedUserId)
                    {
                        leaderboardItem.GetComponent<Image>().color = clickedPlayerItemColor;
                        leaderboardItem.GetComponent<Button>().interactable = false;
                        snapTarget = leaderboardItem.GetComponent<RectTransform>();
                    }

                    // This check runs after the clicked-player check. When the clicked user is
                    // also the current user, the user colour overwrites the clicked colour, and
                    // snapTarget points to this same item either way.
                    if (scores[i].Player.Id == RaceCentralClient.CurrentPlayer.Id)
                    {
                        leaderboardItem.GetComponent<Image>().color = userItemColor;
                        if (clickedUserId == RaceCentralClient.CurrentPlayer.Id)
                        {
                            leaderboardItem.GetComponent<Button>().interactable = false;
                            snapTarget = leaderboardItem.GetComponent<RectTransform>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initial toggle of league leaderboard and center player position, called from OpenCloseLeaderboardButton
        /// </summary>
        /// <param name="open"></param>
        public void ToggleLeaderboard(bool open)
        {
            if (open)
            {
                ToggleLeaderboardItems(true);
                // The items are shown before centering, so the scroll is computed with them
                // active.
                CenterLeaderboardToPlayer();
            }
            else
                ToggleLeaderboardItems(false);
        }

        /// <summary>
        /// Fills the bar by the player's progress between the current rank's threshold and the next
        /// rank's. For example, thresholds 100 and 200 with 150 points give fill 0.5, which
        /// Mathf.Lerp turns into a width of 92 out of 184.
        /// </summary>
        private void SetLeagueProgressBar(int paramLp)
        {
            int leagueIndex = PlayerProgression.GetLeagueIndex(paramLp);
            float leaguePoints = PlayerProgression.LeagueRanks[leagueIndex].LeaguePointsNeeded;

            int nextIndex = leagueIndex + 1;
            if (nextIndex >= PlayerProgression.LeagueRanks.Count)
            {
                nextIndex = PlayerProgression.LeagueRanks.Count - 1;
            }
            float nextLeaguePoints = PlayerProgression.LeagueRanks[nextIndex].LeaguePointsNeeded;

            CurrentLeagueRankIcon.sprite = AvatarManager.instance.GetLeagueRankIcon(leagueIndex);
            CurrentLeagueRankLevelIcon.sprite = AvatarManager.instance.GetLeagueRankLevelIcon(leagueIndex);
            BarFill.sizeDelta = new Vector2(0, BarFill.rect.height);

            float total = nextLeaguePoints - leaguePoints;
            float fill = (paramLp - leaguePoints) / total;

            // Mathf.Lerp clamps fill to 0 through 1, so the width stays between 0 and 184.
            float result = Mathf.Lerp(0, 184, fill);
            BarFill.sizeDelta = new Vector2(result, BarFill.rect.height);
        }

        public void ScrollRectValueChanged()
        {
            Debug.Log(LeagueLbScrollRect.normalizedPosition);
        }

        /// <summary>
        /// Waits for Update to report that all items are in, clears both flags and centers the
        /// list. The loop body runs at most once.
        /// </summary>
        public IEnumerator PollForScoreList()
        {
            while (_settingScores)
            {
                yield return new WaitUntil(() => _scoresSet == true);
                _scoresSet = false;
                _settingScores = false;
                OpenLeagueItems();
            }
            yield return null;
        }

        private void GetLeagueLeaderboardBatch()
        {
        }

        /// <summary>
        /// set scroll to player item
        /// </summary>
        private void CenterLeaderboardToPlayer()
        {
            // The scroll is reset and the layout rebuilt at once, so the content and item rects
            // are current before they are measured.
            LeagueLbScrollRect.normalizedPosition = Vector2.zero;
            LayoutRebuilder.ForceRebuildLayoutImmediate(this.gameObject.GetComponent<RectTransform>());
            RectTransform contentPanel = LeagueLbScrollRect.content;
            RectTransform viewport = LeagueLbScrollRect.GetComponent<RectTransform>();
            Vector2 halfViewportSize = viewport.rect.size * 0.5f;
            Vector2 contentSize = contentPanel.rect.size;

            // Figure out the item position in content panel space:
            Vector3 itemCenterPositionInScrollView = contentPanel.InverseTransformPoint(snapTarget.position);
            // The item's position in content space is offset by its full width and height.
            itemCenterPositionInScrollView += new Vector3(snapTarget.rect.size.x, snapTarget.rect.size.y, 0f);

            // Calculate the 0 to 1 normalized position of the item:
            Vector2 normalizedPosition = new Vector2(
                Mathf.Clamp01(itemCenterPositionInScrollView.x / (contentSize.x - halfViewportSize.x)),
                1.0f - Mathf.Clamp01(itemCenterPositionInScrollView.y / -(contentSize.y - halfViewportSize.y)));

            // Shift by the share of the content the half viewport covers:
            Vector2 viewportRatio = new Vector2(halfViewportSize.x / contentSize.x, halfViewportSize.y / contentSize.y);
            // After the clamped fractions above, x is pulled back and y pushed forward by the
            // share of the content that half the viewport covers. For example, content height
            // 1000, viewport height 400 and item y -400 give y = 1 - 400/800 = 0.5, then 0.5 + 0.5
            // × 0.2 = 0.6.
            normalizedPosition.x -= (1f - normalizedPosition.x) * viewportRatio.x;
            normalizedPosition.y += normalizedPosition.y * viewportRatio.y;
            // Both axes are clamped again, because the shift can push them past 0 or 1.
            normalizedPosition.x = Mathf.Clamp01(normalizedPosition.x);
            normalizedPosition.y = Mathf.Clamp01(normalizedPosition.y);
            LeagueLbScrollRect.normalizedPosition = normalizedPosition;
        }

        /// <summary>
        /// Spesific Sprite download setter
        /// </summary>
        /// <param name="sprite"></param>
        public void PictureCallback(Sprite sprite)
        {
            // The avatar can arrive after the request, so the image is checked before use; Unity's
            // == null is also true for a destroyed object.
            if (PlayerAvatar != null)
            {
                PlayerAvatar.sprite = sprite;
            }
        }

        /// <summary>
        /// Center to User Item after toggling through coroutine
        /// </summary>
        private void OpenLeagueItems()
        {
            CenterLeaderboardToPlayer();
        }

        /// <summary>
        /// Toggle visibility of items automatically for easier hide all automation
        /// </summary>
        /// <param name="open"></param>
        private void ToggleLeaderboardItems(bool open)
        {
            // This toggles every child of the list's transform, not only items added by
            // SetLeagueScores. The child count is read once, before the loop.
            for (int i = 0, childcount = LeagueScoreList.transform.childCount; i < childcount; i++)
            {
                LeagueScoreList.transform.GetChild(i).gameObject.SetActive(open);
            }
        }
    }
}
