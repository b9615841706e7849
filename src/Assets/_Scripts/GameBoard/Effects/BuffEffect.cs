/*
 * Effect subclass that adds no behaviour beyond the base Effect.
 */
using UnityEngine;

[System.Serializable]
public class BuffEffect : Effect
{
	public BuffEffect()
	{}
}
