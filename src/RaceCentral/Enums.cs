/*
 * Central store of shared game constants: colors, numeric surface codes, object names and tags,
 * string keys, file and resource names, tuning numbers and time format strings. It also holds the
 * enums that name scenes, windows, game modes, surfaces, car classes and other states. Nothing
 * here has behaviour except TOUR_TRACK_COUNT, which draws a random value on each read. Enum
 * members without explicit values number from 0 in declaration order, so inserting or reordering
 * members changes every later value.
 */
using UnityEngine;

namespace RaceCentral
{
	/// <summary>
	/// Holds only static fields, constants and nested enums, so callers read members as Enums.NAME
	/// and nested types as Enums.Surface. There is no instance state.
	/// </summary>
	public class Enums
	{
		/// <summary>
		/// Color has no const form, so these are static fields. Each Color32 byte converts to a 0–1
		/// float channel, so 170 becomes about 0.667.
		/// </summary>
		public static Color COLOR_GRASS_ASPHALT = new Color32 (170, 221, 68, 255);
		public static Color COLOR_GRASS_GRAVEL = new Color32 (238, 136, 0, 255);
		public static Color COLOR_GRASS_GRAVEYARD = new Color32 (136, 68, 187, 255);
		public static Color COLOR_GRASS_WINTER = new Color32 (221, 255, 255, 255);

		/// <summary>
		/// Unity's integer Random.Range excludes the upper bound, so each read returns 0, 1 or 2,
		/// and two reads in a row can differ. Copy it into a local when one value must be used
		/// consistently.
		/// </summary>
		public static int TOUR_TRACK_COUNT {
			get{
				return Random.Range (0, 3);
			}
		}

		public const string UI_MANAGER = "UIManager";
		public const string COUNTRY = "COUNTRY";


		//Tile Sizze
		public static int[] BLOCK2X2 = { 2, 2 };
		/// <summary>
		/// Read as {width, height} through BLOCKSIZE, for example BLOCK2X2[(int)BLOCKSIZE.HEIGHT]
		/// is 2.
		/// </summary>
		public static int[] BLOCK1X1 = { 1, 1 };

		//Road Tags
		public static string[] RoadTags = { "asphalt", "gravel", "trim", "sand", "grass", "oil" , "speedarrow", "offroadCut", "grave", "snow", "innerCornerDitch", "snowoffroad"};

		//Free Car Max Levels
		public static int[] easyCars = { 1, 2 };
		public static int[] mediumCars = { 3, 6 };
		public static int[] hardCars = { 4, 5 };

		//Blocks 2x2
		public static int[] Blocks2x2 = { 19, 24 };

		//Editor
		public const string BELLARIA_DATE = "yyyyMMdd";
		public const string HAS_RATED = "HAS_RATED";
		public const string CHECKPOINT = "checkPoint";
		public const string AICHECKPOINT = "aiCheckPoint";
		public const string FINISHLINE = "Finishline";
		public const string AIFINISHLINE = "AIFinishLine";

		public const string SENDBUTTON = "SendButton";
		public const string SPRITE = "/Sprite";

		/// <summary>
		/// These surface codes match positions in RoadTags: RoadTags[SAND] is "sand",
		/// RoadTags[SNOW] is "snow" and RoadTags[SNOWOFFROAD] is "snowoffroad". Keep both in step
		/// when adding a surface.
		/// </summary>
		public const int SAND = 3;
		public const int ASPHALT = 0;
		public const int GRAVEL = 1;
		public const int TRIM = 2;
		public const int GRASS = 4;
		public const int OIL = 5;
		public const int SPEEDARROW = 6;
		public const int CUTOFFROAD = 7;
		public const int GRAVE = 8;
		public const int SNOW = 9;
		public const int CORNERDITCH = 10;
		public const int SNOWOFFROAD = 11;

		public const string JUMP = "jump";
		public const string WHEELPILE = "wheelpile";
		public const string DESTRUCTABLE = "destructable";
		public const string WALL = "wall";

