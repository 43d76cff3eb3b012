/*
 * A tip panel that sets its text and activates itself on Show and deactivates on Hide. IsVisible
 * stops a second Show from overwriting the text while the panel is already shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProTipPanel : MonoBehaviour
{
    protected bool IsVisible;
    public Text ProTipText;
    public Image PanelImage;

    private Button _button;

    public virtual void Show(Vector2 position, string text)
    {
        if (!IsVisible)
        {
            ProTipText.text = text;
            IsVisible = true;
            gameObject.SetActive(true);
        }
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
        IsVisible = false;
    }
}
