namespace Bellaria
{
    /// <summary>
    /// The device a report or backup comes from; only sent to the server.
    /// </summary>
    public class DeviceInfo
    {
        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
    }
}
