//the six player stats first (Stat.NUM_STATS), then Defense, which only enemies carry
public enum StatType {
	/// <summary>
	/// Values double as indexes into stat and buff arrays, so order matters.
	/// </summary>
	HP,
	GunPower,
	AbilityPower,
	Range,
	Speed,
	Actions,
	Defense
}
