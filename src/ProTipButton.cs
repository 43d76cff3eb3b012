/*
 * A button that shows a tip panel with localized text while it is held and hides the panel on
 * release. Start picks the panel from CustomDialog when one is assigned, otherwise the menu
 * manager's shared panel. The pressed flag keeps repeated pointer-down events from calling Show
 * again until a pointer-up clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Bellaria.Localization;

public class ProTipButton : Button
{
    public string TranslateKey;
    public GameObject CustomDialog;

    private bool _isPressed;
    private ProTipPanel _panel;
    private RectTransform _transform;

    protected override void Start()
    {
        base.Start();

        if (CustomDialog != null)
            _panel = CustomDialog.GetComponent<ProTipPanel>();
        else
            _panel = MenuNavigationUIManager.instance.ProTipPanel;
        _transform = GetComponent<RectTransform>();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        if (!_isPressed)
        {
            // The anchored position is passed on, but the base panel's Show does not use it; only
            // a derived panel could.
            _panel.Show(_transform.anchoredPosition, BellariaLanguageManager.GetText(TranslateKey));
            _isPressed = true;
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        _isPressed = false;
        _panel.Hide();
    }
}
