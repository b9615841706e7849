using UnityEngine;

[System.Serializable]
public class DamageAbility : Ability {
	//this mofitier gives bonus damge based on creatures stats
	//eg. ele damge * 5, poison * 1.3 ^ poison
	public float statMultiplier;
	public StatType statType;

	public DamageAbility() : base() {

	}

	/// <summary>
	/// Applies statMultiplier (stat - 1) times; a stat of 3 with 1.3 gives 1.3^2 = 1.69, and a stat
	/// of 1 or less gives 1.
	/// </summary>
	public float CalculateStatMultiplier(Creature sourceCreature) {
		float stat_multiplier = 1f;
		float stat_value = sourceCreature.GetStatValue (statType, true);
		for (int j = 0; j < stat_value - 1; j++) {
			stat_multiplier *= statMultiplier;
		}
		return stat_multiplier;
	}

	public override void AddEffectToTile (AffectedTileHit tileHit, Effect effect, Creature sourceCreature, object[] parameters) {
		//copy parameters and adjust multiplier based on the tile
		object[] copy_parameters = CopyParameters (parameters);
		// Index 1 must hold a boxed float; it is scaled by splash ratio, so 40 at 0.6 becomes 24.
		copy_parameters [1] = ((float)parameters [1]) * tileHit.affectedTilePosition.splashRatio;
		base.AddEffectToTile (tileHit, effect, sourceCreature, copy_parameters);

		//destroy tile if barrel
		if (ExplosiveBarrelManager.instance.barrels.ContainsKey (tileHit.tile.position)) {
			ExplosiveBarrelManager.instance.barrels [tileHit.tile.position].Explode (sourceCreature);
		}
	}
}
