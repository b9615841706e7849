using UnityEngine;
using System;

[Serializable]
public class Effect
{
	[SerializeField]
	public string id;
	
	[SerializeField]
	public int numActions;
	
	/// <summary>
	/// If true, activates the effect immediately (normally activates at the start of the creatures turn)
	/// </summary>
	[SerializeField]
	public bool instant;
	
	/// <summary>
	/// Whether or not multiple instances of this effect can be applied to one creature, or whether they replace one another
	/// </summary>
	[SerializeField]
	public bool canStack;
	
	/// <summary>
	/// Does this effect give the persistent idea? If so, effect will not subtract from actionsLeft and particles will play every action
	/// </summary>
	[SerializeField]
	public bool permanent;
	
	/// <summary>
	/// Set this to true for effects that won't play particles every iteration (i.e. damage)
	/// </summary>
	[SerializeField]
	public bool onlyPlayParticlesOnce;

	[SerializeField]
	public bool useParticles = true;

	[SerializeField]
	public bool useCreatureDamageColor;

	[SerializeField]
	public GameObject particlePrefab;
	
	[SerializeField]
	public GameObject persistentParticlePrefab;

	[SerializeField]
	public AudioClip activateSound;
	[SerializeField]
	public AudioClip deactivateSound;

	public virtual void ActivateEffect(Creature target, Creature source, bool initial, params object[] parameters)
	{
		if (useParticles)
		{
			// The first activation always plays. Repeats play only when onlyPlayParticlesOnce is
			// false.
			if (initial || !onlyPlayParticlesOnce)
			{
				// activate sound
				target.creatureAudioSource.Play(activateSound);
				// Spawned 0.666 above the target's tile, turned 180° from the source's facing.
				CreateParticles(target.currentTile.GetWorldPosition() + Vector3.up * 0.666f, Quaternion.Euler(0, Tile.DirectionToRotation(source.currentDirection) + 180, 0), source);
			}
		}
	}

	/// <summary>
	/// Empty here. Subclasses undo their changes to the target in this method.
	/// </summary>
	public virtual void EndEffect(Creature target, Creature source, params object[] parameters)
	{

	}

	/// <summary>
	/// Virtual so an effect can animate removal instead of destroying at once, as FreezeEffect
	/// does.
	/// </summary>
	public virtual void DestroyPersistant(GameObject persistantObject)
	{
		UnityEngine.Object.Destroy(persistantObject);
	}
	
	public GameObject CreatePersistentParticles(Transform parent, Creature sourceCreature)
	{
		// Returns null when no persistent prefab is set, so callers must allow for null.
		if(persistentParticlePrefab != null)
		{
			GameObject persistentParticles = UnityEngine.Object.Instantiate(persistentParticlePrefab, parent.position, parent.rotation);
			// Parented so the particles follow the parent transform until DestroyPersistant
			// removes them.
			persistentParticles.transform.parent = parent;
			if (useCreatureDamageColor)
			{
				ParticleTinter.instance.TintParticles(persistentParticles.transform, (int)sourceCreature.damageColor);
			}
			return persistentParticles;
		}
		return null;
	}
	
	public GameObject CreateParticles(Vector3 position, Quaternion rotation, Creature sourceCreature)
	{
		if(particlePrefab != null)
		{
			GameObject particles = UnityEngine.Object.Instantiate(particlePrefab, position, rotation);
			if (useCreatureDamageColor)
			{
				ParticleTinter.instance.TintParticles(particles.transform, (int)sourceCreature.damageColor);
			}
			// One-shot particles destroy themselves after 5 seconds, so the returned reference
			// goes stale after that.
			UnityEngine.Object.Destroy(particles, 5f);
			return particles;
		}
		return null;
	}
}
