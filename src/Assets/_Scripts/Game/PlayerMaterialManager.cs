/*
 * Singleton that holds the player material sets and the ID names of four player colors, assigned
 * in Awake.
 */
using UnityEngine;

public class PlayerMaterialManager : MonoBehaviour
{
	public static PlayerMaterialManager instance;

	public MaterialSet[] materialSets;

	public string[] materialIDNames = { "PlayerRed", "PlayerBlue", "PlayerGreen", "PlayerYellow" };
	
	void Awake()
	{
		instance = this;
	}
}
