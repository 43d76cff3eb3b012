/*
 * Supplies sprites for avatars, team avatars, league ranks and league icons. Sprites are found by
 * name or by a clamped index. It also tracks the local player's current avatar, resolved lazily
 * from the player's AvatarCode with the first entry of Avatars as fallback, so Avatars must hold
 * at least one sprite. While the component is enabled it listens for FacebookUtil picture, login
 * and logout events; a logout resets the avatar and raises OnAvatarChange. The single instance is
 * found in the scene on first access and then cached.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using Bellaria.Facebook;

public class AvatarManager : MonoBehaviour
{
    /// <summary>
    /// Cached scene instance, filled by the instance getter on first use.
    /// </summary>
    private static AvatarManager _instance;
    public delegate void AvatarChangeAction(Sprite newAvatar);
    /// <summary>
    /// Raised by the CurrentAvatar setter with the new sprite, before the backing field changes.
    /// </summary>
    public static event AvatarChangeAction OnAvatarChange;

    public Sprite[] Avatars;
    public Sprite[] TeamAvatars;
    public Sprite[] LeagueIconsSingleSprites;
    public Sprite[] LeagueRankSprites;
    public Sprite[] LeagueRankLevelSprites;

    public Sprite EmptyPlayerAvatar;

    private Sprite _currentAvatar;

    public static AvatarManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AvatarManager>();
            }
            return _instance;
        }
    }

    public Sprite FacebookAvatar { get; private set; }

    /// <summary>
    /// Lazily picks the sprite whose name equals the current player's AvatarCode; with no player or
    /// no match it uses Avatars[0]. Once cached, the sprite is kept until the setter replaces it.
    /// </summary>
    public Sprite CurrentAvatar
    {
        get
        {
            if (_currentAvatar == null)
            {
                if (RaceCentralClient.CurrentPlayer != null)
                {
                    _currentAvatar =
                        Avatars.Where(x => x.name == RaceCentralClient.CurrentPlayer.AvatarCode).FirstOrDefault();
                }

                if (_currentAvatar == null)
                {
                    _currentAvatar = Avatars[0];
                }
            }

            return _currentAvatar;
        }
        set
        {
            // The event fires before the assignment, so a handler that reads CurrentAvatar still
            // gets the previous sprite.
            if (OnAvatarChange != null)
            {
                OnAvatarChange(value);
            }
            _currentAvatar = value;
        }
    }

    private void Start()
    {
        // Takes the Facebook picture only if it is already loaded; a later picture arrives through
        // FacebookAvatarReady.
        if (Bellaria.Facebook.FacebookUtil.PlayerProfilePictureReady)
        {
            FacebookAvatar = Bellaria.Facebook.FacebookUtil.Player.SpritePicture;
        }
    }

    #region AvatarGets

    public Sprite GetTeamAvatar(string avatarCode)
    {
        // Team avatars are matched by sprite name; an unknown or null code yields TeamAvatars[0].
        Sprite spr = TeamAvatars.Where(x => x.name == avatarCode).FirstOrDefault();
        if (spr == null)
        {
            spr = TeamAvatars[0];
        }

        return spr;
    }
    
    /// <summary>
    /// Built-in codes are matched against Avatars sprite names, with Avatars[0] as fallback. The
    /// code "FACEBOOK" instead looks the user up by facebookId, first in FacebookUtil.Randoms, then
    /// in Friends when that list exists. If neither has the user, it registers a new global user
    /// with the given picture size and handler. Without a facebookId it returns Avatars[0].
    /// </summary>
    public Sprite GetPlayerAvatar(string avatarCode, string facebookId = null, int pictureSize = 80, GlobalUser.PictureFetchEventHandler handler = null)
    {
        if (avatarCode != "FACEBOOK")
        {
            Sprite spr = Avatars.Where(x => x.name == avatarCode).FirstOrDefault();
            if (spr == null)
            {
                spr = Avatars[0];
            }

            return spr;
        }

        if (!String.IsNullOrEmpty(facebookId))
        {
            GlobalUser user = FacebookUtil.Randoms.Where(x => x.FBId == facebookId).FirstOrDefault();
            if (user == null)
            {
                if (FacebookUtil.Friends != null)
                {
                    user = FacebookUtil.Friends.Where(x => x.FBId == facebookId).FirstOrDefault();
                }

                if (user == null)
                {
                    user = FacebookUtil.instance.AddGlobalUser(facebookId, pictureSize, handler);
                }
            }

            return user.SpritePicture;
        }
        return Avatars[0];
    }

    #endregion

    /// <summary>
    /// Waits one frame at a time until the download is done, then loads the image into a square
    /// texture of size pixels (0 means 80). It builds a sprite with a bottom-left pivot; errors are
    /// logged, and the request is disposed either way.
    /// </summary>
    private IEnumerator FetchGlobalPicture(Sprite sprite, string url, int size)
    {
        WWW fetchPicture = new WWW(url);

        while (!fetchPicture.isDone)
        {
            yield return null;
        }

        if (String.IsNullOrEmpty(fetchPicture.error))
        {
            if (size == 0)
            {
                size = 80;
            }

            Texture2D texture = new Texture2D(size, size);
            fetchPicture.LoadImageIntoTexture(texture);

            sprite = Sprite.Create(texture, new Rect(0, 0, size, size), Vector2.zero);
        }
        else
        {
            Debug.LogError("Failed to fetch picture for " + url + ". Error: " + fetchPicture.error);
        }

        fetchPicture.Dispose();
    }

    #region Events

    private void OnEnable()
    {
        FacebookUtil.OnPictureReady += FacebookAvatarReady;
        FacebookUtil.OnLogin += FacebookLogin;
        FacebookUtil.OnLogout += FacebookLogout;
    }

    private void OnDisable()
    {
        FacebookUtil.OnPictureReady -= FacebookAvatarReady;
        FacebookUtil.OnLogin -= FacebookLogin;
        FacebookUtil.OnLogout -= FacebookLogout;
    }

    private void FacebookAvatarReady(Sprite sprite)
    {
        FacebookAvatar = sprite;
    }

    private void FacebookLogin(string facebookId)
    {
    }

    private void FacebookLogout()
    {
        // Going through the property raises OnAvatarChange with the default avatar.
        CurrentAvatar = Avatars[0];
    }

    #endregion

    public static bool UseFacebookAvatar
    {
        get
        {
            if (FacebookUtil.Connected)
            {
                return true;
            }
            return false;
        }
    }

    #region SpriteGets

    public Sprite GetLeagueRankIcon(int leagueRank)
    {
        int index = 0;
        // leagueRank indexes PlayerProgression.LeagueRanks; the stored rank picks the sprite and
        // is clamped to the last one when too large.
        index = PlayerProgression.LeagueRanks[leagueRank].LeagueRank;

        if (index >= LeagueRankSprites.Length)
        {
            index = LeagueRankSprites.Length - 1;
        }
        return LeagueRankSprites[index];
    }

    public Sprite GetLeagueRankLevelIcon(int leagueRank)
    {
        int index = 0;
        // Rank levels start at 1, so level 3 maps to index 2; values past the end clamp to the
        // last sprite.
        index = PlayerProgression.LeagueRanks[leagueRank].LeagueRankLevel-1;

        if (index >= LeagueRankLevelSprites.Length)
        {
            index = LeagueRankLevelSprites.Length - 1;
        }
        return LeagueRankLevelSprites[index];
    }

    public Sprite GetLeagueIcon(int leaguePoints)
    {
        int leagueIndex = 0;
        return GetLeagueIcon(leaguePoints, ref leagueIndex);
    }

    public Sprite GetLeagueIcon(int leaguePoints, ref int leagueIndex)
    {
        leagueIndex = 0;
        // Converts points to a league index, clamps it to the last icon and hands the used index
        // back through leagueIndex.
        leagueIndex = PlayerProgression.GetLeagueIndex(leaguePoints);

        if (leagueIndex >= LeagueIconsSingleSprites.Length)
        {
            leagueIndex = LeagueIconsSingleSprites.Length - 1;
        }
        return LeagueIconsSingleSprites[leagueIndex];
    }

    #endregion
}
