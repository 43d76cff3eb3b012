/*
 * Three-value request body; as with the smaller variants, the values are set by the constructor or
 * from within the assembly.
 */
namespace RaceCentral.Azure.Models
{
    public class CustomQuery<T, Y, Z>
    {
        public CustomQuery(T firstItem, Y secondItem, Z thirdItem)
        {
            this.FirstItem = firstItem;
            this.SecondItem = secondItem;
            this.ThirdItem = thirdItem;
        }

        public T FirstItem { get; internal set; }
        public Y SecondItem { get; internal set; }
        public Z ThirdItem { get; internal set; }
    }
}
