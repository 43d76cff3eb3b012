// The career's bosses: prefabs that the MenuScene's and the GameScene's BossManager both list, so the boss map and
// ghost loaded in the menu are the ones raced. Boss 0 is the tutorial's; bosses 1-5 race the server's maps boss-1..5
// and reward their boss car (Constants.BOSSCARS) from the cars' values asset.
using System.Linq;
using RaceCentral;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        static Boss[] bosses;

        public static Boss[] Bosses()
        {
            if (bosses != null) return bosses;
            CarValues();
            Car[] cars = Resources.Load<GameObject>("CarValuesPrefab").GetComponentsInChildren<Car>(true);
            SceneContent s = new SceneContent();
            bosses = Enumerable.Range(0, 6).Select(i =>
            {
                Boss boss = s.Prefab<Boss>("Boss" + i).GetComponent<Boss>();
                boss.BossId = i;
                boss.Name = "Boss " + i;
                boss.MapId = i == 0 ? "" : "boss-" + i;
                boss.RewardCoins = 1000 * i;
                boss.RewardCar = cars.First(c => c.CarCode == (i == 0 ? Enums.DEFAULTCAR : Constants.BOSSCARS[i - 1]));
                return boss;
            }).ToArray();
            s.Wire();
            return bosses;
        }

        /// <summary>The boss result panel: its animator, the car model control and the row of reward cards.</summary>
        public static GameObject BossResult(SceneContent s, Component dialog)
        {
            RaceCentral.UI.BossResultPanel panel = s.Add<RaceCentral.UI.BossResultPanel>(null, false, dialog.transform);
            s.On<Animator>(panel);
            s.On<Block3dModelsControl>(panel);
            panel.RewardContainer = s.Add<RaceCentral.UI.List>("RewardContainer", true, panel.transform);
            s.On<UnityEngine.UI.HorizontalLayoutGroup>(panel.RewardContainer);
            return panel.gameObject;
        }
    }
}
