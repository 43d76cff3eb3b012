// Stands in for the Unity engine (UI): Text, a plain holder of the text it shows.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
