namespace Bellaria.Azure
{
    /// <summary>
    /// A request stamped with the API and login version of the running build.
    /// </summary>
    public interface IVersioned
    {
        string ApiVersion { get; set; }
        int LoginVersion { get; set; }
    }
}
