// Stands in for the Unity engine (UI): ScrollRect, the layout groups and LayoutRebuilder, plain holders of their
// settings; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        RectTransform contentRect;

        // The scrolled content; a scene's scroll view has one, so a "Content" child is made when none was set.
        public RectTransform content
        {
            get
            {
                if (contentRect == null)
                {
                    GameObject child = new GameObject("Content");
                    child.transform.SetParent(transform, false);
                    contentRect = child.GetComponent<RectTransform>();
                }
                return contentRect;
            }
            set { contentRect = value; }
        }

        public Vector2 normalizedPosition { get; set; }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public int constraintCount { get; set; } = 2;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
