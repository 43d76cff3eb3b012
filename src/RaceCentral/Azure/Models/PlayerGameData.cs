/*
 * Holds a player's game data as a data string with a separate serialization version string, plus
 * device info, a remaining-time span and a ticket id. It also carries user id, password and Apple,
 * Facebook and Google account ids as public fields rather than properties. No member contains
 * logic; every value is simply set and read by callers.
 */
using System;

namespace RaceCentral.Azure.Models
{
    public class PlayerGameData
    {
        #region Constructors (1) 

        public PlayerGameData()
        {
            
        }

        #endregion Constructors 

        #region Properties (5) 

        public Bellaria.DeviceInfo DeviceInfo
        {
            get;
            set;
        }
      
        public string DataString { get; set; }
        public string SerializationVersion { get; set; }
        public TimeSpan TimeLeft { get; set; }

        public string TicketId
        {
            get;
            set;
        }

        #endregion Properties 

        #region Fields (5) 

        public string AppleId;
        public string FacebookId;
        public string GoogleId;
        public string UserId;
        public string UserPassword;

        #endregion Fields 
    }

   
}
