/*
 * Plays menu and UI sound effects as one-shots, plus a looping upgrade sound whose "pitch"
 * parameter follows the upgrade level. A lazily found singleton gives access, Start loads the
 * upgrade sound after the base setup, and the side-panel handler is attached while the component
 * is enabled. Menu music loads only when LoadMenuMusic is called.
 */
using UnityEngine;
using Bellaria.FMOD;

public class MenuSoundManager : SoundManager
{
	#region Variables

	// Singleton
	private static MenuSoundManager _instance;
	/// <summary>
	/// Resolved from the scene on first use and cached afterwards.
	/// </summary>
	public static MenuSoundManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<MenuSoundManager>();
			}
			return _instance;
		}
	}

	public FMODAsset UIClickLongAsset;
	public FMODAsset SnapAsset;
	public FMODAsset UpgradeAsset;
	public FMODAsset SideMenuCloseAsset;
	public FMODAsset SideMenuOpenAsset;
	public FMODAsset CurtainDownAsset;
	public FMODAsset UpgradeHammerFX;
	public FMODAsset FanfareAsset;
	public FMODAsset QuestFanfareAsset;
	public FMODAsset HitSoundAsset;
	public FMODAsset StartIgnitionAsset;

	private BellariaSound upgradeFX;

	#endregion

	void Start()
	{
		base.Start();
		LoadSFX();
	}

	private void LoadSFX()
	{
		// Created stopped; PlayUpgradeFX sets its first parameter and starts it.
		upgradeFX = new BellariaSound(UpgradeAsset, "pitch");
	}

	/// <summary>
	/// Subscribed in OnEnable and removed in OnDisable, so the static event holds no handler while
	/// this component is disabled.
	/// </summary>
	void OnEnable()
	{
		SidePanelAnimationHandler.OnSidePanelToggle += PlaySidePanelFX;
	}
	protected override void OnDisable()
	{
		base.OnDisable();
		SidePanelAnimationHandler.OnSidePanelToggle -= PlaySidePanelFX;
	}

	public void PlayLongButtonFX()
	{
		if (SFXEnabled)
		{
			PlayOneShot(UIClickLongAsset);
		}		
	}

	/// <summary>
	/// Public entry to the inherited LoadMusic.
	/// </summary>
	public void LoadMenuMusic()
	{
		LoadMusic();
	}
	public void PlaySidePanelFX(bool value)
	{
		if (SFXEnabled)
		{
			if (value)
			{
				PlayOneShot(SideMenuOpenAsset);
			}
			else
			{
				PlayOneShot(SideMenuCloseAsset);
			}
		}
	}

	public void PlayFanfareSound()
	{
		if (SFXEnabled )
		{
			if (FanfareAsset != null)
			{
				PlayOneShot(FanfareAsset);
			}			
		}
	}
	public void PlayQuestFanfareSound()
	{
		if (SFXEnabled)
		{
			if (QuestFanfareAsset != null)
			{
				PlayOneShot(QuestFanfareAsset);
			}
		}
	}
	public void PlaySnapFX()
	{
		if (SFXEnabled )
		{
			if (SnapAsset != null)
			{
				PlayOneShot(SnapAsset);
			}			
		}
	}

	public void PlayCurtainFX()
	{
		if (SFXEnabled)
		{
			PlayOneShot(CurtainDownAsset);
		}
	}

	public void PlayHitSound()
	{
		if (SFXEnabled)
		{
			if (HitSoundAsset != null)
			{
				PlayOneShot(HitSoundAsset);
			}
		}
	}

	public void PlayUpgradeFX(int upgradeLevel = 0)
	{
		// 0-6
		if (SFXEnabled && upgradeFX != null)
		{			
			// Level 3 gives 3/6 = 0.5; Mathf.Lerp clamps, so levels above 6 give 1 and negative
			// levels 0.
			upgradeFX.Start(Mathf.Lerp(0, 1, upgradeLevel / 6f));
		}
	}

	public void PlayUpgrageHammerFX()
	{
		if (SFXEnabled)
		{
			if (UpgradeHammerFX != null)
			{
				PlayOneShot(UpgradeHammerFX);
			}
		}
	}

	public void PlayStartIgnitionSound()
	{
		if (SFXEnabled)
		{
			if(StartIgnitionAsset != null)
			{
				PlayOneShot(StartIgnitionAsset);
			}
		}
	}
}
