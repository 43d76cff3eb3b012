namespace Bellaria.Core
{
    /// <summary>
    /// One ghost sample: the seconds since the recording started, the car's position and its
    /// rotation as Euler angles.
    /// </summary>
    [System.Serializable]
    public class DataPoint
    {
        public float Time;
        public BellariaVector3 Position;
        public BellariaVector3 Rotation;
    }
}
