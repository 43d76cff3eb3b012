/*
 * Groups what a publish operation carries: map data, a highscore, ghost car data and a slot
 * number. All members are plain settable properties with no logic.
 */
namespace RaceCentral.Azure.Models
{
    public class PublishData
    {
        #region Constructors (1) 

        public PublishData()
        {
        }

        #endregion Constructors 

        #region Properties (4) 

        public MapData MapData { get; set; }

        public BaseHighscore Highscore
        {
            get;
            set;
        }

        public GhostCarData GhostCarData { get; set; }

        public int Slot { get; set; }
        #endregion Properties 
    }
}
