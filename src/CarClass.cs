/// <summary>
/// The kind of car a Car prefab declares: street, rally or race.
/// </summary>
public enum CarClass
{
    Street,
    Rally,
    Race
}
