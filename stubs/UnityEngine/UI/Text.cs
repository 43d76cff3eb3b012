// Stand-in for Unity's UI Text: a plain holder of the text it shows.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public virtual string text { get; set; } = "";
    }
}
