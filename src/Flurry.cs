/*
 * Sends analytics events through the Android Flurry plugin. Awake keeps the object alive across
 * scene loads, sets the session continuation window to 60 × 1000 = 60000 ms, starts the session,
 * and uses the device's unique identifier as the user id. Each public Add…Event method builds a
 * string dictionary and hands it, keyed by the name of its FlurryEventKey value, to
 * AddFlurryEvent, which is the one place that calls logEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Flurry : Singleton<Flurry> 
{
	public Action<string, Dictionary<string, string>> FurryEvent;
	public Action FlurryClosing;	

	private void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
		
		FlurryAndroid.setContinueSessionMillis(60*1000);
		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, true);
		
		FlurryAndroid.setUserID(SystemInfo.deviceUniqueIdentifier);
	}
	
	public void AppClosing()
	{		
	}	

	public void AddPurchaseGoldSucessEvent(string productName, string price)
	{
		// DateTime.Now.ToString() gives local time in the device culture's format.
		AddFlurryEvent(FlurryEventKey.PurchaseGoldSucess.ToString(), 
		               new Dictionary<string, string>()
		               {
							{"Name",productName},
							{"Date",DateTime.Now.ToString()},
							{"Price",price}
					   });
	}
	
	public void AddPurchaseGoldErrorEvent(string productName, string price, string error)
	{
		AddFlurryEvent(FlurryEventKey.PurchaseGoldError.ToString(), 
		               new Dictionary<string, string>()
		               {
							{"Name",productName},
							{"Date",DateTime.Now.ToString()},
							{"Price",price},
							{"Error",error}
					   });
	}
	
	public void AddConsumeProductErrorEvent(string productName, string error)
	{
		AddFlurryEvent(FlurryEventKey.ConsumeProductError.ToString(), 
		               new Dictionary<string, string>()
		               {
							{"Name",productName},
							{"Date",DateTime.Now.ToString()},
							{"Error",error}
					   });
	}
	
	public void AddLevelPassetEvent()
	{
		// Records the scene and its level as one pair, e.g. "Mine passed" → "Level 3", plus the
		// current level of each of the four upgrades as text.
		AddFlurryEvent(FlurryEventKey.LevelPassed.ToString(), 
		               new Dictionary<string, string>()
		               {
							{Application.loadedLevelName + " passed", "Level " + GetCurrentLevel()},
							{ImprovementNames.ShieldLevel.ToString(), Singleton<Improvements>.Instance.GetCurrentLevel(ImprovementNames.ShieldLevel).ToString()},
							{ImprovementNames.TemperatureReductionLevel.ToString(), Singleton<Improvements>.Instance.GetCurrentLevel(ImprovementNames.TemperatureReductionLevel).ToString()},
							{ImprovementNames.ReloadTimeLevel.ToString(), Singleton<Improvements>.Instance.GetCurrentLevel(ImprovementNames.ReloadTimeLevel).ToString()},
							{ImprovementNames.ShotSpeedLevel.ToString(),Singleton<Improvements>.Instance.GetCurrentLevel(ImprovementNames.ShotSpeedLevel).ToString()}
					   });
	}
	
	/// <summary>
	/// The key is the scene name and the value is the action text the caller passes.
	/// </summary>
	public void AddActionAfterWinEvent(string action)
	{	
		AddFlurryEvent(FlurryEventKey.ActionAfterWin.ToString(), 
		               new Dictionary<string, string>()
		               {
							{Application.loadedLevelName, action}
						});
	}
	
	public void AddFacebookResultEvent(FacebookResult result, string error)
	{	
		// The result name is the key and the error text the value; the publishers pass null on
		// success.
		AddFlurryEvent(FlurryEventKey.FacebookResult.ToString(), 
		               new Dictionary<string, string>()
		               {
							{result.ToString(), error}
						});
	}
	
	public void AddLevelLoseEvent()
	{
		// Same shape as the passed event, with " lose" added to the scene name instead.
		AddFlurryEvent(FlurryEventKey.LevelLose.ToString(), 
		               new Dictionary<string, string>()
		               {
							{Application.loadedLevelName + " lose", "Level " + GetCurrentLevel()},
							{ImprovementNames.ShieldLevel.ToString(), Singleton<Improvements>.Instance.GetCurrentLevel(ImprovementNames.ShieldLevel).ToString()},
							{ImprovementNames.TemperatureReductionLevel.ToString(), Singleton<Improvements>.Instance.GetCurrentLevel(ImprovementNames.TemperatureReductionLevel).ToString()},
							{ImprovementNames.ReloadTimeLevel.ToString(), Singleton<Improvements>.Instance.GetCurrentLevel(ImprovementNames.ReloadTimeLevel).ToString()},
							{ImprovementNames.ShotSpeedLevel.ToString(),Singleton<Improvements>.Instance.GetCurrentLevel(ImprovementNames.ShotSpeedLevel).ToString()}
					   });
	}

	public void AddActionAfterLoseEvent(string action)
	{	
		AddFlurryEvent(FlurryEventKey.ActionAfterLose.ToString(), 
		               new Dictionary<string, string>()
		               {
							{Application.loadedLevelName, action}
						});
	}
	
	/// <summary>
	/// The key is the upgrade name and the value is the new level, already formatted by the caller.
	/// </summary>
	public void AddPurchaseImprovementEvent(ImprovementNames improvement, string newLevel)
	{	
		AddFlurryEvent(FlurryEventKey.PurchaseImprovement.ToString(), 
		               new Dictionary<string, string>()
		               {
							{improvement.ToString(), newLevel}
						});
	}
		
	private void AddFlurryEvent(string key, Dictionary<string, string> parameters)
	{
		FlurryAndroid.logEvent(key, parameters);	
	}
	
	/// <summary>
	/// Maps the scene name to its saved level; any other scene yields 0, which the level events
	/// report as "Level 0".
	/// </summary>
	private int GetCurrentLevel()
	{
		int level = 0;
		
		switch (Application.loadedLevelName)
		{
			case "Asteroids": level = Singleton<GameState>.Instance.AsteroidsLevel; break;
			case "Mine": level = Singleton<GameState>.Instance.MineLevel; break;
			case "Volcano": level = Singleton<GameState>.Instance.VolcanoLevel; break;
		}
		
		return level;
	}
}
