/*
 * Holds the player's coins, experience and level in memory only. A new level is staged with
 * setPlayerTempLevel and becomes what getPlayerLevel returns only after SavePlayerLevel copies it
 * over. Both levels start at 1; coins and experience start at 0.
 */
using RaceCentral.Azure.Models;
using UnityEngine;
using UnityEngine.UI;

namespace RaceCentral.Managers {
    public class PlayerManager : MonoBehaviour {
        int coins;
        int Experience;
        int level = 1;
        int tempLevel = 1;
        public int getPlayerLevel(){
            return this.level;
        }
        public int getPlayerTempLevel()
        {
            return this.tempLevel;
        }
        public int getPlayerCoins() {
            return this.coins;
        }
        public int getPlayerExperience(){
            return Experience;
        }
        public void setPlayerTempLevel(int paramLevel){
            this.tempLevel = paramLevel;
        }
        public void SavePlayerLevel(){
            this.level = tempLevel;
        }
        public void setPlayerCoins(int paramCoins){
            this.coins = paramCoins;
        }
        public void setPlayerExperience(int paramExp){
            this.Experience = paramExp;
        }        
    }
}
