using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A horizontal strip of items (cars, event tracks): the strip is placed so that the chosen item
/// is in view.
/// </summary>
public class ScrollRectSnap : MonoBehaviour
{
    public ScrollRect ScrollRect;

    private RectTransform[] _objects;

    public void SetBarXposition(float x)
    {
        RectTransform content = ScrollRect.content;
        content.anchoredPosition = new Vector2(x, content.anchoredPosition.y);
    }

    public void SetObjectsTransforms(RectTransform[] objects)
    {
        _objects = objects;
    }
}
