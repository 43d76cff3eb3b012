using System.Linq;
using Bellaria.GameServices;
using CarPerformance = RaceCentral.Enums.CarPerformance;

/// <summary>
/// Unlocks the game service achievements the player's progress has earned. Nothing happens while
/// no game service is in the scene.
/// </summary>
public static class Achievements
{
    public static void CheckAllAchievements()
    {
        foreach (CarData car in PlayerProgression.PurchasedCars.ToList())
        {
            TryUpdateCarAchievements(car.CarPerformanceClass);
        }
        TryUpdateTrackAchievements();
    }

    public static void TryUpdateTrackAchievements()
    {
        if (BellariaGameService.Instance != null && PlayerProgression.LocalPlayerStats != null && PlayerProgression.LocalPlayerStats.createdTracks > 0)
            BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.TrackPublished);
    }

    /// <summary>
    /// Owning a car of a class unlocks that class's achievement.
    /// </summary>
    public static void TryUpdateCarAchievements(CarPerformance performance)
    {
        if (BellariaGameService.Instance == null)
            return;

        switch (performance)
        {
            case CarPerformance.C:
                BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.ClassC);
                break;
            case CarPerformance.B:
                BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.ClassB);
                break;
            case CarPerformance.A:
                BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.ClassA);
                break;
            case CarPerformance.S:
                BellariaGameService.Instance.UnlockAchievement(BellariaGameService.AchievementType.ClassS);
                break;
        }
    }
}
