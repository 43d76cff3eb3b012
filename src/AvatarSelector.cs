using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks the player's avatar with previous/next buttons; with the Facebook picture switched on
/// the Facebook picture is the avatar. A new pick is stored through PlayerApi.UpdateAvatar.
/// </summary>
public class AvatarSelector : MonoBehaviour
{
    public Image AvatarPreviewImage;
    public FacebookPictureToggle FacebookToggle;

    private int _index;

    public Sprite CurrentAvatar
    {
        get
        {
            if (FacebookToggle.ToggleObject.isOn && AvatarManager.instance.FacebookAvatar != null)
                return AvatarManager.instance.FacebookAvatar;
            return AvatarPreviewImage.sprite;
        }
    }

    private void OnEnable()
    {
        Sprite[] avatars = AvatarManager.instance.Avatars;
        _index = System.Array.IndexOf(avatars, AvatarManager.instance.CurrentAvatar);
        if (_index < 0)
            _index = 0;
        AvatarPreviewImage.sprite = avatars[_index];
    }

    public void OnPreviousButtonClick()
    {
        ChangeAvatar(_index - 1);
    }

    public void OnNextButtonClick()
    {
        ChangeAvatar(_index + 1);
    }

    private void ChangeAvatar(int index)
    {
        Sprite[] avatars = AvatarManager.instance.Avatars;
        _index = (index + avatars.Length) % avatars.Length;
        AvatarPreviewImage.sprite = avatars[_index];
        AvatarManager.instance.CurrentAvatar = CurrentAvatar;
        RaceCentralClient.PlayerApi.UpdateAvatar(avatars[_index].name);
    }
}