		public const string COINS = "AvailableCoins";
		public const string ACCEL_LEVEL = "AccelerationLevel";
		public const string MAX_SPEED_LEVEL = "MaxSpeedLevel";
		public const string TURN_SPEED_LEVEL = "TurnSpeedLevel";
		public const string MAX = "Max";
		public const string ASPHALTICONS = "asphaltIcons";
		public const string GRAVELICONS = "gravelIcons";
		public const string DECORATIONICONS = "decorationIcons";
		public const string EDITOR = "editor";
		public const string CAR = "Car";
		public const string GAMEMANAGER = "GameManager";
		public const string AICARVALUES = "AiCarValues";
		public const string CONTROLS = "Controls";
		public const string MENUSCENE = "MenuScene";
		public const string TRACKEDITOR = "TrackEditorScene";
		public const string MAINMENUGUI = "MainMenuGUI";
		public const string TRACKEDITORGUI = "TrackEditorGUI";
		public const string TESTTRACKBUTTON = "Test Track Button";
		public const string SENDTRACKBUTTON = "Send Track Button";

		public const string ASPHALTATLAS = "blocks-game-track-road";
		public const string GRAVELATLAS = "blocks-game-track-mud";
		public const string GRAVEYARDATLAS = "blocks-game-track-graveyard";
		public const string DECORATION_BUYING_ATLAS = "DECORATION-ICON-ATLAS";
		public const string PREVIEWATLAS = "SMALL-TILES";
		public const string GRID = "Grid";

		/// <summary>
		/// Matches the member name TestCars.Rally5, whose value by position is 6.
		/// </summary>
		public const string DEFAULTCAR = "Rally5";
		public const string DEFAULT = "Default";
		/// <summary>
		/// The Blocks enum takes its Empty and Standard values from these two constants, so
		/// changing them renumbers those members too.
		/// </summary>
		public const int DEFAULT_BACKGROUND_BLOCK0 = 0;
		public const int DEFAULT_BACKGROUND_BLOCK1 = 18;

		//Other
		public const float TYRE_SMOKE_EMISSIONRATE = 15;
		public const float SAND_SMOKE_EMISSIONRATE = 10;
		public const float GRASS_SMOKE_EMISSIONRATE = 10;
		public const float GRAVELDRIFT_SMOKE_EMISSIONRATE = 25;
		public const float AI_TYRE_SMOKE_EMISSIONRATE = 15;
		public const float AI_SAND_SMOKE_EMISSIONRATE = 5;
		public const float AI_GRASS_SMOKE_EMISSIONRATE = 5;
		public const int ZERO = 0;
		public const int TRACK_SEND_LAPS = 3;

		public const int DEFAULT_UPGRADE = 0;

		//Ooptimalization
		public const float VELOCITY_POINT_DISTANCE = 1;

		//Car
		public const float JUMPTIMEDIV = 2.2f;
		public const float JUMPHEIGHT = 1.2f;
		public const float JUMPTIMEMAX = 0.8f;
		public const float JUMPROTATESPEED = 0.9f;
		public const float TURNROTATESPEED = 1.2f;
		public const string CARBODY = "CarBody";
		public const string BODYCOLLS = "BodyColls";

		//TrackEditor
		public const int TRACK_SIZE_MAX = 196;
		public const int TRACK_WIDTH_CELLS_MAX = 14;
		public const float TRACK_CELL_SIZE = 50;
		public const float TRACK_SCALE = 0.6f;
		public const int DEFAULT_TRACK_WIDTH = 5;
		public const int DECORATION_ZONE_WIDTH = 2;
		public const int TRACK_WIDTH = 10;
		public const string UP = "Up";
		public const string DOWN = "Down";
		public const string RIGHT = "Right";
		public const string LEFT = "Left";

		//TrackSelect
		public const string TuneAccelerationText = "Acceleration Level:";
		public const string TuneMaxSpeedText = "Max Speed Level:";
		public const string TuneTurnSpeedText = "Turn Speed Level:";

		//SAVE
		public const string PLAYER_DATA_FILE = "/playerdata.dat";
		/// <summary>
		/// Like PLAYER_DATA_FILE, this starts with "/", so it forms a path only when appended to a
		/// directory string that has no trailing slash.
		/// </summary>
		public const string GAME_DATA_FILE = "/gamedata.dat";

		//MATERIALS
		public const string FOLDER_MATERIALS = "Materials/";
		/// <summary>
		/// Appending one of these names to FOLDER_MATERIALS, which carries the trailing slash,
		/// gives a path such as "Materials/TrackAsphalt".
		/// </summary>
		public const string MATERIAL_ASPHALT = "TrackAsphalt";
		public const string MATERIAL_GRAVEL = "TrackGravel";
		public const string MATERIAL_GRAVEYARD = "TrackGraveyard";
		public const string MATERIAL_WINTER = "TrackShow";

