/*
 * Resizes a RectTransform fill along one axis, either at once or through a coroutine that eases
 * the size with SmoothDamp frame by frame. The fields previousSize and velocity hold the last
 * drawn size and the damping speed between calls. UpdateBar stops the animation it started last
 * before it starts a new one. It does nothing while the object is inactive in the hierarchy,
 * because Unity will not start coroutines there.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BaseProgressBar : MonoBehaviour
{
    public RectTransform BarFill;
    protected float previousSize = 0f;
    protected float velocity = 0f;
    private Coroutine _currentCoroutine = null;

    public enum Orientation { Horizontal, Vertical };

    protected IEnumerator BarAnimation(float size, Orientation orientation = Orientation.Horizontal, float speed = 0.75f)
    {
        // When the target is smaller, the animation restarts from zero and grows to the target,
        // because the loop below only runs while the size is under the target.
        if (size < previousSize)
        {
            previousSize = 0f;
        }

        // SmoothDamp only approaches its target and never quite reaches it, so the 0.05 margin
        // ends the loop when the size is close enough. For example, with a target of 100 the loop
        // stops after passing 99.95, and the snap below then sets exactly 100.
        while (previousSize < (size - 0.05f))
        {
            previousSize = Mathf.SmoothDamp(previousSize, size, ref velocity, speed);

            switch (orientation)
            {
                case Orientation.Horizontal:
                    BarFill.sizeDelta = new Vector2(previousSize, BarFill.sizeDelta.y);
                    break;
                case Orientation.Vertical:
                    BarFill.sizeDelta = new Vector2(BarFill.sizeDelta.x, previousSize);
                    break;
                default:
                    break;
            }
            yield return null;
        }

        // This snaps to the exact target so the bar never stays a fraction short.
        previousSize = size;

        switch (orientation)
        {
            case Orientation.Horizontal:
                BarFill.sizeDelta = new Vector2(previousSize, BarFill.sizeDelta.y);
                break;
            case Orientation.Vertical:
                BarFill.sizeDelta = new Vector2(BarFill.sizeDelta.x, previousSize);
                break;
            default:
                break;
        }

        // The handle is cleared so that UpdateBar does not try to stop a coroutine that has
        // already finished.
        _currentCoroutine = null;
    }

    protected virtual void OnDisable()
    {
    }

    //bar width animation per scene entry
    public void UpdateBar(float width, Orientation orientation = Orientation.Horizontal, float speed = 0.75f, bool animate = false)
    {
        if (_currentCoroutine != null)
        {
            StopCoroutine(_currentCoroutine);
        }

        // When the object is inactive, neither branch runs, so previousSize keeps its old value.
        if (this.gameObject.activeInHierarchy)
        {
            if (animate)
            {
                _currentCoroutine = StartCoroutine(BarAnimation(width, orientation, speed));
            }
            else
            {
                switch (orientation)
                {
                    case Orientation.Horizontal:
                        BarFill.sizeDelta = new Vector2(width, BarFill.sizeDelta.y);
                        break;
                    case Orientation.Vertical:
                        BarFill.sizeDelta = new Vector2(BarFill.sizeDelta.x, width);
                        break;
                    default:
                        break;
                }
                // previousSize is kept in step so that a later animated call starts from the width
                // shown now.
                previousSize = width;
            }
        }
    }
}
