/*
 * Manages garage car selection: it reads the Car components under a prefab loaded from Resources,
 * keeps the chosen car's details in the shared GameManager.selectedCar record, buys cars with
 * coins into PlayerProgression.PurchasedCars, and steps through cars in Constants.CARORDER grouped
 * by performance class. SelectCar fills selectedCar from a Car and, for owned cars, calls
 * SetCarValues, which pushes tuned stats onto the CarControl found on the GameManager object. That
 * call has to come first, because SelectCar then reads tuning-bar values back from the same
 * CarControl. Browsing helpers choose which Car to pass to SelectCar, changing selectedCar's
 * performance class as they wrap around the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellaria.AnalyticsSystem;
using RaceCentral.Azure.Models;
using static RaceCentral.Enums;
using CarPerformance = RaceCentral.Enums.CarPerformance;
using RaceCentral.System;
using RaceCentral.UI;
using UnityEngine;

public class CarSelectHandler : MonoBehaviour
{
	/// <summary>
	/// Cached singleton; the getter fills it with FindObjectOfType on first use. Because Unity's
	/// null check also treats a destroyed component as null, a destroyed handler is looked up
	/// again.
	/// </summary>
	private static CarSelectHandler _instance;
	/// <summary>
	/// Returns null if no CarSelectHandler exists in the loaded scenes, so callers outside the
	/// garage scene must allow for that.
	/// </summary>
	public static CarSelectHandler instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<CarSelectHandler>();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// CarControl on the object named "GameManager", assigned lazily in SetCarValues. SelectCar
	/// reads its tuned values right after SetCarValues has set it.
	/// </summary>
	private CarControl CC;

	/// <summary>
	/// Hat index copied from the saved data of the last owned car passed to SelectCar.
	/// </summary>
	private int CurrentHat;
	private GameObject _carValuesObj;
	
	/// <summary>
	/// Calls GetComponentsInChildren on every access, so each read builds a new array whose order
	/// follows the prefab's child order. Indexes returned by the lookup methods refer to that
	/// order.
	/// </summary>
	private Car[] CarValues
	{
		get
		{
			return CarValuesObj.GetComponentsInChildren<Car>();
		}
	}
	
	/// <summary>
	/// Loads "CarValuesPrefab" on first use. If Resources.Load returns null, the load is tried
	/// again on every access.
	/// </summary>
	private GameObject CarValuesObj
	{
		get
		{
			if (_carValuesObj == null)
			{
				this.CarValuesObj = Resources.Load<GameObject>("CarValuesPrefab");
			}
			return _carValuesObj;
		}
		set
		{
			this._carValuesObj = value;
		}
	}

	/// <summary>
	/// When true, boss cars that are not owned can also be reached while browsing and by the
	/// class-first lookup.
	/// </summary>
	public bool ShowBossCars = false;

	/// <summary>
	/// Parses selectedCar.Skin as an int: "2" gives 2, and any text that does not parse gives 0,
	/// because TryParse sets the out value to 0 on failure.
	/// </summary>
	public int SelectedSkin
	{
		get
		{
			int convertedSkin = 0;
			if (int.TryParse(GameManager.selectedCar.Skin, out convertedSkin))
			{
				return convertedSkin;
			}
			return convertedSkin;
		}
	}

	/// <summary>
	/// Has three outcomes. An owned car is simply reselected. An affordable car is bought, saved
	/// and selected. Otherwise a ticket-conversion dialog opens with the shortfall. The garage
	/// buttons are refreshed in every case.
	/// </summary>
	public void BuyCar()
	{
		// Matches by Code, so buying a car the player already owns never charges coins again.
		for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
		{
			if (GameManager.selectedCar.Code.Equals(PlayerProgression.PurchasedCars[i].Code))
			{
				// Car already purchased
				SelectCar(GetCarValuesWithCarcode(GameManager.selectedCar.Code));
				PlayerProgression.LastUsedCar = GameManager.selectedCar.Code;
				UIManager.instance.GetMenu<GarageMenu>().CheckButtons(GameManager.selectedCar.Code, GameManager.selectedCar.Cost);
				return;
			}
		}
		// Cost here is the value SelectCar stored, which already includes the remote price
		// multiplier when a config is loaded.
		if (PlayerProgression.Coins >= GameManager.selectedCar.Cost)
		{
			// Car purchaced with tickets
			CarData c = new CarData();
			c.Code = GameManager.selectedCar.Code;
			c.Skin = "0";
			// Each new car starts all three upgrades at the first upgrade level of its performance
			// class.
			c.GripUpgrade = PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass);
			c.TopSpeedUpgrade = PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass);
			c.TurnSpeedUpgrade = PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass);
			c.CarPerformanceClass = GameManager.selectedCar.CarPerformanceClass;
			c.OwnSkins = new List<int>();
			c.OwnSkins.Add(0);
			Achievements.TryUpdateCarAchievements(c.CarPerformanceClass);
			PlayerProgression.PurchasedCars.Add(c);
            // Keeps PurchasedCars sorted by Code after every purchase. Index-based results such as
            // GetPurchasedCarBodys follow this order.
            PlayerProgression.PurchasedCars = PlayerProgression.PurchasedCars.OrderBy(x => x.Code).ToList();

            // Update data
            StatsTransaction transaction = new StatsTransaction(-GameManager.selectedCar.Cost, 0, 0, 0);
            // A negative coin amount in the transaction deducts the car's cost, e.g. a 9000-coin
            // car gives a change of -9000.
            PlayerProgression.UpdateStats(transaction, StatsChangeType.UsedCurrency, Item.Car);
            
            // Analytics
            CustomAnalyticEvents.SendCustomData("PlayerEvent", "car_bought", GameManager.selectedCar.Code);

            // Player data is saved before the car is selected, so the purchase is kept even if the
            // selection or tutorial steps below fail.
            DataUtils.SavePlayerData();
			// Selecting again now finds the car in PurchasedCars, so it takes the owned path with
			// saved upgrades and SetCarValues.
			SelectCar(GetCarValuesWithCarcode(GameManager.selectedCar.Code));
			// The tutorial advances only when a TutorialManager exists and the garage step is
			// still at 0.
			if (TutorialManager.instance != null)
			{
				if (TutorialManager.GarageDone == 0)
				{
					TutorialManager.instance.ProgressSingleTutorial();
				}
			}
		}
		else
		{
            // Ei tarpeeksi rahaa, välitetään järjestelmälle tietämys
			int difference = GameManager.selectedCar.Cost - PlayerProgression.Coins;
			// The shortfall is cost minus coins: a 5000 cost with 3200 coins passes 1800.
			UIDialogManager.instance.ToggleTicketConvert(true, difference);
		}

		// Also reached after a failed purchase, so the buttons always match the current coin
		// balance.
		UIManager.instance.GetMenu<GarageMenu>().CheckButtons(GameManager.selectedCar.Code, GameManager.selectedCar.Cost);
	}
	private void TestCallback(Bellaria.Azure.Result<Player> result)
	{
		if (result.Success)
		{
			CustomAnalyticEvents.SendCustomData("PlayerEvent", "car_bought", GameManager.selectedCar.Code);
		}
	}

	
	
	/// <summary>
	/// Copies display data, price and class from the Car into selectedCar. Owned cars also get
	/// their saved skin, hat and upgrades and are applied to CarControl. Unowned cars get the base
	/// class, skin "0" and preview tuning bars.
	/// </summary>
	public void SelectCar(Car CarValues)
	{
		// A null Car falls back to the "Street1" entry. GetCarValuesWithCarcode returns the first
		// car when that code is missing too.
		if (CarValues == null)
		{
			Debug.LogError("Jotain meni pieleen!\n Autoa ei löydetty.");
			CarValues = GetCarValuesWithCarcode("Street1");
		}
		bool purchased = false;
		// The comparison uses string ==, so codes must match exactly, including case.
		for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
		{
			if (PlayerProgression.PurchasedCars[i].Code == CarValues.CarCode)
			{
				purchased = true;
				GameManager.selectedCar.Skin = PlayerProgression.PurchasedCars[i].Skin;
				CurrentHat = PlayerProgression.PurchasedCars[i].HatIndex;
				GameManager.selectedCar.TopSpeedUpgrade = PlayerProgression.PurchasedCars[i].TopSpeedUpgrade;
				GameManager.selectedCar.GripUpgrade = PlayerProgression.PurchasedCars[i].GripUpgrade;
				GameManager.selectedCar.TurnSpeedUpgrade = PlayerProgression.PurchasedCars[i].TurnSpeedUpgrade;
				
				// Called inside the loop, so CC is set up before the tuning bars below read its
				// values.
				SetCarValues(CarValues);
			}
		}
		// These fields are set for owned and unowned cars alike, after any SetCarValues call in
		// the loop.
		GameManager.selectedCar.Code = CarValues.CarCode;
		GameManager.selectedCar.Manufacturer = CarValues.Manufacturer;
		GameManager.selectedCar.ProductionYear = CarValues.ProductionYear;
		GameManager.selectedCar.Name = CarValues.CarName;
		GameManager.selectedCar.Description = CarValues.Description;
		
		// With a remote config the price is scaled and truncated toward zero: 999 × 1.5 = 1498.5
		// gives 1498.
		if (RaceCentralClient.Config != null)
		{
			GameManager.selectedCar.Cost = (int)(CarValues.CarPrice * RaceCentralClient.Config.CarPriceMultiplier);
		}
		else
		{
			GameManager.selectedCar.Cost = CarValues.CarPrice;	
		}
		
		
		GameManager.selectedCar.CarClass = CarValues.CarClass;

		// Owned cars show bars from the CarControl values that SetCarValues has just tuned.
		// Unowned cars show base values scaled for the first upgrade level of their class.
		if (purchased)
		{
			// Refreshes the tuningbars if the car has been purchased before
			if (GameManager.selectedCar.CarClass == CarClass.Race || GameManager.selectedCar.CarClass == CarClass.Street)
			{
				// Race and Street cars use the asphalt drift, turn and grip values. Every other
				// class uses the gravel ones.
				TuningManager.instance.RefreshBars(CC.DEF_DRIFT_SPEED, CC.carTurnSpeedMax, CC.DEF_GRIP);
			}
			else
			{
				TuningManager.instance.RefreshBars(CC.GravelDriftSpeed, CC.GravelTurnSpeed, CC.GravelGrip);
			}
            // Re-derives the class from the tuning state, since upgrades can lift an owned car out
            // of its base class.
            CheckCarPerformanceClass();
		}
		else
		{
			// An unowned car keeps its prefab class and default skin, because it has no saved
			// upgrades.
			GameManager.selectedCar.CarPerformanceClass = CarValues.Performance;
			GameManager.selectedCar.Skin = "0";
            if (GameManager.selectedCar.CarClass == CarClass.Race || GameManager.selectedCar.CarClass == CarClass.Street)
            {
				// Each stat is scaled by the tuning table entry at the class's first upgrade
				// level: a base of 20 with a table value of 1.1 shows 22.
				TuningManager.instance.RefreshBars(CarValues.DEF_DRIFT_SPEED * Constants.TuningLevelValuesTopSpeed[PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass)],
					CarValues.carTurnSpeedMax * Constants.TuningLevelValuesTurnSpeed[PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass)],
					CarValues.DEF_GRIP * Constants.TuningLevelValuesGrip[PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass)]);
            }
            else
            {
				TuningManager.instance.RefreshBars(CarValues.GravelDriftSpeed * Constants.TuningLevelValuesTopSpeed[PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass)], 
					CarValues.GravelTurnSpeed * Constants.TuningLevelValuesTurnSpeed[PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass)],
					CarValues.GravelGrip * Constants.TuningLevelValuesGrip[PlayerProgression.GetFirstUpgradeLevelInClass(GameManager.selectedCar.CarPerformanceClass)]);
            }
		}

		// Runs after both branches, so the upgrade texts always refresh on selection.
		TuningManager.instance.UpdateUpgradeTextValues(new Player());
		
		
		
		// The preview and buttons are refreshed only while the garage window is open, so selecting
		// from other screens leaves the garage UI untouched.
		if (GameManager.CurrentWindow == Window.GarageMenu)
		{
			GaragePreviewHandler.instance.RefreshPreview(GetCarBodyWithCode(GameManager.selectedCar.Code), SelectedSkin);
			UIManager.instance.GetMenu<GarageMenu>().CheckButtons(GameManager.selectedCar.Code, GameManager.selectedCar.Cost);
		}
	}

	/// <summary>
	/// Skins are numbered 0 to 3 and wrap: 4 becomes 0 and -1 becomes 3, and any value above 3 also
	/// becomes 0. The preview always shows the new skin, but it is saved to the owned car only if
	/// the player owns that skin.
	/// </summary>
	public void ChangeSkin(int paramSkin)
	{
		int nextSkin = paramSkin;
		// Clamping here lets the previous and next arrows pass current ± 1 without checking
		// bounds.
		if (paramSkin > 3)
		{
			nextSkin = 0;
		}
		else if (paramSkin < 0)
		{
			nextSkin = 3;
		}
		GameManager.selectedCar.Skin = nextSkin.ToString();
		try
		{
			// For a car that is not owned, FindIndex returns -1, so the indexer throws. The catch
			// logs it, and only selectedCar.Skin changes.
			int index = PlayerProgression.PurchasedCars.FindIndex(x => x.Code == GameManager.selectedCar.Code);
			// Only owned skins are written back to PurchasedCars, so a locked skin can be
			// previewed without being kept.
			if (PlayerProgression.PurchasedCars[index].OwnSkins.Any(x => x == nextSkin))
			{
				PlayerProgression.PurchasedCars[index].Skin = nextSkin.ToString();
			}
		}
		catch (Exception ex)
		{
			Debug.Log("Skin Error! " + ex);
		}
		
		// SelectedSkin re-parses the string set above, so the preview gets the wrapped value.
		GaragePreviewHandler.instance.RefreshPreview(GetCarBodyWithCode(GameManager.selectedCar.Code), SelectedSkin);
	}

	/// <summary>
	/// Returns true when any purchased car with the given code lists the skin in OwnSkins. It
	/// checks ownership, not which skin is equipped.
	/// </summary>
	public bool IsCurrentSkin(int paramSkin, string paramCarCode)
	{
		if (PlayerProgression.PurchasedCars.Any(x => x.OwnSkins.Contains(paramSkin) && x.Code == paramCarCode))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the Car whose code equals PlayerProgression.LastUsedCar, or null when none matches.
	/// </summary>
	public Car GetLastUsedCar()
	{
		for (int i = 0; i < CarValues.Length; i++)
		{
			if (CarValues[i].CarCode.Equals(PlayerProgression.LastUsedCar))
			{
				return CarValues[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same search as GetLastUsedCar, but it returns the position in CarValues and falls back to 0.
	/// </summary>
	public int GetLastUsedCarIndex()
	{
        for (int i = 0; i < CarValues.Length; i++)
            {
                if (CarValues[i].CarCode.Equals(PlayerProgression.LastUsedCar))
                {
                	return i;
                }
            }
		return 0;
	}

	/// <summary>
	/// Indexes the prefab's children directly. An index outside 0 to GetTotalNumOfCars()-1 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public Car GetCarValuesWithIndex(int paramIndex)
	{
		return CarValues[paramIndex];
	}
	

	/// <summary>
	/// Linear search by exact CarCode. Because of the fallback below, it never returns null while
	/// the prefab holds at least one car.
	/// </summary>
	public Car GetCarValuesWithCarcode(string paramCarcode)
	{
		for (int i = 0; i < CarValues.Length; i++)
		{
			if (CarValues[i].CarCode.Equals(paramCarcode))
			{
				return CarValues[i];
			}
		}
		// An unknown code yields the first car in prefab order rather than null.
		return CarValues[0];
	}

	private int GetPurchasedCarIndex(string paramCarcode)
	{
		for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
		{
			if (PlayerProgression.PurchasedCars[i].Code.Equals(paramCarcode))
			{
				return i;
			}
		}
		return 0;
	}


	/// <summary>
	/// The array lines up with PurchasedCars, which BuyCar keeps sorted by Code. An unknown code
	/// contributes the first car's body.
	/// </summary>
	public GameObject[] GetPurchasedCarBodys()
	{
		GameObject[] bodys = new GameObject[PlayerProgression.PurchasedCars.Count];
		for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
		{
			Car c = GetCarValuesWithCarcode(PlayerProgression.PurchasedCars[i].Code);
			bodys[i] = c.CarBody;
		}
		return bodys;
	}

	/// <summary>
	/// Looks up the body prefab through GetCarValuesWithCarcode, so an unknown code returns the
	/// first car's body.
	/// </summary>
	public GameObject GetCarBodyWithCode(string paramCode)
	{
		GameObject CarBody;
		Car c = GetCarValuesWithCarcode(paramCode);
		CarBody = c.CarBody;
		return CarBody;
	}

	/// <summary>
	/// Count of Car components under the prefab. It is the exclusive upper bound for
	/// GetCarValuesWithIndex.
	/// </summary>
	public int GetTotalNumOfCars()
	{
		return CarValues.Length;
	}

	/// <summary>
	/// Pushes a car's stats onto CarControl. Most values go through the TuningManager helper
	/// matching their upgrade type (grip, turn speed or top speed). The rest, such as sand
	/// slowdowns, RPM, upgrade prices and timers, are passed unchanged.
	/// </summary>
	public void SetCarValues(Car CarValues, VehicleData paramCarData = null)
	{
		// Finds CarControl once, on the object named "GameManager", and reuses it on later calls.
		if (CC == null)
		{
			CC = GameObject.Find("GameManager").GetComponent<CarControl>();
		}

		// Without VehicleData this is a local selection, and the car is remembered as the last
		// used one.
		if (paramCarData == null)
		{
			PlayerProgression.LastUsedCar = CarValues.CarCode;	
		}
		else
		{
			// this is an online race
			CarValues = GetCarValuesWithCarcode(paramCarData.Code);
			// With VehicleData, the Car argument is replaced by the car for the data's code, and
			// its upgrades and skin overwrite selectedCar. LastUsedCar is left unchanged.
			GameManager.selectedCar.TopSpeedUpgrade = paramCarData.TopSpeedUpgrades;
			GameManager.selectedCar.GripUpgrade = paramCarData.GripUpgrades;
			GameManager.selectedCar.TurnSpeedUpgrade = paramCarData.TurnSpeedUpgrades;
			
			GameManager.selectedCar.Code = CarValues.CarCode;
			GameManager.selectedCar.Manufacturer = CarValues.Manufacturer;
			GameManager.selectedCar.ProductionYear = CarValues.ProductionYear;
			GameManager.selectedCar.Name = CarValues.CarName;
			GameManager.selectedCar.Description = CarValues.Description;
			GameManager.selectedCar.CarClass = CarValues.CarClass;

			GameManager.selectedCar.Skin = paramCarData.Skin;
		}
        
        // The class is recomputed before the stats are applied, after any upgrade values from
        // VehicleData have been copied in.
        CheckCarPerformanceClass();
		// Each setter below takes the Car chosen above, which may differ from the argument when
		// VehicleData was given.
		CC.setCarBody(CarValues.CarBody);
		CC.setAcceleration_speed(TuningManager.instance.getTunedGripValue(CarValues.acceleration_speed, false));
		CC.setCarSpeedNormalMin(TuningManager.instance.getTunedGripValue(CarValues.carGripMin, false));
		CC.setCarTurnSpeedChange(TuningManager.instance.getTunedTurnSpeedValue(CarValues.CarTurnSpeedChange, false));
		CC.setCarTurnSpeedMax(TuningManager.instance.getTunedTurnSpeedValue(CarValues.carTurnSpeedMax, false));
		CC.setDEF_DRIFT_SPEED(TuningManager.instance.getTunedMaxSpeedValue(CarValues.DEF_DRIFT_SPEED));
		CC.setDEF_GRIP(TuningManager.instance.getTunedGripValue(CarValues.DEF_GRIP, false));
		CC.setDEF_NORMAL_TURN_SPEED(CarValues.DEF_NORMAL_TURN_SPEED);
		CC.SetSidefriction(TuningManager.instance.getTunedTurnSpeedValue(CarValues.DriftSideFriction, true));
		CC.setDriftSmokeTime(TuningManager.instance.getTunedTurnSpeedValue(CarValues.DriftSmokeTime, false));
		CC.setDriftTurnSpeed(TuningManager.instance.getTunedTurnSpeedValue(CarValues.driftTurnSpeed, false));
		CC.setsandSlowAcceleration(CarValues.sandSlowAcceleration);
		CC.setsandSlowDriftSpeed(CarValues.sandSlowDriftSpeed);
		CC.setsandGrip(CarValues.sandGrip);
		CC.setsandSlowTurnSpeed(TuningManager.instance.getTunedTurnSpeedValue(CarValues.sandSlowTurnSpeed, false));
		CC.setTrimGrip(TuningManager.instance.getTunedGripValue(CarValues.trimGrip, false));
		CC.setTrimTurnSpeed(TuningManager.instance.getTunedTurnSpeedValue(CarValues.trimTurnSpeed, false));
		CC.setMaxSpeedMeterValue(CarValues.MaxSpeedMeterValue);
		CC.setGravelAcceleration(TuningManager.instance.getTunedGripValue(CarValues.GravelAcceleration, false));
		CC.setGravelDriftSpeed(TuningManager.instance.getTunedMaxSpeedValue(CarValues.GravelDriftSpeed));
		CC.setGravelGrip(TuningManager.instance.getTunedGripValue(CarValues.GravelGrip,false));
		CC.setGravelTurnSpeed(TuningManager.instance.getTunedTurnSpeedValue(CarValues.GravelTurnSpeed, false));
		CC.setGrassDriftSpeed(TuningManager.instance.getTunedMaxSpeedValue(CarValues.GrassDriftSpeed));
		CC.setGrasslAcceleration(TuningManager.instance.getTunedGripValue(CarValues.GrassAcceleration, false));
		CC.setGrassGrip(TuningManager.instance.getTunedGripValue(CarValues.GrassGrip, false));
		CC.setGrassTurnSpeed(TuningManager.instance.getTunedTurnSpeedValue(CarValues.GrassTurnSpeed, false));
		CC.SetEngineSound(CarValues.EngineSound);
		CC.SetMinRPM(CarValues.MinRPM);
		CC.SetSkidMarkSideSpeed(TuningManager.instance.getTunedGripValue(CarValues.SkidMarkSideSpeed, false));
		CC.SetCarBodyRotateSpeed(TuningManager.instance.getTunedTurnSpeedValue(CarValues.CarBodyRotateSpeed, true));
		CC.SetCarBodyRotateMax(TuningManager.instance.getTunedTurnSpeedValue(CarValues.CarBodyRotateMax, true));
		CC.SetCarBodyMovingMax(CarValues.CarBodyMovingMax);
		CC.SetOffroadShake(TuningManager.instance.getTunedTurnSpeedValue(CarValues.offroadShake, true));
		CC.SetOffroadShakeTrim(TuningManager.instance.getTunedTurnSpeedValue(CarValues.offroadShakeTrim, true));
		CC.SetOffroadShakeLimit(TuningManager.instance.getTunedTurnSpeedValue(CarValues.offroadShakeLimit, true));
		// Upgrade start prices and timers are copied from the Car without tuning.
		CC.SetTopSpeedUpgradeStartPrice(CarValues.TopSpeedUpgradeStartPrice);
		CC.SetTopSpeedUpgradeTimer(CarValues.TopSpeedUpgradeTimer);
		CC.SetGripUpgradeStartPrice(CarValues.GripUpgradeStartPrice);
		CC.SetGripUpgradeTimer(CarValues.GripUpgradeTimer);
		CC.SetTurnUpgradeStartPrice(CarValues.TurnUpgradeStartPrice);
		CC.SetTurnUpgradeTimer(CarValues.TurnUpgradeTimer);
		CC.SetCarPerformance(CarValues.Performance);
		CC.EffectPosition = CarValues.EffectPosition;
		CC.EffectScale = CarValues.EffectScale;
		
		// The garage class tab exists only outside the test scene, so its refresh is skipped
		// there.
		if (!GameManager.TestScene)
		{
			UIManager.instance.GetMenu<GarageMenu>().RefreshClassTab();	
		}
	}

	/// <summary>
	/// Logs the car's handling stats as percentages of 102. For example, 204 prints 200.00, and
	/// acceleration values are shown with four decimals.
	/// </summary>
	public void debugPrint(Car CarValues)
	{
		int speedFactor = 102;
		int gripFactor = 102;
		int driftFactor = 102;
		
		Debug.Log("---------------- DEBUG CAR VALUES START--------------------");
		Debug.Log("Acceleration speed: " + (CarValues.acceleration_speed / gripFactor * 100).ToString("F4"));
		Debug.Log("CarSpeedNormalMin: " + (CarValues.carGripMin / gripFactor * 100).ToString("F2"));
		Debug.Log("CarTurnSpeedChange: " + (CarValues.CarTurnSpeedChange / speedFactor * 100).ToString("F2"));
		Debug.Log("CarTurnSpeedMax: " + (CarValues.carTurnSpeedMax / speedFactor * 100).ToString("F2"));
		Debug.Log("CarDEF_DRIFTSPEED: " + (CarValues.DEF_DRIFT_SPEED / driftFactor * 100).ToString("F2"));
		
		Debug.Log("CarDEF_NORMALSPEED: " + (CarValues.DEF_GRIP / gripFactor * 100).ToString("F2"));
		Debug.Log("CarDEF_TURNSPEED: " + (CarValues.DEF_NORMAL_TURN_SPEED / speedFactor * 100).ToString("F2"));
		Debug.Log("CarDriftTurnSpeed: " + (CarValues.driftTurnSpeed / speedFactor * 100).ToString("F2"));
		Debug.Log("------------ SAND VALUES ----------------------");
		Debug.Log("sand turnspeed: " + (CarValues.sandSlowTurnSpeed / speedFactor * 100).ToString("F2"));
		Debug.Log("------------ TRIM VALUES ----------------------");
		Debug.Log("Trim normalspeed: " + (CarValues.trimGrip / gripFactor * 100).ToString("F2"));
		Debug.Log("Trim turnspeed: " + (CarValues.trimTurnSpeed / speedFactor * 100).ToString("F2"));
		Debug.Log("------------ GRAVEL VALUES ----------------------");
		Debug.Log("gravel acceleration: " + (CarValues.GravelAcceleration / gripFactor * 100).ToString("F4"));
		Debug.Log("gravel driftspeed: " + (CarValues.GravelDriftSpeed / driftFactor * 100).ToString("F2"));
		Debug.Log("gravel normalspeed: " + (CarValues.GravelGrip / gripFactor * 100).ToString("F2"));
		Debug.Log("gravel turnspeed: " + (CarValues.GravelTurnSpeed / speedFactor * 100).ToString("F2"));
		Debug.Log("------------ GRASS VALUES ----------------------");
		Debug.Log("grass acceleration: " + (CarValues.GrassAcceleration / gripFactor * 100).ToString("F4"));
		Debug.Log("grass driftspeed: " + (CarValues.GrassDriftSpeed / driftFactor * 100).ToString("F2"));
		Debug.Log("grass normalspeed: " + (CarValues.GrassGrip / gripFactor * 100).ToString("F2"));
		Debug.Log("grass turnspeed: " + (CarValues.GrassTurnSpeed / speedFactor * 100).ToString("F2"));
		Debug.Log("---------------- DEBUG CAR VALUES END--------------------");
	}
	
	
	/// <summary>
	/// Walks forward through Constants.CARORDER from the current car to the next one in the target
	/// class. An owned car counts if its tuned class matches. An unowned car counts if its prefab
	/// class matches and it is not a boss car, unless ShowBossCars is set. Each wrap past the end
	/// moves the target class up and writes it into paramCurrentCar.
	/// </summary>
	private Car FindNextCar(CarData paramCurrentCar)
    {
        Car nextCar = null;
        int currentCar = 0;
        int selectedPurchasedCar = 0;
        int i = 0;
        bool purchasedCar = false;

        // Takes the last index whose code matches. If the code is not in the order, the search
        // starts after index 0.
        for (int j = 0; j < Constants.CARORDER.Length; j++)
        {
            if (Constants.CARORDER[j].Equals(paramCurrentCar.Code))
            {
                currentCar = j;
            }
        }

        // Wrapping at the start also advances the class: with 10 entries, a car at index 9
        // restarts at 0 with class C moving to B.
        i = currentCar + 1;
        if (i == Constants.CARORDER.Length)
        {
            i = 0;
            paramCurrentCar.CarPerformanceClass = FindNextPerformanceClass(paramCurrentCar.CarPerformanceClass);
        }

        // The loop ends only when a matching car is found. Each miss steps i forward and advances
        // the class on every wrap.
        while (nextCar == null)
        {
            // For loop checks if the car is already purchased
            for (int j = 0; j < PlayerProgression.PurchasedCars.Count; j++)
            {
                // Keeps the last matching purchased entry, so the flag and index describe the car
                // at CARORDER[i].
                if (Constants.CARORDER[i].Equals(PlayerProgression.PurchasedCars[j].Code))
                {
                    selectedPurchasedCar = j;
                    purchasedCar = true;
                }
            }
            if (purchasedCar) // True if the car is already purchased
            {
	            // Owned cars are grouped by the class their upgrades give, not by their base
	            // Performance.
	            if (TuningManager.instance.GetCarPerformanceClass(PlayerProgression.PurchasedCars[selectedPurchasedCar].GripUpgrade, PlayerProgression.PurchasedCars[selectedPurchasedCar].TopSpeedUpgrade, PlayerProgression.PurchasedCars[selectedPurchasedCar].TurnSpeedUpgrade) == paramCurrentCar.CarPerformanceClass)
	            {
		            nextCar = GetCarValuesWithCarcode(Constants.CARORDER[i]);
	            }
	            else
	            {
		            purchasedCar = false;
		            i++;
		            if (i == Constants.CARORDER.Length)
		            {
			            i = 0;
			            paramCurrentCar.CarPerformanceClass = FindNextPerformanceClass(paramCurrentCar.CarPerformanceClass);
        
		            }
	            }
               
            }
            else // if the car is not purchased
            {
                // Unowned cars are grouped by the base Performance from the prefab.
                if (GetCarValuesWithCarcode(Constants.CARORDER[i]).Performance == paramCurrentCar.CarPerformanceClass)
                {
                    // Boss cars are passed over unless ShowBossCars is set.
                    if (!GetCarValuesWithCarcode(Constants.CARORDER[i]).BossCar || ShowBossCars)
                    {
                        nextCar = GetCarValuesWithCarcode(Constants.CARORDER[i]);
                    }
                    else
                    {
                        i++;
                        if (i == Constants.CARORDER.Length)
                        {
                            i = 0;
                            paramCurrentCar.CarPerformanceClass = FindNextPerformanceClass(paramCurrentCar.CarPerformanceClass);
                        }
                    }
                }
                else
                {
                    i++;
                    if (i == Constants.CARORDER.Length)
                    {
                        i = 0;
                        paramCurrentCar.CarPerformanceClass = FindNextPerformanceClass(paramCurrentCar.CarPerformanceClass);
                    }
                }
            }
        }
        return nextCar;
    }

    /// <summary>
    /// Mirror of FindNextCar: it steps backward through CARORDER, wraps from index 0 to the last
    /// entry, and moves the target class down on each wrap.
    /// </summary>
    private Car FindPreviousCar(CarData paramCurrentCar)
    {
        Car previousCar = null;
        int currentCar = 0;
        int selectedPurchasedCar = 0;
        int i = 0;
        bool purchasedCar = false;

        for (int j = 0; j < Constants.CARORDER.Length; j++)
        {
            if (Constants.CARORDER[j].Equals(paramCurrentCar.Code))
            {
                currentCar = j;
            }
        }

        // Stepping back from index 0 goes to the last entry and lowers the class, e.g. C moves to
        // S outside cup mode.
        i = currentCar - 1;
        if (i < 0)
        {
            i = Constants.CARORDER.Length - 1;
            paramCurrentCar.CarPerformanceClass = FindPreviousPerformanceClass(paramCurrentCar.CarPerformanceClass);
        }

        while (previousCar == null)
        {
            // For loop checks if the car is already purchased
            for (int j = 0; j < PlayerProgression.PurchasedCars.Count; j++)
            {
                if (Constants.CARORDER[i].Equals(PlayerProgression.PurchasedCars[j].Code))
                {
                    selectedPurchasedCar = j;
                    purchasedCar = true;
                }
            }
            if (purchasedCar) // True if the car is already purchased
            {
	            if (TuningManager.instance.GetCarPerformanceClass(PlayerProgression.PurchasedCars[selectedPurchasedCar].GripUpgrade, PlayerProgression.PurchasedCars[selectedPurchasedCar].TopSpeedUpgrade, PlayerProgression.PurchasedCars[selectedPurchasedCar].TurnSpeedUpgrade) == paramCurrentCar.CarPerformanceClass)
	            {
		            previousCar = GetCarValuesWithCarcode(Constants.CARORDER[i]);
	            }
	            else
	            {
		            purchasedCar = false;
		            i--;
		            if (i < 0)
		            {
			            i = Constants.CARORDER.Length - 1;
			            paramCurrentCar.CarPerformanceClass = FindPreviousPerformanceClass(paramCurrentCar.CarPerformanceClass);
	                
		            }
	            }
               
            }
            else // if the car is not purchased
            {
                if (GetCarValuesWithCarcode(Constants.CARORDER[i]).Performance == paramCurrentCar.CarPerformanceClass)
                {
                    if (!GetCarValuesWithCarcode(Constants.CARORDER[i]).BossCar || ShowBossCars)
                    {
                        previousCar = GetCarValuesWithCarcode(Constants.CARORDER[i]);
                    }
                    else
                    {
                        i--;
                        if (i < 0)
                        {
                            i = Constants.CARORDER.Length - 1;
                            paramCurrentCar.CarPerformanceClass = FindPreviousPerformanceClass(paramCurrentCar.CarPerformanceClass);
                        }
                    }
                }
                else
                {
                    i--;
                    if (i < 0)
                    {
                        i = Constants.CARORDER.Length - 1;
                        paramCurrentCar.CarPerformanceClass = FindPreviousPerformanceClass(paramCurrentCar.CarPerformanceClass);
                    }
                }
            }
        }
        return previousCar;
    }
	
	/// <summary>
	/// Returns the earliest car in CARORDER of the given class. Owned cars matched by their tuned
	/// class take priority. Unowned, non-boss cars matched by prefab class are used otherwise (boss
	/// cars also qualify when ShowBossCars is set). Returns null when neither exists.
	/// </summary>
	private Car FindClassFirstCar(CarPerformance paramPerformance)
	{
		Car cl = null;
		bool foundCar = false;
		bool purchasedCar = false;
		
		// foundCar stops later matches from replacing the first, so the result is the earliest
		// owned car in CARORDER order.
		for (int i = 0; i < Constants.CARORDER.Length; i++)
		{
			for (int j = 0; j < PlayerProgression.PurchasedCars.Count; j++)
			{
				if (!foundCar && Constants.CARORDER[i] == PlayerProgression.PurchasedCars[j].Code && TuningManager.instance.GetCarPerformanceClass(PlayerProgression.PurchasedCars[j].GripUpgrade, PlayerProgression.PurchasedCars[j].TopSpeedUpgrade, PlayerProgression.PurchasedCars[j].TurnSpeedUpgrade) == paramPerformance)
				{
					foundCar = true;
					cl = GetCarValuesWithCarcode(PlayerProgression.PurchasedCars[j].Code);
				}
			}
		}
		// The second pass runs only when no owned car qualified.
		if (!foundCar)
		{
			// No purchased cars available
			for (int i = 0; i < Constants.CARORDER.Length; i++)
			{
				purchasedCar = false;
				for (int j = 0; j < PlayerProgression.PurchasedCars.Count; j++)
				{
					if (Constants.CARORDER[i].Equals(PlayerProgression.PurchasedCars[j].Code))
					{
						purchasedCar = true;
					}
				}
				// Owned cars are skipped here even when their base class matches, because their
				// tuned class already failed the first pass.
				if (!purchasedCar && !foundCar && GetCarValuesWithCarcode(Constants.CARORDER[i]).Performance == paramPerformance)
				{
					if (!GetCarValuesWithCarcode(Constants.CARORDER[i]).BossCar || ShowBossCars)
					{
						foundCar = true;
						cl = GetCarValuesWithCarcode(Constants.CARORDER[i]);
					}
				}
			}
		}
		return cl;
	}
	private Car FindClassLastCar(CarPerformance paramPerformance)
	{
		Car cl = null;
		for (int i = Constants.CARORDER.Length - 1; i >= 0; i--)
		{
			if (cl == null && GetCarValuesWithCarcode(Constants.CARORDER[i]).Performance == paramPerformance)
			{
				if (PlayerProgression.PurchasedCars.SingleOrDefault(s => s.Code == Constants.CARORDER[i]) == null)
				{
					cl = GetCarValuesWithCarcode(Constants.CARORDER[i]);
				}
				else
				{
					CarData db = PlayerProgression.PurchasedCars.Single(s => s.Code == Constants.CARORDER[i]);
					if (TuningManager.instance.GetCarPerformanceClass(db.GripUpgrade, db.TopSpeedUpgrade, db.TurnSpeedUpgrade) == paramPerformance)
					{
						cl = GetCarValuesWithCarcode(db.Code);
					}
				}
			}
		}
		return cl;
	}

    /// <summary>
    /// Passes the shared selectedCar record itself, so the search may change its performance class
    /// before SelectCar sets it again.
    /// </summary>
    public void SelectPreviousCar()
    {
        Car c = FindPreviousCar(GameManager.selectedCar);
        if (c != null)
        {
			 SelectCar(c);
        }
    }
	
	/// <summary>
	/// Same as SelectPreviousCar but moves forward through CARORDER.
	/// </summary>
	public void SelectNextCar()
	{
		Car c = FindNextCar(GameManager.selectedCar);
		if (c != null)
		{
			SelectCar(c);
		}
    }

	/// <summary>
	/// Returns false, and leaves the selection unchanged, when no car of the class can be shown.
	/// </summary>
	public bool SelectClassFirstCar(CarPerformance paramPerf)
	{
		bool found = false;
		Car c = FindClassFirstCar(paramPerf);
		if (c != null)
		{
			found = true;
			SelectCar(c);
		}
		else
		{
			found = false;
		}
		return found;
	}

	/// <summary>
	/// Outside cup mode the classes cycle C→B→A→S→C, and unknown values map to C. In cup mode the
	/// enum's integer value rises by one up to the cup's car class cap and then wraps to C.
	/// </summary>
	private CarPerformance FindNextPerformanceClass(CarPerformance paramClass)
    {
        CarPerformance returnClass = CarPerformance.C;
        // In cup mode, cars above the cup's class are never reached while browsing forward.
        if (GameManager.CurrentGameMode != GameModes.Cup)
        {
            switch (paramClass)
            {
                case CarPerformance.C:
                    returnClass = CarPerformance.B;
                    break;
                case CarPerformance.B:
                    returnClass = CarPerformance.A;
                    break;
                case CarPerformance.A:
                    returnClass = CarPerformance.S;
                    break;
                case CarPerformance.S:
                    returnClass = CarPerformance.C;
                    break;
                default:
                    returnClass = CarPerformance.C;
                    break;
            }
        }
        else
        {
            // Example: if the cap's integer value is one above C's, C moves to the next class, and
            // that class wraps back to C.
            int maxClass = (int)PlayerProgression.GetEnumPerformance(CupManager.SelectedCup.CarClass);
            if ((int)paramClass < maxClass)
            {
	            returnClass = (CarPerformance)((int)paramClass+1);
            }
            else
            {
	            returnClass = CarPerformance.C;
            }
        }
        
        return returnClass;
    }

    /// <summary>
    /// Mirror of FindNextPerformanceClass: outside cup mode it cycles C→S→A→B→C. In cup mode it
    /// lowers the integer value by one and wraps from C up to the cup's cap.
    /// </summary>
    private CarPerformance FindPreviousPerformanceClass(CarPerformance paramClass)
    {
        CarPerformance returnClass = CarPerformance.C;
        if (GameManager.CurrentGameMode != GameModes.Cup)
        {
            switch (paramClass)
            {
                case CarPerformance.C:
                    returnClass = CarPerformance.S;
                    break;
                case CarPerformance.B:
                    returnClass = CarPerformance.C;
                    break;
                case CarPerformance.A:
                    returnClass = CarPerformance.B;
                    break;
                case CarPerformance.S:
                    returnClass = CarPerformance.A;
                    break;
                default:
                    returnClass = CarPerformance.C;
                    break;
            }
        }
        else
        {
            // C is treated as the lowest class, so stepping down from C jumps to the cup's cap
            // instead of leaving the allowed range.
            int maxClass = (int)PlayerProgression.GetEnumPerformance(CupManager.SelectedCup.CarClass);
            if ((int)paramClass > (int)CarPerformance.C)
            {
	            returnClass = (CarPerformance)((int)paramClass - 1);
            }
            else
            {
	            returnClass = (CarPerformance)maxClass;
            }
        }
        return returnClass;
    }

    /// <summary>
    /// Refreshes selectedCar's performance class from TuningManager. It does nothing when no
    /// TuningManager exists, such as outside the garage.
    /// </summary>
    public void CheckCarPerformanceClass()
    {
        if (TuningManager.instance != null)
        {
            // Passes -1 for all three upgrade arguments, unlike the browsing code, which passes a
            // purchased car's stored upgrade levels.
            GameManager.selectedCar.CarPerformanceClass = TuningManager.instance.GetCarPerformanceClass(-1, -1, -1);
        }
    }
}
