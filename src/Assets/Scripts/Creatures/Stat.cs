/*
 * Pairs a stat type with an integer value; NUM_STATS sizes per-stat arrays.
 */
using UnityEngine;

//lightweight stat representation
[System.Serializable]
public class Stat {
	public static int NUM_STATS = 6;
	public StatType type;
	public int value;

	public Stat(StatType newType, int newValue) {
		type = newType;
		value = newValue;
	}
}