		//AI
		public const string AICAR = "AiCar";
		public const string AICONTROL = "AiControl";
		public const string AI = "Ai";

		public const int MAXAI = 4;
		public const int AICARSNUM = 6;
		public const int ASPHALTJUMP1 = 12;
		public const int ASPHALTJUMP2 = 13;
		public const int GRAVELJUMP1 = 5;

		public const string FR = "FR";
		public const string FL = "FL";
		public const string RR = "RR";
		public const string RL = "RL";

		public const string SHORT = "Short";
		public const string LONG = "Long";
		public const string ENDURANCE = "Endurance";
		public const string ONLINE = "Online";

		//TrackTest
		public const string DEFAULT_TEST_TRACK_NUM = "-1";

		//Spewer
		public const float ENGINELOWRPM = 0.25f;

		//Begin position
		public const int STARTINGGRIDHEIGHT = 7;
		public const float STARTINGGRIDWIDTH = 6.5f;

		//RaceManager
		public const int POSITIONUPDATERATE = 1;

		//Object names
		public const string TYRESMOKER = "TyreSmokeR";
		public const string TYRESMOKEL = "TyreSmokeL";
		public const string SANDEFFECT = "SandEffect";
		public const string SPARKL = "SparkL";
		public const string SPARKR = "SparkR";
		public const string WOODCRASH = "WoodCrash";
		public const string SANDJUMP = "SandJump";
		public const string SANDLANDL = "SandLandL";
		public const string SANDLANDR = "SandLandR";
		public const string GRASSEFFECT = "GrassEffect";
		public const string GRAVELEFFET = "GravelEffect";
		public const string GRAVELDRIFTEFFECTLEFT = "Gravel-dustDriftL";
		public const string GRAVELDRIFTEFFECTRIGHT = "Gravel-dustDriftR";
		public const string SNOWDRIFTEFFECTLEFT = "Snow-dustDriftL";
		public const string SNOWDRIFTEFFECTRIGHT = "Snow-dustDriftR";
		public const string SNOWEFFECT = "SnowEffect";
		public const string SNOWBIGEFFECT = "SnowBigEffect";

		//BlackLines
		public const string BLACKLINEL = "BlackLineRendererLeft";
		public const string BLACKLINER = "BlackLineRendererRight";

		//OffRoad
		public const string OFFROADHIT =  "OffRoadHIT";
		public const string GRAVEEFFECT = "GraveSandEffect";


		//Wheelpile rotate speed
		public const float WHEELPILE_ROTATESPEED = 8;
		public const float ROTATEGROUNDX = 90;
		public const float WHEELPILE_JUMPHEIGHT = 0.6f;
		public const int WHEELPILE_ROLLINGCOUNTER = 25;

		//Cars
		public const string BUY = "Buy car";
		public const string BOUGHT = "Bought";
		public const string SELECT = "Select";
		public const string SELECTED = "Selected";

		//Time formats
		public const string TIMEFORMAT_MINUTE_SECOND_MILLISECOND = "#0:00.00";
		/// <summary>
		/// Composite format for string.Format with three arguments. "#0" prints no leading zero and
		/// "000" pads to three digits, so (1, 5, 42) gives "1:05.042".
		/// </summary>
		public const string TIMEFORMAT_MINUTE_SECOND_MILLISECOND_FORMAT = "{0:#0}:{1:00}.{2:000}";

		/// <summary>
		/// Strings without the _FORMAT suffix are numeric patterns, not composite formats. Every
		/// _FORMAT string holds {n} placeholders except TIMEFORMAT_SECONDS_FORMAT.
		/// </summary>
		public const string TIMEFORMAT_MINUTE_SECOND = "0:00.00";
		/// <summary>
		/// Same layout with two fraction digits, so (1, 5, 4) gives "1:05.04".
		/// </summary>
		public const string TIMEFORMAT_MINUTE_SECOND_FORMAT = "{0:#0}:{1:00}.{2:00}";

		public const string TIMEFORMAT_SECONDS = "00.00";
		/// <summary>
		/// A plain numeric ToString pattern, so 5.3 formatted with it gives "05.30".
		/// </summary>
		public const string TIMEFORMAT_SECONDS_FORMAT = "00.00";

