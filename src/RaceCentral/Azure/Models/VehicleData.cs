/*
 * A vehicle with id, code and skin, plus its grip, top speed and turn speed upgrade counts.
 */
namespace RaceCentral.Azure.Models
{
	public class VehicleData
	{
		public VehicleData() { }

		public string Id { get; set; }
		public string Code { get; set; }
		public string Skin { get; set; }
		public int GripUpgrades { get; set; }
		public int TopSpeedUpgrades { get; set; }
		public int TurnSpeedUpgrades { get; set; }
	}
}
