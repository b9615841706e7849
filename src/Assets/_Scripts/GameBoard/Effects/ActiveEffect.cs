using UnityEngine;

[System.Serializable]
public class ActiveEffect {
	//the effect itself
	public Effect effect;
	//the one who suffers the effect
	public Creature target;
	//the source of the effect, could be dead by now
	public Creature source;
	//extra parameters for the effect
	public object[] parameters;
	//how many more actions before the effect is depleted
	public int actionsLeft;
	public GameObject persistentParticles;

	public ActiveEffect(Effect newEffect, Creature newSource, Creature newTarget, params object[] newParameters) {
		effect = newEffect;
		source = newSource;
		target = newTarget;
		parameters = newParameters;
		actionsLeft = newEffect.numActions;

		//create continuous particles
		if (effect.useParticles) {
			// Particles follow the target's transform, so target must be set when useParticles is
			// true.
			persistentParticles = newEffect.CreatePersistentParticles(target.transform, newSource);
		}
	}
	public bool isOver {
		get {
			// Permanent effects never end through this check, whatever actionsLeft holds.
			return actionsLeft <= 0 && !effect.permanent;
		}
	}

	public void ActivateEffect(bool initial) {
		effect.ActivateEffect (target, source, initial, parameters);
		if (!effect.permanent) {
			// Permanent effects never count down.
			actionsLeft--;
		}
	}

	public void EndEffect() {
		effect.EndEffect (target, source, parameters);
		if (persistentParticles != null) {
			effect.DestroyPersistant (persistentParticles);
		}
	}
}
