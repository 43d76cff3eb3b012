/*
 * Runs car tuning in the garage. It prices each stat upgrade, applies stat, class and skin
 * purchases to the owned-car list, and keeps price labels, pip rows and stat bars in step with the
 * selected car. A purchase raises a level on the PurchasedCars entry whose Code matches the
 * selected car. It then sets shared flags (_upgrading, _upgradePips, upgradeType,
 * upgradingStatPips), which later SetUpgradeSprites and RefreshBars calls consume once to animate
 * the changed stat. UpdateUpgradeTextValues reads PurchasedCars entries, whereas the tuned-value
 * getters and the class rule read levels from GameManager.selectedCar.
 */
using UnityEngine;
using RaceCentral.UI;
using UnityEngine.UI;
using RaceCentral.System;
using Bellaria;
using static RaceCentral.Enums;
using CarPerformance = RaceCentral.Enums.CarPerformance;
using RaceCentral.Azure.Models;
using Bellaria.AnalyticsSystem;

public class TuningManager : MonoBehaviour {

	private static TuningManager _instance;
	/// <summary>
	/// Found by a scene search on first access and cached after that; stays null while no
	/// TuningManager exists in the scene.
	/// </summary>
	public static TuningManager instance {
		get {          
			if (_instance == null) {
				_instance = FindObjectOfType<TuningManager>();
			}                
			return _instance;
		}
	}

	[Space(5)][Header("------TUNING UI-----")]
	private Text coinText;
	[Space(5)]
	public GameObject UpgradeLevelsTotal; //The total amount of levels to upgrade to MAX
	public GameObject ClassUpgradeContainer;	//This is the parent object for buying next class
	public Text TopSpeedPriceText; //Top Speed Upgrade Price
	public Text GripPriceTxt;	//	Grip Upgrade Price
	public Text TurnSpeedPriceTxt; // Turn Speed Upgrade Price
	public Text NextClassText;
	public Text CurrentClassText;
	public Text ClassPriceTxt;


	//Current level of every tuning category
	private int gripLevel{get{return GameManager.selectedCar.GripUpgrade;}}
	/// <summary>
	/// Like gripLevel, these read the GameManager.selectedCar object rather than the matching
	/// PurchasedCars entry.
	/// </summary>
	private int maxSpeedLevel{get{return GameManager.selectedCar.TopSpeedUpgrade;}}
	private int turnSpeedLevel{get{return GameManager.selectedCar.TurnSpeedUpgrade;}}

	private const float MAX_LEVEL = 6;
	/// <summary>
	/// True only when all three next-step prices are zero. That holds when each level is 5, 11, 17
	/// or 23, or when the start price or multiplier drives the price to zero.
	/// </summary>
	public bool IsAllUpgradesMaxLevel {
		get{
			int speedPrice = CalculatePrice (maxSpeedLevel, CarControl.instance.TopSpeedUpgradeStartPrice, CarControl.instance.TopSpeedUpgradeTimer);
			int gripPrice = CalculatePrice (gripLevel, CarControl.instance.GripUpgradeStartPrice, CarControl.instance.GripUpgradeTimer);
			int turnPrice = CalculatePrice (turnSpeedLevel, CarControl.instance.TurnUpgradeStartPrice, CarControl.instance.TurnUpgradeTimer);
			if (speedPrice == 0 && gripPrice == 0 && turnPrice == 0)
				return true;
			else
				return false;
		}
	}
	/// <summary>
	/// Pip row of the stat being upgraded; SetUpgradeSprites compares it by reference to decide
	/// which row animates.
	/// </summary>
	private Image[] upgradingStatPips;
	/// <summary>
	/// Never assigned here.
	/// </summary>
	private int upgradingStat;
	/// <summary>
	/// Set by each purchase and cleared by RefreshBars, which then passes upgradeType to the stat
	/// bars once.
	/// </summary>
	private bool _upgrading = false;
	/// <summary>
	/// Set by each purchase and cleared by RefreshPips after it triggers one pip animation.
	/// </summary>
	private bool _upgradePips = false;
	private UpgradeType upgradeType;

