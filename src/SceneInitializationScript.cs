/*
 * Spawns the hyperspace effect on start and, when that effect raises its Expanded event,
 * initializes the ship.
 */
using System;
using Assets.Scripts.Cannon;
using Assets.Scripts.Effects;
using UnityEngine;

public class SceneInitializationScript : MonoBehaviour
{
	public GameObject HiperspaceEffect;

	public InitializeShip _initializeShipScript;

	private HyperspaceScript _hyperspaceScript;

	private void Start()
	{
		this._hyperspaceScript = ((GameObject)UnityEngine.Object.Instantiate(this.HiperspaceEffect)).GetComponent<HyperspaceScript>();
		this._hyperspaceScript.Expanded += this.HyperspaceScriptExpanded;
	}

	private void HyperspaceScriptExpanded(object sender, EventArgs e)
	{
		// Unsubscribing first keeps a repeated Expanded event from initializing the ship twice.
		this._hyperspaceScript.Expanded -= this.HyperspaceScriptExpanded;
		this._initializeShipScript.Init();
	}
}
