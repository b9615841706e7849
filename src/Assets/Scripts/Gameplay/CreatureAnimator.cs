/*
 * Maps gameplay events onto Animator parameters for a creature; every call does nothing when no
 * animator is assigned. Ability names are turned into integer IDs through idPairs. Freeze and
 * UnFreeze ramp IdleSpeed down to 0 or up to 1 over about one second, and each cancels the other's
 * running ramp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimationIDPair {
	public string animationID;
	public int intID;
}

public class CreatureAnimator : MonoBehaviour {
	public Animator animator;
	public List<AnimationIDPair> idPairs;
	Coroutine freezeRoutine;
	Coroutine unFreezeRoutine;

	/// <summary>
	/// A random IdleOffset keeps creatures from playing their idle animations in step.
	/// </summary>
	void Start () {
		if (animator != null) {
			animator.SetFloat("IdleOffset", UnityEngine.Random.value);
		}
	}

	/// <summary>
	/// An unknown animationID leaves the previous AbilityID in place, but the trigger still fires.
	/// </summary>
	public void PlayAbilityAnimation (string animationID) {
		if (animator != null) {
			AnimationIDPair idPair = idPairs.Find ((AnimationIDPair i) => {
				return i.animationID == animationID;
			});
			if (idPair != null)
			{
				animator.SetInteger ("AbilityID", idPair.intID);
			}
			animator.SetTrigger ("PlayAbility");
		}
	}

	public void StartWalking () {
		if (animator != null) {
			animator.SetBool("Walking", true);
		}
	}

	public void StopWalking () {
		if (animator != null) {
			animator.SetBool("Walking", false);
		}
	}

	public void Hurt () {
		if (animator != null) {
			animator.SetTrigger("Hurt");
		}
	}

	public void Die () {
		if (animator != null) {
			animator.SetBool("Dead", true);
			animator.SetTrigger("Die");
		}
	}

	public void Revive () {
		if (animator != null) {
			animator.SetBool("Dead", false);
			animator.SetTrigger("Revive");
		}
	}

	/// <summary>
	/// Only the opposite ramp is stopped; calling Freeze twice starts a second ramp alongside the
	/// first.
	/// </summary>
	public void Freeze () {
		if (animator != null) {
			if (unFreezeRoutine != null) {
				StopCoroutine(unFreezeRoutine);
			}
			freezeRoutine = StartCoroutine(FreezeRoutine());
		}
	}

	public void UnFreeze () {
		if (animator != null) {
			if (freezeRoutine != null) {
				StopCoroutine(freezeRoutine);
			}
			unFreezeRoutine = StartCoroutine(UnFreezeRoutine());
		}
	}

	public IEnumerator FreezeRoutine () {
		float timer = 1;
		while (timer > 0) {
			animator.SetFloat("IdleSpeed", timer);
			timer -= Time.deltaTime;
			yield return null;
		}
		animator.SetFloat("IdleSpeed", 0);
	}

	public IEnumerator UnFreezeRoutine () {
		float timer = 0;
		while (timer < 1) {
			animator.SetFloat("IdleSpeed", timer);
			timer += Time.deltaTime;
			yield return null;
		}
		animator.SetFloat("IdleSpeed", 1);
	}
}
