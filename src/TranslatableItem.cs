using Bellaria.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localised text of a key, formatted with an optional parameter, on the Text beside it.
/// A null key leaves the text to the caller.
/// </summary>
[RequireComponent(typeof(Text))]
public class TranslatableItem : MonoBehaviour
{
    public string DefaultKey;

    private object _parameter;

    private void OnEnable()
    {
        Refresh();
    }

    public void ChangeDefaultKey(string key)
    {
        DefaultKey = key;
        Refresh();
    }

    public void SetParameter(object parameter)
    {
        _parameter = parameter;
        Refresh();
    }

    private void Refresh()
    {
        if (string.IsNullOrEmpty(DefaultKey))
            return;

        if (_parameter != null)
            GetComponent<Text>().text = BellariaLanguageManager.GetText(DefaultKey, _parameter);
        else
            GetComponent<Text>().text = BellariaLanguageManager.GetText(DefaultKey);
    }
}
