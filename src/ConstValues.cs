/*
 * Static read-only strings kept in one class so every script using these names and keys refers to
 * identical text; editing a value changes it for all readers.
 */
using UnityEngine;

public static class ConstValues {

	public static readonly string AsteroidsPool = "Asteroids";
	public static readonly string InsectsPool = "Insects";
	public static readonly string PterodactiloPool = "Pterodactilos";

	public static readonly string SceneStatusChanged = "SceneStatusChanged";
	public static readonly string GoldPurchased = "GoldPurchased";
	
	public static readonly string SessionCount = "SessionCount";
	public static readonly string GameRated = "GameRated";
	
	public static readonly string Premium = "x2_premium";
}
