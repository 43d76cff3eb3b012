using static RaceCentral.Enums;

/// <summary>
/// What the car is on and doing: the surface, whether it drives, drifts or flies, and any booster.
/// A value: PlayerControl hands out copies, so a kept copy shows what changed since.
/// </summary>
public struct CarState
{
    public Surface Surface;
    public SurfaceAction SurfaceAction;
    public SurfaceBooster SurfaceBooster;
}

/// <summary>
/// Which way the player steers.
/// </summary>
public struct CarTurning
{
    public TurningAction TurningAction;
}
