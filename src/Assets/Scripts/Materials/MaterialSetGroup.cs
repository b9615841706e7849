/*
 * Holds a list of material sets set in the inspector, each one pairing material IDs with
 * materials.
 */
using UnityEngine;

public class MaterialSetGroup : MonoBehaviour
{
	public MaterialSet[] materialSets;
}
