/*
 * Player record that extends CompactPlayer with compact team data, a nullable team role, coin,
 * ticket and experience counts, and an email address.
 */
namespace RaceCentral.Azure.Models
{
    public class Player : CompactPlayer
    {
        public Player() { }

        public TeamCompactData TeamData { get; set; }
        public TeamRole? TeamRole { get; set; }
        public int Coins { get; set; }
        public int Tickets { get; set; }
        public int Experience { get; set; }
        public string Email { get; set; }
    }
}
