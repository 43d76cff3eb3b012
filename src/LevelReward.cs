/*
 * A plain data record describing what is granted at a level. LevelRewardType is nullable, so a
 * reward can carry no type.
 */
using RaceCentral.Azure.Models;
using UnityEngine;

public class LevelReward {
  public LevelReward() {}
  public int ExperienceNeeded { get; set; }
  public LevelRewardType? LevelRewardType { get; set; }
  public int Level { get; set; }
  public int TrackBlockSprite { get; set; }
  public int TrackBlockType { get; set; }
  public int NewUpgradeLevel { get; set; }
  public int RewardValue { get; set; }
  public string NewCar { get; set; }
}
