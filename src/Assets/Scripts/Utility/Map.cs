/// <summary>
/// Linearly maps value from one range onto another, without clamping, e.g. map(5, 0, 10, 0, 100)
/// gives 50.
/// </summary>
public static class Map
{
	public static float map(float value, float fromLow, float fromHigh, float toLow, float toHigh) {
		return toLow + (value - fromLow) * (toHigh - toLow) / (fromHigh - fromLow);
	}
}
