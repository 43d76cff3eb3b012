/*
 * Two-value request body; the values are set by the constructor or from within the assembly.
 */
namespace RaceCentral.Azure.Models
{
    public class CustomQuery<T, Y>
    { 
        public CustomQuery(T firstItem, Y secondItem)
        {
            this.FirstItem = firstItem;
            this.SecondItem = secondItem;
        }

        public T FirstItem { get; internal set; }
        public Y SecondItem { get; internal set; }
    }
}
