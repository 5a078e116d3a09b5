/*
 * Sends Upsight content requests for app start, hub, settings, shop and resume placements. App
 * start and hub each send their base placement, at most one card-count milestone, and exactly one
 * IAP placement. Every send sets a static flag, and that flag makes the next logAppResume call
 * skip sending.
 */
using UnityEngine;

/// <summary>
/// Placements are sent as the member name via ToString, so renaming a member changes the string
/// sent to Upsight.
/// </summary>
public enum UpsightPlacements{
 app_start,
 app_start_collected_all_preloaded_cards_no_IAP,
 app_start_some_IAP,
 app_start_no_IAP,
 app_start_collected_50_cards,
 app_start_collected_40_cards,
 app_start_collected_30_cards,
 app_start_collected_20_cards,
 app_start_collected_10_cards,
 hub_screen,
 hub_screen_collected_all_preloaded_cards_no_IAP,
 hub_screen_some_IAP,
 hub_screen_no_IAP,
 hub_screen_collected_50_cards,
 hub_screen_collected_40_cards,
 hub_screen_collected_30_cards,
 hub_screen_collected_20_cards,
 hub_screen_collected_10_cards,
 settings_menu,
 fortune_shop,
 app_resume
}

public class WMUpsightLogger   {

	/// <summary>
	/// logAppResume sends only while this static state is Idle.
	/// </summary>
	public enum StateUpsight{ Init = 0, Idle }
	public static StateUpsight stateUpsight= StateUpsight.Init;

	static bool _didLogUpsight = false;

	public static void logAppStart(){
		Debug.Log ("[WMUpsightManager](logAppStart)");
		Upsight.sendContentRequest(UpsightPlacements.app_start.ToString());

		int numberUnlockedCards = SaveManager.instance.saveData.cardDatabase.numberOfUnlockedGames;


		// Only the highest milestone reached is sent. For example, 37 unlocked games sends only
		// "collected_30_cards", and fewer than 10 sends no milestone.
		if(numberUnlockedCards  >=50)
		      Upsight.sendContentRequest(UpsightPlacements.app_start_collected_50_cards.ToString());
		else if(numberUnlockedCards >=40)
			Upsight.sendContentRequest(UpsightPlacements.app_start_collected_40_cards.ToString());
		else if(numberUnlockedCards >=30)
			Upsight.sendContentRequest(UpsightPlacements.app_start_collected_30_cards.ToString());
		else if(numberUnlockedCards >=20)
			Upsight.sendContentRequest(UpsightPlacements.app_start_collected_20_cards.ToString());
		else if(numberUnlockedCards >=10)
			Upsight.sendContentRequest(UpsightPlacements.app_start_collected_10_cards.ToString());

		// Exactly one IAP placement is sent. With zero unlocked IAP games, the choice depends on
		// whether all non-IAP games are unlocked; otherwise "some_IAP" is sent.
		if(SaveManager.instance.saveData.cardDatabase.numberOfUnlockedIAPGames == 0)
		{
			if(SaveManager.instance.saveData.cardDatabase.areAllNonIAPGamesUnlocked())
				Upsight.sendContentRequest(UpsightPlacements.app_start_collected_all_preloaded_cards_no_IAP.ToString());
			else
				Upsight.sendContentRequest(UpsightPlacements.app_start_no_IAP.ToString());
		}
		else
		{
			Upsight.sendContentRequest(UpsightPlacements.app_start_some_IAP.ToString());
		}



		_didLogUpsight = true;
	}

	public static void logHubScreen(){
		Debug.Log ("[WMUpsightManager](logHubScreen)");
		Upsight.sendContentRequest(UpsightPlacements.hub_screen.ToString());



		int numberUnlockedCards = SaveManager.instance.saveData.cardDatabase.numberOfUnlockedGames;

		
		if(numberUnlockedCards  >=50)
			Upsight.sendContentRequest(UpsightPlacements.hub_screen_collected_50_cards.ToString());
		else if(numberUnlockedCards >=40)
			Upsight.sendContentRequest(UpsightPlacements.hub_screen_collected_40_cards.ToString());
		else if(numberUnlockedCards >=30)
			Upsight.sendContentRequest(UpsightPlacements.hub_screen_collected_30_cards.ToString());
		else if(numberUnlockedCards >=20)
			Upsight.sendContentRequest(UpsightPlacements.hub_screen_collected_20_cards.ToString());
		else if(numberUnlockedCards >=10)
			Upsight.sendContentRequest(UpsightPlacements.hub_screen_collected_10_cards.ToString());
		
		if(SaveManager.instance.saveData.cardDatabase.numberOfUnlockedIAPGames == 0)
		{
			if(SaveManager.instance.saveData.cardDatabase.areAllNonIAPGamesUnlocked())
				Upsight.sendContentRequest(UpsightPlacements.hub_screen_collected_all_preloaded_cards_no_IAP.ToString());
			else
				Upsight.sendContentRequest(UpsightPlacements.hub_screen_no_IAP.ToString());
		}
		else
		{
			Upsight.sendContentRequest(UpsightPlacements.hub_screen_some_IAP.ToString());
		}

		_didLogUpsight = true;
	}


	public static void logAppResume(){
		// Resume is sent only when the state is Idle and nothing has been logged since the last
		// resume call. Otherwise the flag is cleared, so the next resume call is able to send. For
		// example, after logHubScreen the first resume is skipped and the second, if Idle, sends.
		if (stateUpsight.Equals(StateUpsight.Idle) && !_didLogUpsight) {

			Debug.Log ("[WMUpsightManager](logAppResume)");
			Upsight.sendContentRequest (UpsightPlacements.app_resume.ToString ());
			_didLogUpsight = true;
		} else {
			_didLogUpsight = false;
		}
	}

	public static void logSettingsMenu(){
		Debug.Log ("[WMUpsightManager](logSettingsMenu)");
		Upsight.sendContentRequest(UpsightPlacements.settings_menu.ToString());
		
		// This counts as a log, so the next resume call will not send.
		_didLogUpsight = true;
	}

	public static void logFortuneShop(){
		Debug.Log ("[WMUpsightManager](logFortuneShop)");
		Upsight.sendContentRequest(UpsightPlacements.fortune_shop.ToString());
		
		_didLogUpsight = true;
	}

}
