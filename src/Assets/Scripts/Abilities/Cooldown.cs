using UnityEngine;

[System.Serializable]
public class Cooldown {
	public Ability ability;
	public int actionsLeft;

	//when holding the ability, have getters knowing how many turns left
	public Cooldown(Ability newAbility, int newTurnsLeft) {
		ability = newAbility;
		actionsLeft = newTurnsLeft;
	}

	public bool isOver {
		get {
			// Not clamped, so repeated Advance calls drive actionsLeft below zero, which still
			// counts as over.
			return actionsLeft <= 0;
		}
	}

	//advance one action
	public void Advance() {
		actionsLeft--;
	}
}
