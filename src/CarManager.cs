/*
 * Runs one car's in-race behaviour. It places the car on the starting grid, keeps its handling
 * matched to the ground under it, and turns trigger and collision contacts into calls on PC, GM
 * and the static managers, or into events for listeners. Awake starts a 0.1-second distance
 * sampler only when local player stats exist. The grid overload of setCarsPosition sets
 * lastPosition, so without it the first sample measures from the origin. Update polls PC every
 * frame and swaps handling only when the ground code changes, and hit events carry a force of
 * drift speed times 0.02.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using static RaceCentral.Enums;
using RaceCentral.Azure.Models;
using RaceCentral.UI;

public class CarManager : MonoBehaviour
{
	// REFERENCES
	private static CarManager _instance;
	private GameManager GM;
	private GameObject carBodyRend;
	private GameObject carbody;
	private string collisionTag;
	public PlayerControl PC;
	public AiController PCAi;
	private Vector3 carSpawnPoint;
	// VARIABLES
	public int currentCarGroundUsing;
	public bool IsTagChange = false;
	private const float CARVECTOR3Z = -1.7f;

	//EVENTS
	public delegate void CoffinHit(float force, Vector3 position);
	public delegate void ConeHit(float force, Vector3 position);
	public delegate void FenceHit(float force, Vector3 position);
	public delegate void OffroadCutHit();
	public delegate void SnowbankHit(float force);

	public event ConeHit OnConeHit;
	public event FenceHit OnFenceHit;
	public event SnowbankHit OnSnowbankHit;
	public event CoffinHit OnDestructableHit;
	public event OffroadCutHit OnOffroadCutHit;

	// PROPERTIES
	public static CarManager instance
	{
		// Finds the manager in the scene on first use and caches it; Unity's overloaded truth test
		// treats a destroyed instance as missing, so a replacement is looked up again.
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<CarManager>();
			}

			return _instance;
		}
	}

	//--------------EVENTS--------------
	void OnDisable()
	{
		// Removes PC's two off-road handlers from OnOffroadCutHit and stops distance sampling, so
		// a disabled car neither fires off-road effects nor adds distance.
		if (PC != null)
		{
			OnOffroadCutHit -= PC.CutOffRoadHit;
			OnOffroadCutHit -= PC.FXHandlr.PlayOffRoadEffect;
		}
		CancelInvoke("CalculateDistance");
	}
	// Use this for initialization
	void Awake()
	{
		// GM is assigned only when an object named GameManager exists; the finish-line and
		// checkpoint triggers call GM.
		if (GameObject.Find("GameManager") != null)
		{
			setUp();
		}
		if(PlayerProgression.LocalPlayerStats != null)
		{
			InvokeRepeating("CalculateDistance", 0.1f, 0.1f);
		}
	}
	// Update is called once per frame
	void Update()
	{
		// A code with no branch below, such as 5, still updates currentCarGroundUsing but leaves
		// the current handling values in place.
		if (currentCarGroundUsing != PC.checkCarPlaceGround())
		{
			currentCarGroundUsing = PC.checkCarPlaceGround();

			if (currentCarGroundUsing == 0)
			{
				PC.getOrginalCarValues();
			}
			else if (currentCarGroundUsing == 2)
			{
				PC.setTrimCarValues();
			}
			else if (currentCarGroundUsing == 3)
			{
				PC.setSandCarValues();
			}
			else if (currentCarGroundUsing == 1)
			{
				PC.setGravelCarValues();
			}
			else if (currentCarGroundUsing == 4)
			{
				PC.setGrassCarValues();
			}
			else if (currentCarGroundUsing == 8)
			{
				PC.setGraveOffroadCarValues();
			}
			else if (currentCarGroundUsing == 9)
			{
				PC.setSnowCarValues();
			}
			else if (currentCarGroundUsing == 11)
			{
				PC.setSnowOffroadCarValues();
			}
		}
	}

	// CalculateDistance
	void CalculateDistance()
	{
		// Adds the straight XY distance moved since the previous sample, e.g. (0,0) to (3,4) adds
		// 5, then moves the reference point forward.
		PlayerProgression.LocalPlayerStats.totalDistance += Vector2.Distance(transform.position, lastPosition);
		lastPosition = transform.position;
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		// A lap counts only when every checkpoint has been driven; the finished lap is closed
		// before the next one starts.
		if (coll.name.Equals(RaceCentral.Enums.FINISHLINE) && TrackManager.instance.isAllCheckpointsDriven())
		{
			GameSoundManager.instance.PlayLapSound();
			GM.FinishLap();
			GM.StartLap();
		}
		if (coll.tag.Equals(RaceCentral.Enums.CHECKPOINT))
		{
			GM.getCheckPoint(coll.gameObject);
		}
		if (coll.tag.Equals("jump"))
		{
			// A ramp is ignored while the car is already airborne, so a jump cannot restart
			// mid-air.
			if(PC.CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air)
			{
				PC.jumpCar();
			}
		}
		// RoadTags entries 5 and 6 pair with the exit handlers in OnTriggerExit2D, which undo each
		// effect when the car leaves the area.
		if (coll.tag.Equals(RaceCentral.Enums.RoadTags[5]))
		{
			PC.HitOil();
		}
		if (coll.tag.Equals(RaceCentral.Enums.RoadTags[6]))
		{
			PC.HitSpeedArrow();
		}
		// Raised only when there are subscribers, so a null delegate is never invoked.
		if (coll.tag.Equals(RaceCentral.Enums.RoadTags[7]) && OnOffroadCutHit != null)
		{
			OnOffroadCutHit();
		}
		if (coll.gameObject.tag.Equals("destructable"))
		{
			// Force scales with drift speed, e.g. 50 gives 1; the object is destroyed only after
			// listeners have received its position.
			float carHitForce = PC.carCurrentDriftSpeed * 0.02f;
			
			if(OnDestructableHit != null)
			{
				OnDestructableHit(carHitForce, coll.transform.position);
			}
			Destroy(coll.gameObject);
		}
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		if (coll.tag.Equals(RaceCentral.Enums.RoadTags[5]))
		{
			PC.ExitOil();
		}
		if (coll.tag.Equals(RaceCentral.Enums.RoadTags[6]))
		{
			PC.ExitSpeedArrow();
		}
		if (coll.tag.Equals(RaceCentral.Enums.RoadTags[10]))
		{

			PC.ExitBonusBoost();
		}
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag.Equals("wall"))
		{
			float carHitForce = PC.carCurrentDriftSpeed * 0.02f;

			if(OnFenceHit != null)
			{
				// The first contact point gives listeners the place of impact.
				OnFenceHit(carHitForce, coll.contacts[0].point);
			}
		}
		else if (coll.gameObject.tag.Equals("wheelpile"))
		{
			float carHitForce = PC.carCurrentDriftSpeed * 0.02f;

			if (OnConeHit != null)
			{
				OnConeHit(carHitForce, coll.contacts[0].point);
			}
		}
	}

	public void setUp()
	{
		GM = GameObject.Find("GameManager").GetComponent<GameManager>();
	}
	private Vector3 lastPosition;
	public void setCarsPosition(int GridPlace, string startLineDir,GameObject carBodyRend, int CarsStartPlace, int paramTrackWidth, GameObject paramHat = null)
	{
		carbody = Instantiate(carBodyRend);
		carbody.name = carBodyRend.name;
		int selectedSkinInt = 0;
		// Outside Event mode the skin comes from the purchased entry, and in Event mode from
		// selectedCar. In both cases a car missing from PurchasedCars, or a skin string that does
		// not parse, gets skin 0.
		int index = PlayerProgression.PurchasedCars.FindIndex(x => x.Code == GameManager.selectedCar.Code);
		if (GameManager.CurrentGameMode != GameModes.Event)
		{
			if (index >= 0)
				int.TryParse(PlayerProgression.PurchasedCars[index].Skin, out selectedSkinInt);
			else
				index = 0;
		}
		else
		{
			if(index >= 0)
				int.TryParse(GameManager.selectedCar.Skin, out selectedSkinInt);
			else
				index = 0;
		}
		if (carbody.GetComponent<CarSkin>() != null)
		{
			carbody.GetComponent<CarSkin>().ChangeSkin(selectedSkinInt);
		}

		// The local position is saved and restored because SetParent keeps world position by
		// default, which would move the body off its prefab offset.
		Vector3 carLoc = carbody.transform.localPosition;
		carbody.transform.SetParent(transform);
		carbody.transform.localPosition = carLoc;

		if (paramHat != null)
		{
			// A hat copy goes under every child named Special, reset to zero offset and unit
			// scale.
			Transform[] transforms = carbody.GetComponentsInChildren<Transform>();
			for (int i = 0; i < transforms.Length; i++)
			{
				if (transforms[i].name.Equals("Special"))
				{
					Transform hatTransform = transforms[i];
					GameObject addHat = Instantiate(paramHat);
					addHat.transform.SetParent(hatTransform.transform);
					addHat.transform.localPosition = new Vector3(0, 0, 0);
					addHat.transform.localScale = new Vector3(1, 1, 1);
				}
			}
		}
		
		// Even start places sit on one side of the grid line and odd places on the other, two to a
		// row 7 units apart. Places 0 and 1 both get -7 along the axis, and places 2 and 3 get
		// -21; rotation follows the start direction.
		float diffX = 0, diffY=0,zrotation=0;
		if (startLineDir.Equals(RaceCentral.Enums.RIGHT))
		{
			if (CarsStartPlace % 2 == 0)
			{
				diffY = -6.5f;
				diffX = -7*(CarsStartPlace+1);
			}
			else
			{
				diffY = 6.5f;
				diffX = -7 *CarsStartPlace;
			}
			zrotation = 0;
		}
		else if (startLineDir.Equals(RaceCentral.Enums.UP))
		{
			if (CarsStartPlace % 2 == 0)
			{
				diffX = -6.5f;
				diffY = -7 * (CarsStartPlace + 1);
			}
			else
			{
				diffX = 6.5f;
				diffY = -7 * (CarsStartPlace);
			}
			zrotation = 90;
		}
		else if (startLineDir.Equals(RaceCentral.Enums.LEFT))
		{
			if (CarsStartPlace % 2 == 0)
			{
				diffY = -6.5f;
				diffX = 7 * (CarsStartPlace + 1);
			}
			else
			{
				diffY = 6.5f;
				diffX = 7 * (CarsStartPlace);
			}
			zrotation = 180;
		}
		else if (startLineDir.Equals(RaceCentral.Enums.DOWN))
		{
			if (CarsStartPlace % 2 == 0)
			{
				diffX = -6.5f;
				diffY = 7 * (CarsStartPlace + 1);
			}
			else
			{
				diffX = 6.5f;
				diffY = 7* (CarsStartPlace);
			}
			zrotation = 270;
		}

		// Grid cells are 50 units, with 25 reaching the cell centre and rows running downward. For
		// GridPlace 7, width 5, RIGHT and start place 0 the point is (118, -81.5), which the 0.6
		// scale turns into (70.8, -48.9).
		carSpawnPoint = new Vector3(GridPlace % paramTrackWidth * 50 + 25 +diffX, -(GridPlace / paramTrackWidth) * 50 - 25+diffY);
		gameObject.transform.Rotate(new Vector3(0, 0, zrotation));
		gameObject.transform.position = new Vector3(carSpawnPoint.x*0.6f, carSpawnPoint.y*0.6f, 0);
		// The camera jumps there at once, keeping its vertical offset, and lastPosition is reset
		// so the spawn move is not counted as distance.
		ProCamera2D.Instance.MoveCameraInstantlyToPosition(new Vector2(carSpawnPoint.x * 0.6f, carSpawnPoint.y * 0.6f + ProCamera2D.Instance.OverallOffset.y));
		lastPosition = gameObject.transform.position;
	}
	/// <summary>
	/// Places the car at a given world position with only the direction's rotation. The body goes
	/// under the object named Car, a CarSkin on the body is required, and lastPosition is left
	/// unchanged.
	/// </summary>
	public void setCarsPosition(Vector2 paramPosition, string startLineDir, GameObject carBodyRend)
	{
		carbody = Instantiate(carBodyRend);
		carbody.name = carBodyRend.name;
		int selectedSkinInt = 0;

		int.TryParse(GameManager.selectedCar.Skin, out selectedSkinInt);
		carbody.GetComponent<CarSkin>().ChangeSkin(selectedSkinInt);
		Vector3 carLoc = carbody.transform.localPosition;
		carbody.transform.SetParent(GameObject.Find("Car").transform);
		carbody.transform.localPosition = carLoc;
		float zrotation = 0;
		if (startLineDir.Equals (RaceCentral.Enums.RIGHT)) {
			zrotation = 0;
		}
		else if (startLineDir.Equals (RaceCentral.Enums.UP))
		{
			
			zrotation = 90;
		}
		else if (startLineDir.Equals (RaceCentral.Enums.LEFT))
		{
			
			zrotation = 180;
		}
		else if (startLineDir.Equals (RaceCentral.Enums.DOWN))
		{
			zrotation = 270;
		}
		gameObject.transform.Rotate(new Vector3(0, 0, zrotation));
		gameObject.transform.position = new Vector3(paramPosition.x, paramPosition.y, 0);
	}
}
