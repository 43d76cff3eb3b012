using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scrolling piece bar of the track editor. While a piece is dragged out of it the bar does
/// not scroll; its position is kept between the width points of the shown theme.
/// </summary>
public class BarScrollControl : MonoBehaviour
{
    public Transform MyTransform;
    public ScrollRect ScrollRect;

    private float _startPoint;
    private float _endPoint;
    private bool _isDrag;

    public void SetWidthPoints(float startPoint, float endPoint)
    {
        _startPoint = startPoint;
        _endPoint = endPoint;
    }

    public void setIsDrag(bool isDrag)
    {
        _isDrag = isDrag;
        ScrollRect.enabled = !isDrag;
    }

    private void LateUpdate()
    {
        if (_isDrag)
            return;
        Vector3 position = MyTransform.localPosition;
        position.x = Mathf.Clamp(position.x, -_startPoint, _endPoint);
        MyTransform.localPosition = position;
    }
}
