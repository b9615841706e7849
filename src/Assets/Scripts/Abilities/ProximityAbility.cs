/*
 * An Ability subclass that adds nothing beyond the base constructor.
 */
using UnityEngine;

[System.Serializable]
public class ProximityAbility : Ability {
	public ProximityAbility() : base() {

	}
}
