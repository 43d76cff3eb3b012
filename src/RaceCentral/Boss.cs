/*
 * Describes one boss race. It holds identity, art, dialogue lines and coin and car rewards, plus
 * the map, ghost and high score that BossBackendHandler fills in from the server.
 * GetRewardWithMultiplier scales RewardCoins by the player's combined non-coin multipliers.
 */
using UnityEngine;
using RaceCentral.Azure.Models;

namespace RaceCentral
{
    public class Boss : MonoBehaviour
    {

        public string MapId;
        public int BossId;
        public string Name;
        public int RewardCoins;
        public BaseHighscore BossHighScore;
        public int CurrentLeagueRank;

        public int CurrentLeagueLevel;
        public Sprite BossSprite;
        public Sprite BossNameSprite;
        public Car RewardCar;
        [HideInInspector]
        public bool Initialized = false;
        public GhostCarData BossGhost;
        public MapData BossMap;
        public string[] Lines;
        public string StartLine, RaceEndLineWin, RaceEndLineLose;

        public string TrackBuild;

        /// <summary>
        /// The cast truncates toward zero, so 101 coins with a multiplier of 1.25 gives 126.
        /// </summary>
        public int GetRewardWithMultiplier
        {
            get { return (int)(RewardCoins * PlayerProgression.MultiplierData.NotCoinMultipliersCombined); }
        }
    }
}
