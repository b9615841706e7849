/*
 * Effect that freezes its target when activated and unfreezes it when it ends. It also replaces
 * the instant removal of its persistent object with a melt animation. The melt coroutine runs on
 * EffectManager.instance, and a single meltRoutine and meltingObject pair is stored on the effect
 * instance itself. Every creature that uses this same instance therefore shares that pair.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class FreezeEffect : Effect
{
	public float meltTime = 1f;
	public AnimationCurve meltCurve = AnimationCurve.Linear(0, 0, 1, 1);

	/// <summary>
	/// Tracks the melt currently in progress. A second DestroyPersistant call for the same object
	/// stops the old routine and restarts the melt. A call for a different object only overwrites
	/// these fields, and the earlier melt keeps running.
	/// </summary>
	IEnumerator meltRoutine;
	GameObject meltingObject;

	public FreezeEffect()
	{
		
	}
	
	public override void ActivateEffect(Creature target, Creature source, bool initial, params object[] parameters)
	{
		base.ActivateEffect(target, source, initial, parameters);
		
		target.Freeze();
	}
	
	public override void EndEffect(Creature target, Creature source, params object[] parameters)
	{
		base.EndEffect(target, source, parameters);
		
		target.Unfreeze();
	}

	public override void DestroyPersistant(GameObject persistantObject)
	{
		if (meltRoutine != null && meltingObject == persistantObject)
		{
			EffectManager.instance.StopCoroutine(meltRoutine);
		}
		meltingObject = persistantObject;
		meltRoutine = MeltRoutine(persistantObject);
		EffectManager.instance.StartCoroutine(meltRoutine);
	}

	/// <summary>
	/// Over meltTime seconds the object shrinks to half its width and depth and to zero height,
	/// shaped by meltCurve, and is then destroyed. With meltTime 1 and the linear curve, after 0.5
	/// seconds the x scale is 0.75 of the start and the y scale is 0.5. If meltTime is 0 or less,
	/// the loop is skipped and the object is destroyed at once.
	/// </summary>
	IEnumerator MeltRoutine(GameObject persistantObject)
	{
		// play destroy sound
		if (deactivateSound != null)
		{
			// When deactivateSound is set, the object must carry a Sound component, since the
			// result is used without a null check.
			Sound persistantObjSound = persistantObject.GetComponent<Sound>();
			persistantObjSound.Play(deactivateSound);
		}

		float elapsedTime = 0;
		Vector3 startScale = persistantObject.transform.localScale;
		Vector3 targetScale = startScale;
		targetScale.x = startScale.x * 0.5f;
		targetScale.y = 0;
		targetScale.z = startScale.z * 0.5f;
		while(elapsedTime < meltTime)
		{
			elapsedTime += Time.deltaTime;
			float t = elapsedTime / meltTime;
			persistantObject.transform.localScale = Vector3.Lerp(startScale, targetScale, meltCurve.Evaluate(t));
			yield return null;
		}
		UnityEngine.Object.Destroy(persistantObject);
	}
}