	/// <summary>
	/// Raises the selected car's top-speed level by one. It does not check or deduct coins. It arms
	/// the animation flags, sends an analytics event, plays an effect for the new level, saves, and
	/// reselects the car by code.
	/// </summary>
	public void UpgradeTopSpeedCallback()
	{
		_upgradePips = true;
		_upgrading = true;
		upgradeType = UpgradeType.Speed;
		upgradingStatPips = UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.SpeedPips;
		CustomAnalyticEvents.SendCustomData("PlayerEvent", "car_upgrade", "speed");
		// Every entry whose Code matches is changed; if none matches, levels stay as they were but
		// the flags set above remain armed.
		for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
		{
			if (PlayerProgression.PurchasedCars[i].Code.Equals(GameManager.selectedCar.Code))
			{
				PlayerProgression.PurchasedCars[i].TopSpeedUpgrade++;
				// The effect receives the level after the increment, e.g. 3 when raising from 2.
				MenuSoundManager.instance.PlayUpgradeFX(PlayerProgression.PurchasedCars[i].TopSpeedUpgrade);
				DataUtils.SavePlayerData();
				CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetCarValuesWithCarcode(GameManager.selectedCar.Code));
			}
		}

	}
	/// <summary>
	/// Same flow as UpgradeTopSpeedCallback, applied to the grip level and grip pip row.
	/// </summary>
	public void UpgradeGripCallback()
	{
		_upgradePips = true;
		_upgrading = true;
		upgradeType = UpgradeType.Grip;
		upgradingStatPips = UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.GripPips;
		CustomAnalyticEvents.SendCustomData("PlayerEvent", "car_upgrade", "grip");
		for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
		{
			if (PlayerProgression.PurchasedCars[i].Code.Equals(GameManager.selectedCar.Code))
			{
				PlayerProgression.PurchasedCars[i].GripUpgrade++;
				MenuSoundManager.instance.PlayUpgradeFX(PlayerProgression.PurchasedCars[i].GripUpgrade);
				DataUtils.SavePlayerData();
				CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetCarValuesWithCarcode(GameManager.selectedCar.Code));
			}
		}

	}
	/// <summary>
	/// Same flow as UpgradeTopSpeedCallback, applied to the turn-speed level and turn pip row.
	/// </summary>
	public void UpgradeTurnSpeedCallback()
	{
		_upgradePips = true;
		_upgrading = true;
		upgradeType = UpgradeType.Turn;
		upgradingStatPips = UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TurnPips;
		CustomAnalyticEvents.SendCustomData("PlayerEvent", "car_upgrade", "turn");
		for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
		{
			if (PlayerProgression.PurchasedCars[i].Code.Equals(GameManager.selectedCar.Code))
			{
				PlayerProgression.PurchasedCars[i].TurnSpeedUpgrade++;
				MenuSoundManager.instance.PlayUpgradeFX(PlayerProgression.PurchasedCars[i].TurnSpeedUpgrade);
				DataUtils.SavePlayerData();
				CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetCarValuesWithCarcode(GameManager.selectedCar.Code));
			}
		}
	}

    /// <summary>
    /// Raises all three stat levels by one for the matching car and plays one effect per new level.
    /// It animates the speed pip row and reselects the car, but does not call
    /// DataUtils.SavePlayerData itself.
    /// </summary>
    private void UpgradeClassCallback()
    {
        _upgradePips = true;
        _upgrading = true;
        upgradeType = UpgradeType.Class;
        upgradingStatPips = UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.SpeedPips;
        CustomAnalyticEvents.SendCustomData("PlayerEvent", "car_upgrade", "class");
        for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
        {
            if (PlayerProgression.PurchasedCars[i].Code.Equals(GameManager.selectedCar.Code))
            {
                //Top speed ++
                PlayerProgression.PurchasedCars[i].TopSpeedUpgrade++;
                //Grip ++
                PlayerProgression.PurchasedCars[i].GripUpgrade++;
                //Turning ++
                PlayerProgression.PurchasedCars[i].TurnSpeedUpgrade++;
                //FX
                MenuSoundManager.instance.PlayUpgradeFX(PlayerProgression.PurchasedCars[i].TurnSpeedUpgrade);
                MenuSoundManager.instance.PlayUpgradeFX(PlayerProgression.PurchasedCars[i].TopSpeedUpgrade);
                MenuSoundManager.instance.PlayUpgradeFX(PlayerProgression.PurchasedCars[i].GripUpgrade);
                CarSelectHandler.instance.SelectCar(CarSelectHandler.instance.GetCarValuesWithCarcode(GameManager.selectedCar.Code));
            }
        }
    }

    /// <summary>
    /// Buys the next performance class for the selected car. It charges the price for the car's
    /// current class, then applies UpgradeClassCallback; if the purchase is refused, it opens the
    /// ticket-conversion dialog instead.
    /// </summary>
    public void UpgradeClassButtonClick() {

        if (UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.ClassUpgradeButton != null)
            UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.ClassUpgradeButton.PlayAnimation("Upgrade");

        for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
        {
            if (PlayerProgression.PurchasedCars[i].Code.Equals(GameManager.selectedCar.Code))
            {
                //Buying 
                int price = GetClassUpgradePrice(GameManager.selectedCar.CarPerformanceClass);
                bool hasEnoughMoney = true;
                //Available to buy
                if (price <= PlayerProgression.Coins && PlayerProgression.PurchasedCars[i].TopSpeedUpgrade < Constants.TuningLevelValuesTopSpeed.Length - 1 && hasEnoughMoney)
                {
                    // The three stat buttons stay disabled until UpgradeButtonsInteractable(true)
                    // runs again, which UpdateUpgradeTextValues does at its start.
                    UpgradeButtonsInteractable(false);

                    // A negative first component spends coins, the same component
                    // BuyCarSkinCallback fills from the coin price.
                    PlayerProgression.UpdateStats(new StatsTransaction(-price, 0, 0, 0), StatsChangeType.UsedCurrency, Item.CarUpgrade);

                    UpgradeClassCallback();

                }else
                {
                    // Passes the coin shortfall, e.g. price 2500 with 1800 coins asks to convert
                    // 700.
                    int ticketsToConvert = price - PlayerProgression.Coins;
                    UIDialogManager.instance.ToggleTicketConvert(true, ticketsToConvert);
                }
            }
        }
    }
    /// <summary>
    /// Buys skin skinIndex for the currently selected car.
    /// </summary>
    public void BuySkinButtonClick(int skinIndex)
    {
        BuyCarSkin(skinIndex, GameManager.selectedCar.Code);
    }

    /// <summary>
    /// Each SkinPrices entry holds a coin price in x and a ticket price in y. The coin price is
    /// checked first, and the ticket price only when the coin price is zero; when both are zero
    /// nothing happens.
    /// </summary>
    private void BuyCarSkin(int paramSkin, string paramCarCode)
    {
        Car tempCar = CarSelectHandler.instance.GetCarValuesWithCarcode(paramCarCode);
        if (tempCar.SkinPrices[paramSkin].x > 0)
        {
            // Coins equal to the price are enough, e.g. 500 coins buys a 500-coin skin.
            if (PlayerProgression.Coins >= tempCar.SkinPrices[paramSkin].x)
            {
                BuyCarSkinCallback(paramSkin, paramCarCode, tempCar.SkinPrices[paramSkin]);
            }
            else
            {
                // Shortfall in coins, e.g. price 500 with 320 coins asks for 180.
                int ticketsToConvert = (int)tempCar.SkinPrices[paramSkin].x - PlayerProgression.Coins;
                UIDialogManager.instance.ToggleTicketConvert(true, ticketsToConvert);
            }
        }
        else if (tempCar.SkinPrices[paramSkin].y > 0)
        {
            // Only reached when the coin price is zero or less.
            if (PlayerProgression.Tickets >= tempCar.SkinPrices[paramSkin].y)
            {
                BuyCarSkinCallback(paramSkin, paramCarCode, tempCar.SkinPrices[paramSkin]);
            }
            else
            {
                int ticketsToConvert = (int)tempCar.SkinPrices[paramSkin].y - PlayerProgression.Tickets;
                // The false flag tells the dialog the shortfall is in tickets rather than coins.
                UIDialogManager.instance.ToggleTicketConvert(false, ticketsToConvert);
            }
        }
    }

	/// <summary>
	/// Records the skin as owned, switches to it, charges both parts of the price vector in one
	/// transaction, refreshes the garage buttons and saves last. Any exception is only logged, so
	/// later steps after the throw are skipped.
	/// </summary>
	private void BuyCarSkinCallback(int paramSkin, string paramCarCode, Vector2 paramPrice) {
		try {            
			// FindIndex returns -1 for a car not in PurchasedCars; the indexer on the next line
			// then throws before anything is changed.
			int index = PlayerProgression.PurchasedCars.FindIndex (x => x.Code == paramCarCode);
			PlayerProgression.PurchasedCars [index].OwnSkins.Add (paramSkin);
			CarSelectHandler.instance.ChangeSkin (paramSkin);
			// Both coin and ticket parts are subtracted here, whichever one BuyCarSkin checked.
			PlayerProgression.UpdateStats(new StatsTransaction(-(int)paramPrice.x, -(int)paramPrice.y, 0, 0), StatsChangeType.UsedCurrency, Item.CarUpgrade);
			UIManager.instance.GetMenu<GarageMenu>().StartBuyProcessing();
			UIManager.instance.GetMenu<GarageMenu>().CheckButtons (GameManager.selectedCar.Code, GameManager.selectedCar.Cost);
			DataUtils.SavePlayerData ();
		} catch (System.Exception ex) {
			Debug.Log ("Error: " + ex.ToString ());
		}
	}
    /// <summary>
    /// Price of the next upgrade step for a stat at level paramlevel. It starts from the start
    /// price and applies the timer factor once per level that is not a multiple of six, rounding up
    /// to 50 after each step.
    /// </summary>
    public int CalculatePrice(int paramlevel, int paramStartPrice = 0, float paramPriceTimer = 1)
    {
        float result = 0;

        // Levels 5, 11, 17 and 23 price at 0, which UpdateUpgradeTextValues shows as MAX and
        // IsAllUpgradesMaxLevel treats as maxed.
        if (paramlevel != 5 && paramlevel != 11 && paramlevel != 17 && paramlevel != 23)
        {
            if (paramlevel == 0)
                result = paramStartPrice;
            else
            {
                result = paramStartPrice;
                // Example: start 100, timer 1.5, level 2. Index 0 is skipped; index 1 gives 150;
                // index 2 gives 225, rounded to 250.
                for (int i = 0; i <= paramlevel; i++)
                {
                    if (i % 6 != 0)
                    {
                        result = result * (paramPriceTimer);
                        // Rounds up to the next multiple of 50, e.g. 225 becomes 250 and 150 stays
                        // 150.
                        result = (Mathf.CeilToInt(result / 50) * 50);
                    }
                }
            }
        }
		// The config multiplier scales the price and the cast truncates, e.g. 250 × 1.1 = 275 and
		// 250 × 1.13 = 282.5 becomes 282.
		if (RaceCentralClient.Config != null)
			return (int)(result * RaceCentralClient.Config.CarUpgradePriceMultiplier);
		else
			return (int)result;
    }
     
    /// <summary>
    /// Gets the tuned value of grip
    /// </summary>
    /// <returns>The tuned grip value.</returns>
    /// <param name="paramOrginalValue">Param orginal value.</param>
    /// <param name="paramIsVisual">If set to <c>true</c> param is visual.</param>
	public float getTunedGripValue(float paramOrginalValue, bool paramIsVisual = false)
	{
        // Visual mode divides the original value by the grip factor for the current level, while
        // the normal mode multiplies by it. Past the bound, the last grip factor is used.
        if (paramIsVisual)
        {
            if (gripLevel < Constants.TuningLevelValuesTopSpeed.Length)
                return paramOrginalValue / Constants.TuningLevelValuesGrip[gripLevel];
            else
                return paramOrginalValue / Constants.TuningLevelValuesGrip[Constants.TuningLevelValuesGrip.Length - 1];
        }
        else
        {
            if (gripLevel < Constants.TuningLevelValuesTopSpeed.Length)
                return paramOrginalValue * Constants.TuningLevelValuesGrip[gripLevel];
            else
                return paramOrginalValue * Constants.TuningLevelValuesGrip[Constants.TuningLevelValuesGrip.Length - 1];
        }
	}
	/// <summary>
	/// Multiplies by the top-speed factor for the current level, e.g. 100 × 1.2 = 120. A level past
	/// the table uses the last entry.
	/// </summary>
	public float getTunedMaxSpeedValue(float paramOrginalValue)
	{
		if(maxSpeedLevel < Constants.TuningLevelValuesTopSpeed.Length)
			return paramOrginalValue * Constants.TuningLevelValuesTopSpeed[maxSpeedLevel];
		else
			return paramOrginalValue * Constants.TuningLevelValuesTopSpeed[Constants.TuningLevelValuesTopSpeed.Length - 1];
	}
	/// <summary>
	/// Same rule as the grip getter: divide for display, multiply otherwise, with the last
	/// turn-speed factor past the end.
	/// </summary>
	public float getTunedTurnSpeedValue(float paramOrginalValue, bool paramIsVisual = false)
	{
        if (paramIsVisual)
        {
            if (turnSpeedLevel < Constants.TuningLevelValuesTurnSpeed.Length)
                return paramOrginalValue / Constants.TuningLevelValuesTurnSpeed[turnSpeedLevel];
            else
                return paramOrginalValue / Constants.TuningLevelValuesTurnSpeed[Constants.TuningLevelValuesTurnSpeed.Length - 1];
        }
        else
        {
            if (turnSpeedLevel < Constants.TuningLevelValuesTurnSpeed.Length)
                return paramOrginalValue * Constants.TuningLevelValuesTurnSpeed[turnSpeedLevel];
            else
                return paramOrginalValue * Constants.TuningLevelValuesTurnSpeed[Constants.TuningLevelValuesTurnSpeed.Length - 1];
        }
	}
	/// <summary>
	/// Touches only the three stat buttons; the class upgrade button is handled separately.
	/// </summary>
	public void UpgradeButtonsInteractable(bool paramValue)
	{
		UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TopSpeedUpgradeButton.interactable = paramValue;
		UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.GripUpgradeButton.interactable = paramValue;
		UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TurnSpeedUpgradeButton.interactable = paramValue;
	}


	/// <summary>
	/// Tuning Results and screen text
	/// </summary>
	/// <param name="value">Param value.</param>
	public void UpdateUpgradeTextValues(Player value)
	{
		// Stays false in event mode or when the selected car is not owned, which leads to the dash
		// labels below.
		bool found = false;
			
		TopSpeedPriceText.color = Color.white;
		GripPriceTxt.color = Color.white;
		TurnSpeedPriceTxt.color = Color.white;

		// Re-enables the stat buttons that UpgradeClassButtonClick disabled. Each one is then
		// turned off again below if its stat is maxed.
		UpgradeButtonsInteractable(true);

		if(GameManager.CurrentGameMode != GameModes.Event)
		{
			for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
			{
				if (PlayerProgression.PurchasedCars[i].Code.Equals(GameManager.selectedCar.Code))
				{
					found = true;

					int TopSpeedUpgrade = PlayerProgression.PurchasedCars[i].TopSpeedUpgrade;
					int GripUpgrade = PlayerProgression.PurchasedCars[i].GripUpgrade;
					int TurnSpeedUpgrade = PlayerProgression.PurchasedCars[i].TurnSpeedUpgrade;

					// The next-step price of each stat, from the PurchasedCars levels and the
					// per-stat start price and timer on CarControl.
					int maxSpeedPrice = CalculatePrice(TopSpeedUpgrade, CarControl.instance.TopSpeedUpgradeStartPrice, CarControl.instance.TopSpeedUpgradeTimer);
					int gripPrice = CalculatePrice(GripUpgrade, CarControl.instance.GripUpgradeStartPrice, CarControl.instance.GripUpgradeTimer);
					int turnSpeedPrice = CalculatePrice(TurnSpeedUpgrade, CarControl.instance.TurnUpgradeStartPrice, CarControl.instance.TurnUpgradeTimer);

					// A stat shows MAX when its level reaches the last table index or its next
					// price is zero.
					if (TopSpeedUpgrade < Constants.TuningLevelValuesTopSpeed.Length - 1)
					{
						if(maxSpeedPrice != 0)
						{
							// The "n0" format adds group separators and no decimals, e.g. 12500
							// shows as 12,500 under a comma-grouping culture.
							TopSpeedPriceText.text = maxSpeedPrice.ToString("n0");
							if (RaceCentralClient.CurrentPlayer != null) {
								TopSpeedPriceText.color = Color.white;
								UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TopSpeedUpgradeButton.interactable = true;
							}
						}
						else {
							TopSpeedPriceText.text = "MAX";
							UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TopSpeedUpgradeButton.interactable = false;
						}
					}
					else
					{ 
						TopSpeedPriceText.text = "MAX";
						UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TopSpeedUpgradeButton.interactable = false;
					}
					if (GripUpgrade < Constants.TuningLevelValuesGrip.Length - 1)
					{
						if(gripPrice != 0 )
						{
							GripPriceTxt.text = gripPrice.ToString("n0");
							if (RaceCentralClient.CurrentPlayer != null) {
								GripPriceTxt.color = Color.white;
								UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.GripUpgradeButton.interactable = true;
							}
						}
						else
						{
							GripPriceTxt.text = "MAX";
							UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.GripUpgradeButton.interactable = false;
						}
					}
					else
					{ 
						GripPriceTxt.text = "MAX";
						UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.GripUpgradeButton.interactable = false;
					}
					if (TurnSpeedUpgrade < Constants.TuningLevelValuesTurnSpeed.Length - 1)
					{
						if(turnSpeedPrice != 0)
						{
							TurnSpeedPriceTxt.text = turnSpeedPrice.ToString("n0");
							if (RaceCentralClient.CurrentPlayer != null) {
								TurnSpeedPriceTxt.color = Color.white;
								UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TurnSpeedUpgradeButton.interactable = true;
							}
						}
						else
						{
							TurnSpeedPriceTxt.text = "MAX";
							UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TurnSpeedUpgradeButton.interactable = false;
						}
					}    
					else
					{ 
						TurnSpeedPriceTxt.text = "MAX";
						UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TurnSpeedUpgradeButton.interactable = false;
					}
				}
			}
		}

		// The class button and label are only touched when both exist.
		if (!found)
		{
			TopSpeedPriceText.text = "-";
			GripPriceTxt.text = "-";
			TurnSpeedPriceTxt.text = "-";

            if(UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.ClassUpgradeButton != null && ClassPriceTxt != null)
            {
                UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.ClassUpgradeButton.interactable = false;
                ClassPriceTxt.text = "-";
            }

			UpgradeButtonsInteractable(false);
		}

		// Pips are redrawn after every label refresh, which is also where a pending pip animation
		// fires.
		SetUpgradeSprites();
	}

	/// <summary>
	/// Sets the upgrade sprites.
	/// </summary>
	public void SetUpgradeSprites()
	{

		// Shows each stat's level within its current six-level block as pips, plus their sum on
		// the total row. It also animates the newest pip of the stat just upgraded and writes the
		// current and next class labels, all only while the garage window is open.
		int grip = 0, speed = 0, turn = 0, total = 0;
		if(GameManager.CurrentGameMode != GameModes.Event)
		{		
			for (int i = 0; i < PlayerProgression.PurchasedCars.Count; i++)
			{
				if (PlayerProgression.PurchasedCars[i].Code == GameManager.selectedCar.Code)
				{
					grip =  PlayerProgression.PurchasedCars[i].GripUpgrade % 6; //THIS GETS DIVIDED TO STAY WITHIN 6 PIPS MAX. ALL STATS MUST REMAIN WITHIN 6, DO CHANGES IF MORE PIPS ARE REQUIRED.
					speed = PlayerProgression.PurchasedCars[i].TopSpeedUpgrade  % 6;
					turn = PlayerProgression.PurchasedCars[i].TurnSpeedUpgrade  % 6;
					// Example: grip 8, speed 5 and turn 7 give 2, 5 and 1 pips and a total of 8.
					total = grip + turn + speed;
				}
			}
		}
		else
		{
			// In event mode the levels come from the selected car object instead of PurchasedCars.
			grip = gripLevel % 6; //THIS GETS DIVIDED TO STAY WITHIN 6 PIPS MAX. ALL STATS MUST REMAIN WITHIN 6, DO CHANGES IF MORE PIPS ARE REQUIRED.
			speed = maxSpeedLevel % 6;
			turn = turnSpeedLevel % 6;
			total = grip + turn + speed;
		}
		// Outside the garage window the counts are computed but nothing is drawn.
		if(GameManager.CurrentWindow == Window.GarageMenu)
		{
			Image[] GripPips = UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.GripPips;
			Image[] SpeedPips =UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.SpeedPips;
			Image[] TurnPips = UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.TurnPips;
			Image[] TotalPips = UIManager.instance.GetMenu<GarageMenu>().UpgradePanel.ClassTotalPips;

			for (int i = 0; i < GripPips.Length; i++)
			{
				if (i < grip)
				{
					GripPips[i].enabled = true;
					// Matches the armed row by reference. RefreshPips clears the flag on its first
					// call, so the animation fires once even though this runs for each lit pip.
					if (_upgradePips && upgradingStatPips == GripPips)
						RefreshPips(upgradingStatPips, TotalPips, grip, total);
				}
				else
					GripPips[i].enabled = false;
			}
			for (int i = 0; i < SpeedPips.Length; i++)
			{
				if (i < speed)
				{
					SpeedPips[i].enabled = true;
					if (_upgradePips && upgradingStatPips == SpeedPips)
						RefreshPips(upgradingStatPips, TotalPips, speed, total);
				}
				else
					SpeedPips[i].enabled = false;
			}
			for (int i = 0; i < TurnPips.Length; i++)
			{
				if (i < turn)
				{
					TurnPips[i].enabled = true;
					if (_upgradePips && upgradingStatPips == TurnPips)
						RefreshPips(upgradingStatPips, TotalPips, turn, total);
				}
				else
					TurnPips[i].enabled = false;
			}
			// The total row lights as many pips as the three counts added together, up to the
			// length of the row.
			for (int i = 0; i < TotalPips.Length; i++)
			{
				if (i < total)
				{
					TotalPips[i].enabled = true;
				}
				else
					TotalPips[i].enabled = false;
			}
			// Class S has no next class, so its next label reads MAXED; any other value leaves the
			// labels unchanged.
			switch (GameManager.selectedCar.CarPerformanceClass) {
			case CarPerformance.C:
				CurrentClassText.text = "CLASS   C";
				NextClassText.text = "CLASS   B";
				break;
			case CarPerformance.B:
				CurrentClassText.text = "CLASS   B";
				NextClassText.text = "CLASS   A";
				break;
			case CarPerformance.A:
				CurrentClassText.text ="CLASS   A";
				NextClassText.text = "CLASS   S";
				break;
			case CarPerformance.S:
				CurrentClassText.text = "CLASS   S";
				NextClassText.text = "MAXED";
				break;

			default:
				break;
			}
			
		}

	}
	/// <summary>
	/// Triggers the Pip animation on the highest lit pip and disarms the pending animation. Nothing
	/// happens when the stat count is zero.
	/// </summary>
	private void RefreshPips(Image[] pips, Image[] totalPips, int tempStat, int tempTotal)
	{
			
		if (tempStat != 0)
		{
			// Example: a count of 3 animates pips[2], the third pip.
			pips[tempStat - 1].gameObject.GetComponent<Animator>().SetTrigger("Pip");
			_upgradePips = false;
			upgradingStatPips = null;
		}
	}
	/// <summary>
	/// Pushes the three stat values to the stat bars. The track editor always gets no highlight;
	/// the garage gets the upgraded stat's type once after a purchase.
	/// </summary>
	public void RefreshBars(float paramTopSpeed, float paramTurnSpeed, float paramGrip)
	{
		if (GameManager.CurrentScene == Scene.TrackEditorScene) {
			// SetBar takes turn speed first, then top speed, then grip.
			TrackEditorUIManager.instance.gameObject.GetComponent<CarStatBars>().SetBar(paramTurnSpeed, paramTopSpeed, paramGrip,UpgradeType.None);
		} else if (_upgrading) {
			// Cleared before the call so only the first refresh after a purchase highlights the
			// stat.
			_upgrading = false;
			UIManager.instance.GetMenu<GarageMenu>().GetComponent<CarStatBars>().SetBar(paramTurnSpeed, paramTopSpeed, paramGrip,upgradeType);;
		} else {
			UIManager.instance.GetMenu<GarageMenu>().GetComponent<CarStatBars>().SetBar(paramTurnSpeed, paramTopSpeed, paramGrip,UpgradeType.None);;
		}
	}

	/// <summary>
	/// A tuning level is unlocked when it is strictly below the class level PlayerProgression
	/// reports, e.g. level 2 with class level 3.
	/// </summary>
	bool IsTuningUnlock(int paramTuningLevel, CarClass paramClass)
	{
		bool result = false;
		int classLevel = PlayerProgression.GetClassLevel (paramClass);
		if (paramTuningLevel < classLevel)
			result = true;
		return result;
	}

	/// <summary>
	/// Class from the integer average of the three levels divided by six: 0 is C, 1 is B, 2 is A, 3
	/// is S, and any other quotient keeps C. With no arguments it uses the selected car's levels.
	/// </summary>
	public CarPerformance GetCarPerformanceClass(int paramGrip = -1, int paramMaxSpeed = -1, int paramTurnSpeed = -1)
	{
		CarPerformance result = CarPerformance.C;
		int avg = 0;
		// Passing any argument makes all three be used, with -1 for each one left out.
		if (paramGrip != -1 || paramMaxSpeed != -1 || paramTurnSpeed != -1)
		{
			avg = (paramGrip + paramMaxSpeed + paramTurnSpeed) / 3;
		}
		else
			avg = (gripLevel + maxSpeedLevel + turnSpeedLevel) / 3;
		// Example: levels 7, 6 and 8 average to 21 / 3 = 7, and 7 / 6 = 1 gives B.
		int division = avg / 6;

		if (division == 0)
		{
			result = CarPerformance.C;
		}
		else if(division == 1)
		{
			result = CarPerformance.B;
		}
		else if(division == 2)
		{
			result = CarPerformance.A;
		}
		else if(division == 3)
		{
			result =  CarPerformance.S;
		}
		return result;
	}
    /// <summary>
    /// Same class rule applied to the upgrade counts stored in a VehicleData record.
    /// </summary>
    public CarPerformance GetCarPerformanceClass(VehicleData paramData)
    {
        CarPerformance result = CarPerformance.C;
        int avg = 0;

        avg = (paramData.TopSpeedUpgrades + paramData.GripUpgrades + paramData.TurnSpeedUpgrades) / 3;

        int division = avg / 6;

        if (division == 0)
        {
            result = CarPerformance.C;
        }
        else if (division == 1)
        {
            result = CarPerformance.B;
        }
        else if (division == 2)
        {
            result = CarPerformance.A;
        }
        else if (division == 3)
        {
            result = CarPerformance.S;
        }
        return result;
    }
	public int GetClassUpgradePrice(CarPerformance paramClass)
	{
		int result = 0;
        // Only C, B and A have a price; S returns 0. Like CalculatePrice, the raw price is used
        // when there is no config.
        var multiplier = RaceCentralClient.Config != null ? RaceCentralClient.Config.CarUpgradePriceMultiplier : 1;
        switch (paramClass)
        {
		case CarPerformance.C:
			// Indexes 0, 1 and 2 hold the prices charged while the car is in class C, B and A. The
			// cast truncates, e.g. 999 × 0.5 becomes 499.
			result = (int)(Constants.ClassUpgradePrice [0] * multiplier);
			break;
		case CarPerformance.B:
			result = (int)(Constants.ClassUpgradePrice [1] * multiplier);
			break;
		case CarPerformance.A:
			result = (int)(Constants.ClassUpgradePrice [2] * multiplier);
			break;
        }
		return result;
	}
}
