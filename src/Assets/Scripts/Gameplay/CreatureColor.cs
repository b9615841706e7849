/// <summary>
/// The four creature colours, in index order 0–3, then None.
/// </summary>
public enum CreatureColor {
	Red,
	Blue,
	Green,
	Yellow,
	None
}
