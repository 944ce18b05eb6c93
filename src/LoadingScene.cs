using UnityEngine;
using System;

/// <summary>
/// Class for LoadingScene
/// </summary>
public class LoadingScene : MonoBehaviour
{
	public UILabel GoldLabel;
	public UILabel ShieldLabel1;
	public UILabel ShieldLabel2;
	public UILabel TempLabel1;
	public UILabel TempLabel2;
	public UILabel ShotLabel;
	public UILabel MovLabel;
	
	/// <summary>
	/// Free resources and all memory we can
	/// </summary>
	private void Awake()
	{
		//Free resources
		Resources.UnloadUnusedAssets();
		
		//Force GC
		GC.Collect();
	}
	
	/// <summary>
	/// Preload parameters
	/// </summary>
	private void Start()
	{
		// Every key must exist in StringsResources, because indexing a missing key throws and
		// leaves the later labels unset.
		GoldLabel.text = Singleton<Strings>.Instance.StringsResources["points"];
		ShieldLabel1.text = Singleton<Strings>.Instance.StringsResources["shipShield1"];
		ShieldLabel2.text = Singleton<Strings>.Instance.StringsResources["shipShield2"];
		TempLabel1.text = Singleton<Strings>.Instance.StringsResources["cannonTemp1"];
		TempLabel2.text = Singleton<Strings>.Instance.StringsResources["cannonTemp2"];
		ShotLabel.text = Singleton<Strings>.Instance.StringsResources["shot"];
		MovLabel.text = Singleton<Strings>.Instance.StringsResources["movement"];
	}
}