		public const string TIMEFORMAT_MINUTE_SECOND_MILLISECOND_TOPCOMMA = "00:00:00";
		/// <summary>
		/// Takes two arguments, so (7, 5) gives "07:005".
		/// </summary>
		public const string TIMEFORMAT_MINUTE_SECOND_MILLISECOND_TOPCOMMA_FORMAT = "{0:00}:{1:000}";

		public const string TIMEFORMAT_SECONDS_MILLISECONDS_TOPCOMMA = "00:00";
		/// <summary>
		/// Takes three arguments, so (0, 7, 5) gives "0:07:005".
		/// </summary>
		public const string TIMEFORMAT_SECONDS_MILLISECONDS_TOPCOMMA_FORMAT = "{0:#0}:{1:00}:{2:000}";

		public const string LAPTIME = "LapTime: ";
		public const string TIMEFORMAT_SPLIT = "split";

		/// <summary>
		/// Takes two arguments, so (3, 45) gives "3.045".
		/// </summary>
		public const string TIMEFORMAT_SPLIT_FORMAT = "{0:0}.{1:000}";

		public const string TIMEFORMAT_MINUTE_SECOND_NO_MILLISECONDS = "0:00";
		/// <summary>
		/// Takes two arguments, so (2, 9) gives "2:09".
		/// </summary>
		public const string TIMEFORMAT_MINUTE_SECOND_NO_MILLISECONDS_FORMAT="{0:0}:{1:00}";

		//Cup Reward counts
		public const int RACEREWARD_MIN_DRIVERS = 5;

		//Countdown
		public const float MINUTE_IN_SECONDS = 60;
		public const float COUNTDOWN_GO_TIME = 90;
		public const int COUNTDOWN_TEXTFONT_RISE = 2;
		public const int COUNTDOWNTIME = 3;
		public const string GO = "GO!";

		public const int DEFAULT_COUNTDOWN_FONT = 40;

		//TestCup
		public static int[] TestCupTracks = new int[]{ 2, 1 };
		public static int[] TestCupPoints = new int[]{ 10, 8, 6, 4, 2 };

		public const int TESTCUP_DRIVERS = 4;
		public const int TESTCUP_DRIVERDIFFICULT = 0;
		public const int TESTCUP_LAPS = 1;

		/// <summary>
		/// Members are neither grouped nor sorted, and each value is its position: Street12 is 0
		/// and Race1 is 27. Append new cars at the end to keep existing values.
		/// </summary>
		public enum TestCars
		{
			Street12,
			Street1,
			Street9,
			Street10,
			Street11,
			Rally3,
			Rally5,
			Boss1,
			Street5,
			Boss2,
			Street4,
			Street3,
			Rally2,
			Rally7,
			Street14,
			Boss3,
			Boss4,
			Street2,
			Street6,
			Rally1,
			Rally4,
			Street13,
			Boss5,
			Street15,
			Rally6,
			Race3,
			Race2,
			Race1
		}

		/// <summary>
		/// Scene.MenuScene.ToString() equals MENUSCENE and Scene.TrackEditorScene.ToString() equals
		/// TRACKEDITOR.
		/// </summary>
		public enum Scene
		{
			SplashScene,
			InitScene,
			MenuScene,
			GameScene,
			TrackEditorScene,
			PreloaderScene,
			TrackTestScene
		}

		public enum Window
		{
			Splash,
			StartMenu,
			Settings,
			InGame,
			TrackSelect,
			GarageMenu,
			TrackEditor,
			MainMenu,
			RaceMenu,
			CareerMenu,
			CarInfo,
			PausePanel,
			LapTimesPanel,
			TrackRatingPanel,
			SocialMenu,
			PlayerInfoMenu,
			ChallengeMenu,
			MyTracks
		}

		public enum Platform
		{
			Android,
			iOS,
			WP8
		}

		public enum SurfaceAction
		{
			Normal,
			Drift,
			Air,
			Accelerate
		}
	
		public enum SurfaceBooster
		{
			SpeedArrow,
			Oil,
			None
		}

		public enum TurningAction
		{
			Right,
			Left,
			No
		}

