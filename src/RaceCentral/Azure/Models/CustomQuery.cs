/*
 * Single-value request body; LoginManager wraps the country code in it.
 */
namespace RaceCentral.Azure.Models
{
    public class CustomQuery<T>
    {
        public CustomQuery(T firstItem)
        {
            this.FirstItem = firstItem;
        }

        public T FirstItem { get; internal set; }
    }
}
