/*
 * Holds a single menu button panel that is found lazily and reached through the static instance
 * property, with references to its button objects, canvas groups, daily timer text and online or
 * offline sprites.
 */
using UnityEngine;
using Bellaria;
using UnityEngine.UI;
using System;
using Bellaria.Localization;

public class MenuButtonPanel : MonoBehaviour {

	private static MenuButtonPanel _instance;
	public static MenuButtonPanel instance {
		get{
      
			// The first access searches the scene and caches the result. If no panel exists it
			// returns null and searches again on the next access.
			if(_instance == null)
			{
				_instance = FindObjectOfType<MenuButtonPanel>();
			}
      
			return _instance;

		}
	}
	
	TimeSpan DailyTimeLeft;
	TimeSpan timer;
	bool setDailyTimer;
	
	public GameObject TimeAttackObj;
	public GameObject CupObj;
	public GameObject EventObj;
	public GameObject MyTracksObj;
	public GameObject GarageObj;

	public CanvasGroup MenuButtonPanelGroup;
	public CanvasGroup TopBarGroup;
	
	public Text DailyTimeLeftText;

	public Sprite SingleRaceOnlineSprite;
	public Sprite SingleRaceOfflineSprite;
	
	public Sprite DailyOnlineSprite;
	public Sprite DailyOfflineSprite;


	public void SetButtons()
	{
        
	}

	public void SetButtonInterattacble(bool paramValue)
	{
		
	}
}