		/// <summary>
		/// Values are explicit and out of declaration order, so a cast from int selects by value:
		/// (Surface)3 is Sand, not the fourth member listed.
		/// </summary>
		public enum Surface 
		{
			Asphalt = 0,
			Grass = 4,
			Gravel = 1,
			Sand = 3,
			Snow = 8,
			Trim = 2,
			Grave = 9,
			SnowOffroad = 11
		}

		public enum GameModes
		{
			MainMenus,
			MyTracks,
			Cup,
			Tour,
			TrackSend,
			Event,
			Tutorial,
			TrackEditor,
			Boss,
			TimeTrial
		}

		public enum Popup
		{
			CupPreview,
			CupResult,
			Notification,
			Confirmation,
			CarSelect,
			BuyTrackpiece,
			TrackPublish,
			NonInteractive
		}

		public enum MenuTabTypes
		{
			Settings,
			Clan,
			Career,
			Tracks,
			Shop
		}

		public enum MenuNavigationModes
		{
			Full,
			Popups,
			PopupsAndCurrency
		}

		public enum MenuOverrideRedirects
		{
			None,
			Shop
		}

		public enum TutorialQuestType
		{
			TourFinish,
			CarUpgrade,
			GiveName,
			JoinTeam,
			CreateTrack,
			None
		}

		/// <summary>
		/// Implicit values rise from Wooden at 0 to Legends at 7, so numeric comparison follows the
		/// listed order.
		/// </summary>
		public enum Leagues
		{
			Wooden,
			Bronze,
			Silver,
			Gold,
			Platinum,
			Diamond,
			Masters,
			Legends
		}

		public enum RaceState
		{
			Start,
			Race,
			Finish
		}

		public enum CarManufacturers
		{
			Auguri,
			Teknik,
			Generic,
			Neolin,
			Runner,
			Roehl
		}

		public enum TimeAttackResults
		{
			GlobalRecord,
			PersonalRecord,
			NoImprovement,
			NoScoresError
		}

		/// <summary>
		/// None is -1 and the later members count on from it, so C is 0, B is 1, A is 2 and S is 3.
		/// A later member always has a higher value.
		/// </summary>
		public enum CarPerformance
		{
			None = -1,
			C,
			B,
			A,
			S
		}

		public enum RewardScreenTypes
		{
			Quest,
			Event,
			Cup,
			IAP,
			Login
		}

		public enum ShopBundles
		{
			Beginner,
			Amateur,
			Pro,
			Legend
		}

		public enum QuestType
		{
			TourRace,
			TourFinish,
			Cup,
			CupFinish,
			Event,
			DriftInRace,
			DriftContinuously,
			Race,
			Retry,
			CreateTrack,
			Tutorial,
			TourStreak
		}

		public enum FinishedRaceType
		{
			TimeAttackRewards,
			CupFinish,
			EventFinish,
			CupScoreboards,
			TimeAttackScoreboards,
			TrackSend,
			Offline,
			LevelUp,
			MyTracks,
			TutorialRace,
			Boss
		}
	
		public enum AdTypeAndPlacement
    	{
        	SkipAd,
        	RewardAdForSomething
    	}
	
		public enum TrackBlockCategory
		{
			Asphalt,
			Gravel,
			Decoration,
			Graveyard,
			Winter
		}
	
		/// <summary>
		/// Values skip 2, so each one equals the TrackBlockCategory member of the same name, where
		/// Decoration holds 2. For example, (TrackBlockCategory)(int)TrackTypeCategorys.Winter is
		/// Winter.
		/// </summary>
		public enum TrackTypeCategorys
		{
			Asphalt = 0,
			Gravel = 1,
			Graveyard = 3,
			Winter = 4
		}
	
		public enum Size 
		{
			Large,
			Medium,
			Small
		}

		/// <summary>
		/// Block ids: Empty is the blank cell (DEFAULT_BACKGROUND_BLOCK0), Standard the default
		/// background block (DEFAULT_BACKGROUND_BLOCK1).
		/// </summary>
		public enum Blocks
		{
			Empty = DEFAULT_BACKGROUND_BLOCK0,
			Standard = DEFAULT_BACKGROUND_BLOCK1
		}

		/// <summary>
		/// Indices into the BLOCK2X2 / BLOCK1X1 size pairs.
		/// </summary>
		public enum BLOCKSIZE
		{
			WIDTH,
			HEIGHT
		}

		public enum UpgradeType
		{
			Speed,
			Turn,
			Grip,
			Class,
			None
		}
	}
}
