/*
 * Experience needed to reach one level, and the reward type of that level.
 */
namespace RaceCentral.Azure.Models
{
    public class LevelCap
    {
        public LevelCap() { }

        public string Id { get; set; }

        public int Level { get; set; }

        public int LevelRewardType { get; set; }

        public int ExperienceNeeded { get; set; }
    }
}
