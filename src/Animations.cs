/// <summary>
/// Holds the exact names that the animation handlers pass to Animator.Play and Animator.SetTrigger,
/// so each value must match an animator state or trigger parameter, including case. In the shown
/// callers, only TRIGGER_SHOW_RESULT_SCREEN goes to SetTrigger, and every other shown use goes to
/// Play. Changing a value without changing the animator controller makes the call find no matching
/// state. The prefixes group names by the screen or effect they belong to.
/// </summary>
public class Animations {
    public const string TRIGGER_BOOST_OVERLAY_FAST = "Boost";

    public const string TRIGGER_BOOST_OVERLAY_SLOW = "SlowerBoost";

    public const string TRIGGER_OIL_SPLASH = "OilSplash";

    public const string TRIGGER_SCENE_TRANSITION_OPEN = "Open";

    public const string TRIGGER_SCENE_TRANSITION_CLOSE = "Close";

    /// <summary>
    /// Fired with SetTrigger by InGameAnimationHandler, so it must name a trigger parameter, not a
    /// state.
    /// </summary>
    public const string TRIGGER_SHOW_RESULT_SCREEN = "ShowResults";

    public const string TRIGGER_HIT_GRASS = "Grass";

    public const string TRIGGER_HIT_SAND = "Sand";

    public const string TRIGGER_HIT_MUD = "Mud";

    public const string TRIGGER_HIT_COLLISION = "Collision";

    public const string TRIGGER_LP_BAR_END_FLASH = "BarFinishFlash";

    public const string TRIGGER_LP_BAR_MOVE_FLASH = "BarMoveFlash";

    public const string TRIGGER_UPGRADE_SMOKE_AWAY = "UpgradeSmokeAway";

    public const string TRIGGER_UPGRADE_SMOKE_START = "UpgradeSmokeStart";

    /// <summary>
    /// SidePanelAnimationHandler uses this WITH_LOGO pair on the main menu window and the plain
    /// SIDEPANEL_ON/OFF pair on other windows.
    /// </summary>
    public const string SIDEPANEL_WITH_LOGO_OFF = "SidePanelWithLogoOff";

    public const string SIDEPANEL_WITH_LOGO_ON = "SidePanelWithLogoOn";

    public const string SIDEPANEL_ON = "SidePanelOn";

    public const string SIDEPANEL_OFF = "SidePanelOff";

    /// <summary>
    /// Played by SidePanelAnimationHandler.HideSidePanel; MenuAnimationHandler.HideSidePanel plays
    /// SIDEPANEL_OFF instead.
    /// </summary>
    public const string SIDEPANEL_OFF_POSITION = "SidePanelOffPosition";

    public const string LOGOSLIDER_SPLASH = "LogoSlideSplash";

    public const string STARTINGLIGHTS_ARROW = "StartingLightsArrow";

    public const string STARTING_LIGHTS_SLIDE_DOWN = "StartingLightsSlideDown";

    public const string STARTING_LIGHTS_SLIDE_UP = "StartingLightsSlideUp";

    public const string TOPBAR_DOWN = "TopBarDown";

    public const string LOGO_SLIDE_TO_SCREENSPACE = "LogoSlideToScreenSpace";

    public const string CASH_SHOP_ON = "CashShopOn";

    public const string CASH_SHOP_OFF = "CashShopOff";

    public const string PLAYER_CARD_ON = "PlayerInfoOn";

    public const string PLAYER_CARD_OFF = "PlayerInfoOff";

    public const string NEWS_FEED_ON = "NewsFeedOn";

    public const string NEWS_FEED_OFF = "NewsFeedOff";

    public const string MENU_TRANSITION_FULL = "ScreenTransitionFull";

    public const string SCREEN_TRANSITION_CLOSE = "ScreenTransitionClose";
    public const string SCREEN_TRANSITION_OPEN = "ScreenTransitionOpen";

    public const string INGAME_REWARD_PANEL_SLIDE = "RewardPanelSlide";

    public const string TIMEATTACK_REWARDS = "RewardScreen";

    public const string RACE_START = "RaceStartScreen";
    public const string RACE_START_ENDING = "RaceStartScreenEnd";
    public const string SPEEDLINES_OVERLAY_FAST = "SpeedLinesAnimation";

    public const string SPEEDLINES_OVERLAY_SLOW = "SpeedLinesSlowAnimation";

    public const string QUEST_ITEM_SHINE_ONE_SHOT = "QuestItemShineOneShot";

    public const string SHINE_LOOPING = "LoopingShine";

    /// <summary>
    /// InGameAnimationHandler.AnimateTrophies maps reward tiers 0 to 3 onto the gold, silver,
    /// bronze and consolation states in this order.
    /// </summary>
    public const string TROPHY_GOLD = "TrophyGoldAnimation";

    public const string TROPHY_SILVER = "TrophySilverAnimation";

    public const string TROPHY_BRONZE = "TrophyBronzeAnimation";

    public const string TROPHY_CONSOLATION = "TrophyConsolationAnimation";

    public const string TROPHY_BACKGROUND = "TrophyBackgroundAnimation";

    /// <summary>
    /// Played on animator layer 1, not the base layer.
    /// </summary>
    public const string TEXT_NEW_RECORD_BLINK = "NewRecordBlink";
    public const string TEXT_TUTORIAL_CONTINUE = "TutorialText";
    public const string TUTORIAL_STEERING_ANIMATION = "SteeringTutorialShort";

    public const string BOSS_START = "BossStartPanel";
    public const string BOSS_FINISH = "BossResultPanel";
    public const string BOSS_LOSS = "BossResultPanelLoss";
    public const string BOSS_TUTORIAL_FINISH = "BossResultPanelTutorial";

    public const string QUEST_REWARD_SCREEN = "QuestRewardScreen";
}
