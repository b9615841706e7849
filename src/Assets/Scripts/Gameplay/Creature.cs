/*
 * Drives one grid-based creature through its turns: it queues tile moves, walks them in a
 * coroutine, casts abilities, applies effects and cooldowns, and tracks health, batteries and
 * death. GameSession owns turn order, and a turn starts with StartTurn, which loads actionsLeft
 * from the Actions stat. Every completed move or ability ends in EndAction, which ticks cooldowns
 * and effects, spends one action and either starts the next action or asks GameSession to advance
 * the turn. Other systems react through the many events, each raised through a private or public
 * Raise helper that skips the call when nobody has subscribed. Stats are read through
 * GetStatValue, which can fold in BuffEffect bonuses from activeEffects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Creature : MonoBehaviour {

	public bool debug = false;

	public GameObject meshObject;
	public GameObject uiObject;

	public CreatureRing creatureRing;
	public CreatureGun creatureGun;
	public CreatureItem creatureItem;

	public CreatureAnimator creatureAnimator;

	public int playerIndex = -1;

	public GameObject creatureUIPrefab;
	public CreatureHealthUI creatureUI;
	public Transform creatureUIHolder;

	public Sound creatureAudioSource;
	public AudioClip deathSound;
	public Renderer mm_Icon;

	public bool ringActive;
	public bool aggroed = false;

	public CreatureColor color;
	public CreatureColor damageColor;
	public bool dead = false;

	public string teamID;

	public Stat[] stats;

	/// <summary>
	/// Reads and writes GameSession.instance.turnCreature. Setting true claims the turn for this
	/// creature. Setting false clears it only when this creature holds the turn, so it never takes
	/// the turn away from another creature.
	/// </summary>
	public bool isMyTurn {
		get {
			if (GameSession.instance != null) {
				return (GameSession.instance.turnCreature == this);
			}
			return false;
		}
		set {
			if (GameSession.instance != null && (value || GameSession.instance.turnCreature == this)) {
				GameSession.instance.turnCreature = value ? this : null;
			}
		}
	}

	public Tile currentTile;
	public Direction currentDirection;
	public List<Tile> movementQueue;

	public bool canMove;
	public bool canAttack;
	public bool canUseAbilities;
	public bool canUseItems;
	public bool cloaked;

	public int actionsLeft;
	public bool movementActionQueued;
	private float movementTimer = 0;

	public List<Cooldown> cooldowns;
	public List<ActiveEffect> activeEffects;

	[HideInInspector]
	public Ability activeAbility;
	public object[] activeAbilityParameters;
	public string currentItemID;

	public int totalDamageDone;
	public int totalHealed;
	public int kills;
	public int deaths;

	public SphericalHarmonicsObject shObject;

	public Transform leftHandParticleSource;
	public Transform rightHandParticleSource;

	public int numStatsIncreased;

	public GameObject reviveParticle;
	public AudioClip reviveClip;

	private int _currentBatteries;

	public List<Renderer> bodyRenderers;

	public Shader playerShader;
	public Shader xrayShader;

	// Effect events
	public event BasicMethod OnStartTurn;
	/// <summary>
	/// Each Raise helper tests for null first, because invoking an event with no subscribers would
	/// throw.
	/// </summary>
	private void RaiseStartTurn () {
		if (OnStartTurn != null) OnStartTurn();
	}
	public event BasicMethod OnEndTurn;
	private void RaiseEndTurn () {
		if (OnEndTurn != null) OnEndTurn();
	}
	public event CreatureBoolMethod CreatureDeath;
	private void RaiseCreatureDeath (bool permadeath) {
		if (CreatureDeath != null) CreatureDeath(this, permadeath);
	}
	public event CreatureMethod DestroyCreature;
	private void RaiseDestroyCreature () {
		if (DestroyCreature != null) DestroyCreature(this);
	}
	public event CreatureMethod ActionComplete;
	private void RaiseActionComplete () {
		if (ActionComplete != null) ActionComplete(this);
	}
	public event ItemTypeMethod ItemEquipped;
	public void RaiseEquipItem (Item item) {
		if (ItemEquipped != null) ItemEquipped(this, item);
	}
	public event ItemTypeMethod ItemUnequipped;
	public void RaiseUnequipItem (Item item) {
		if (ItemUnequipped != null) ItemUnequipped(this, item);
	}
	public event TakenDamageMethod DamageTaken;
	public void RaiseDamageTaken (DamageData damageData) {
		if (DamageTaken != null) DamageTaken(damageData);
	}
	public event CreatureMethod ReviveEvent;
	public void RaiseReviveEvent () {
		if (ReviveEvent != null) ReviveEvent(this);
	}
	public event AbilityMethod ActivateAbilityEvent;
	public void RaiseActivateAbilityEvent (Ability ability) {
		if (ActivateAbilityEvent != null) ActivateAbilityEvent(ability);
	}
	/// <summary>
	/// Setting maxHealth or health through its property raises HealthChange, so UI listeners
	/// update. Writing the backing fields directly does not.
	/// </summary>
	public int _maxHealth = 100;
	public int maxHealth {
		get { return _maxHealth; }
		set {
			_maxHealth = value;
			RaiseHealthChange();
		}
	}
	private int _health = 100;
	public int health {
		get { return _health; }
		set {
			_health = value;
			RaiseHealthChange();
		}
	}

	public event CreatureMethod HealthChange;
	private void RaiseHealthChange () {
		if (HealthChange != null) HealthChange(this);
	}

	public event CreatureMethod StatPointChange;
	public void RaiseStatPointChange () {
		if (StatPointChange != null) StatPointChange(this);
	}

	public int currentBatteries {
		get { return _currentBatteries; }
		set {
			_currentBatteries = value;
			RaiseBatteryChargeChange();
		}
	}
	public event CreatureMethod BatteryChargeChange;
	private void RaiseBatteryChargeChange () {
		if (BatteryChargeChange != null) BatteryChargeChange(this);
	}

	/// <summary>
	/// Counts the filled slots among the first four entries of GameSession.instance.players. One
	/// player gives 2, two players give 1, and any other count gives 0.
	/// </summary>
	public int maxBatteries {
		get {
			int playerCount = 0;
			for (int i = 0; i < 4; i++) {
				if (GameSession.instance.players[i] != null) playerCount++;
			}
			if (playerCount == 1) return 2;
			else if (playerCount == 2) return 1;
			return 0;
		}
	}

	public event CreatureMethod ReviveChange;
	public void RaiseReviveChange () {
		if (ReviveChange != null) ReviveChange(this);
	}

	public float healthMultiplier = 1;
	public float maxMovementSpeed = 3.5f;

	public event CooldownMethod CooldownStart;
	private void RaiseCooldownStart (Cooldown cooldown) {
		if (CooldownStart != null) CooldownStart(this, cooldown);
	}
	public event CooldownMethod CooldownEnd;
	private void RaiseCooldownEnd (Cooldown cooldown) {
		if (CooldownEnd != null) CooldownEnd(this, cooldown);
	}
	public event CooldownMethod CooldownDecrement;
	private void RaiseCooldownDecrement (Cooldown cooldown) {
		if (CooldownDecrement != null) CooldownDecrement(this, cooldown);
	}

	/// <summary>
	/// health is set from GetMaxHealthValue, not from maxHealth, so HP buffs and the level
	/// multiplier apply. The health UI is created only the first time, while creatureUI is still
	/// null.
	/// </summary>
	public void InitializeCreature () {

		health = GetMaxHealthValue(true);

		dead = false;
		ringActive = true;

		if (creatureUI == null) {
			GameObject uiGO = Instantiate(creatureUIPrefab, creatureUIHolder.position, Quaternion.identity);
			uiGO.transform.SetParent(creatureUIHolder);
			creatureUI = uiGO.GetComponent<CreatureHealthUI>();
			creatureUI.creature = this;
			creatureUI.Initialize();
		}

		Unfreeze();
		Uncloak();
		RemoveAllActiveEffects();
	}

	/// <summary>
	/// Only ever raises the charge to the cap and never lowers it. For example, with two players
	/// the cap is 1 + AbilityPower; with AbilityPower 2 and 5 batteries stored, nothing changes.
	/// </summary>
	public void ResetBatteries () {
		if (_currentBatteries < (maxBatteries + GetStatValue(StatType.AbilityPower))) {
			currentBatteries = (maxBatteries + GetStatValue(StatType.AbilityPower));
		}
		print(_currentBatteries);
	}

	/// <summary>
	/// A door tile queues one extra step in the same direction, taken from the previously queued
	/// tile (or the current tile if the queue was empty) into the door. The creature therefore
	/// always passes through to the tile beyond. The extra call is relative, so it starts from the
	/// door just added, and a further door repeats this.
	/// </summary>
	public void AddMovement (Tile tile) {
		movementQueue.Add(tile);
		if (tile.type == TileType.Door) {
			Tile guaranteedTile = null;
			if (movementQueue.Count > 1) {
				guaranteedTile = movementQueue[movementQueue.Count - 2];
			} else {
				guaranteedTile = currentTile;
			}

			Direction dir = guaranteedTile.connections.Find(c => c.connectedTile == tile).direction;
			AddMovement(dir, true);
		}
		GameCamera.instance.SwitchCameraMode(GameCamera.CameraMode.Creature, 0);
	}

	/// <summary>
	/// The flag is set before queuing, and only the last call's value is kept. Doors inside the
	/// path can queue extra tiles through the Tile overload.
	/// </summary>
	public void AddMovement (List<Tile> path, bool useAction) {
		movementActionQueued = useAction;
		for (int i = 0; i < path.Count; i++) {
			AddMovement(path[i]);
		}
	}

	/// <summary>
	/// With relative set and a non-empty queue, the step starts from the last queued tile;
	/// otherwise it starts from currentTile.
	/// </summary>
	public void AddMovement (Direction direction, bool relative = true) {
		if (relative && movementQueue.Count > 0) {
			AddMovement(movementQueue[movementQueue.Count - 1].connections.Find(c => c.direction == direction).connectedTile);
		} else {
			AddMovement(currentTile.connections.Find(c => c.direction == direction).connectedTile);
		}
	}

	/// <summary>
	/// Moves instantly without MoveRoutine, so no tiles activate and no action is spent; the old
	/// tile is released before the new one is claimed.
	/// </summary>
	public void TeleportTo (Tile tile) {
		if (currentTile != null) currentTile.occupier = null;
		currentTile = tile;
		tile.occupier = this;
		transform.position = currentTile.GetWorldPosition();
		if (shObject != null) UpdateSphericalHarmonics();
	}

	public void UpdateSphericalHarmonics () {
		if (shObject != null) shObject.UpdateSphericalHarmonics(currentTile.sourceRoom.roomGroup.groupObject.GetComponent<VertexBakingGroup>());
	}

	/// <summary>
	/// Only unoccupied Flat or Door tiles count as walkable; a null tile is rejected.
	/// </summary>
	public bool CanMoveTo (Tile tile) {
		if (tile != null) {
			if (tile.type == TileType.Flat || tile.type == TileType.Door) {
				if (tile.occupier == null) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same starting tile rule as AddMovement(Direction).
	/// </summary>
	public bool CanMoveInDirection (Direction direction, bool relative = true) {
		if (relative && movementQueue.Count > 0) {
			Tile connected = movementQueue[movementQueue.Count - 1].connections.Find(c => c.direction == direction).connectedTile;
			return CanMoveTo(connected);
		} else {
			Tile connected = currentTile.connections.Find(c => c.direction == direction).connectedTile;
			return CanMoveTo(connected);
		}
	}

	/// <summary>
	/// actionsLeft comes from the raw Actions stat, so buffs do not change the action count. The
	/// tile the creature stands on is activated last, after all start events.
	/// </summary>
	public void StartTurn () {
		actionsLeft = stats[(int)StatType.Actions].value;

		GameCamera.instance.SwitchCameraMode(GameCamera.CameraMode.Creature, 0);
		creatureRing.Enable();

		RaiseStartTurn();
		GameSession.instance.RaiseStartTurn(this);
		GameSession.instance.RaiseStartAction(this);

		currentTile.ActivateTile(this);
	}

	public void EndTurn () {
		actionsLeft = 0;
		creatureRing.Disable();
		RaiseEndTurn();
	}

	public void Freeze () {
		canMove = false;
		canAttack = false;
		canUseAbilities = false;
		canUseItems = false;
	}

	public void Unfreeze () {
		canMove = true;
		canAttack = true;
		canUseAbilities = true;
		canUseItems = true;
	}

	/// <summary>
	/// Writes _CloakAmount into the shared property block and pushes it to every body renderer. The
	/// spherical harmonics refresh then reapplies lighting with that block.
	/// </summary>
	public void Cloak() {
		cloaked = true;
		if (shObject != null) {
			shObject.materialPropertyBlock.SetFloat("_CloakAmount", 1);
			for (int i = 0; i < bodyRenderers.Count; i++) {
				bodyRenderers[i].SetPropertyBlock(shObject.materialPropertyBlock);
			}
			UpdateSphericalHarmonics();
		}
	}
	public void Uncloak() {
		cloaked = false;
		if (shObject != null) {
			shObject.materialPropertyBlock.SetFloat("_CloakAmount", 0);
			for (int i = 0; i < bodyRenderers.Count; i++) {
				bodyRenderers[i].SetPropertyBlock(shObject.materialPropertyBlock);
			}
			UpdateSphericalHarmonics();
		}
	}

	/// <summary>
	/// Uses the buffed Speed stat: base 2 plus a +1 buff gives 3 + 3 = 6 tiles.
	/// </summary>
	public int GetMoveDistance () {
		int spdStat = GetStatValue(StatType.Speed, true);
		return spdStat + 3;
	}

	public bool IsCoolingDown (Ability ability) {
		return cooldowns.Find(c => c.ability == ability) != null;
	}

	public void AddCooldown (Cooldown newCooldown) {
		cooldowns.Add(newCooldown);
		RaiseCooldownStart(newCooldown);
	}

	public void RemoveCooldown (int cooldownIndex) {
		RaiseCooldownEnd(cooldowns[cooldownIndex]);
		cooldowns.RemoveAt(cooldownIndex);
	}

	public void SetActiveAbility (Ability ability, object[] parameters) {
		activeAbility = ability;
		activeAbilityParameters = parameters;
	}

	/// <summary>
	/// Checks run in order: item abilities need canUseItems, weapon abilities need canAttack, and
	/// every ability needs canUseAbilities. It must also not be cooling down and must have enough
	/// batteries. No batteries are spent here.
	/// </summary>
	public bool CanActivateAbility (Ability ability) {
		if (ability == null) {
			return false;
		}
		if (ability.itemAbility && !canUseItems) {
			return false;
		}
		if (ability.weaponAbility && !canAttack) {
			return false;
		}
		if (!canUseAbilities) {
			return false;
		}
		if (ability != null && !IsCoolingDown(ability) && currentBatteries >= ability.batteries) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses activeAbility and activeAbilityParameters, so SetActiveAbility must be called first.
	/// With useLocation the creature turns toward the target tile unless it stands on it; otherwise
	/// it turns to the given direction after a 0.25 s pause. The ability fires after delayBefore,
	/// and EndAction runs after delayAfter, so each cast costs one action.
	/// </summary>
	public IEnumerator ActivateAbility (Vector2Int position, Direction direction) {

		isActing = true;

		creatureAnimator.PlayAbilityAnimation(activeAbility.animationID);

		// Turn to face ability location or cast direction
		if (activeAbility.useLocation) {
			if (!Vector2Int.Equivalent(position, currentTile.position)) StartCoroutine(RotateToDirectionRoutine(Tile.RotationToDirection(Tile.GetRotation(currentTile.position, position))));
		} else {
			StartCoroutine(RotateToDirectionRoutine(direction, 0.25f));
		}

		// Delay before
		if (activeAbility.delayBefore > 0) yield return new WaitForSeconds(activeAbility.delayBefore);
		activeAbility.Activate(this, position, direction, activeAbilityParameters);
		RaiseActivateAbilityEvent(activeAbility);
		if (activeAbility.delayAfter > 0) yield return new WaitForSeconds(activeAbility.delayAfter);

		isActing = false;
		EndAction();

	}

	/// <summary>
	/// A non-stackable effect is ignored when an effect with the same id is already active. Instant
	/// effects activate and end at once and are never stored. Others are wrapped in an
	/// ActiveEffect, activated with the first-time flag and kept for EndAction to tick.
	/// </summary>
	public void AddEffect (Effect effect, Creature source, params object[] parameters) {
		if (!effect.canStack && activeEffects.Find(e => (e.effect.id == effect.id)) != null) return;
		if (effect.instant) {
			effect.ActivateEffect(this, source, true, parameters);
			effect.EndEffect(this, source, parameters);
		} else {
			ActiveEffect newActiveEffect = new ActiveEffect(effect, source, this, parameters);
			newActiveEffect.ActivateEffect(true);
			activeEffects.Add(newActiveEffect);
		}
	}

	public void AddActiveEffect (ActiveEffect newEffect) {
		newEffect.ActivateEffect(true);
		activeEffects.Add(newEffect);
	}

	public void RemoveActiveEffect (int activeEffectIndex) {
		activeEffects.RemoveAt(activeEffectIndex);
	}

	public void RemoveActiveEffect (ActiveEffect activeEffect) {
		activeEffects.Remove(activeEffect);
	}

	/// <summary>
	/// Walks backward so RemoveAt does not shift entries still to be visited. Effects also listed
	/// in creatureGun.activeEffects are kept; all others are ended and removed.
	/// </summary>
	public void RemoveAllActiveEffects () {
		for (int i = activeEffects.Count - 1; i >= 0; i--) {
			ActiveEffect ae = activeEffects[i];
			if (creatureGun != null && creatureGun.activeEffects.Contains(ae)) {
				print("Don't remove dat gun buff!");
				continue;
			} else {
				activeEffects[i].EndEffect();
				RemoveActiveEffect(i);
			}
		}
	}

	/// <summary>
	/// A negative amount heals: it counts toward the source's totalHealed and raises health, which
	/// is then capped at GetMaxHealthValue. Reaching zero clamps health to 0 and calls Die once.
	/// Dead creatures ignore all further damage and healing.
	/// </summary>
	public void TakeDamage (DamageData damageData) {
		if (dead) return;

		if (damageData.source != null) {
			if (damageData.amount > 0) {
				damageData.source.totalDamageDone += damageData.amount;
			} else {
				damageData.source.totalHealed += Mathf.Abs(damageData.amount);
			}
		}

		if (damageData.amount > 0) creatureAnimator.Hurt();
		health -= damageData.amount;
		if (health <= 0) {
			health = 0;
			if (!dead) Die(damageData);
		}
		if (health > GetMaxHealthValue()) health = GetMaxHealthValue();
		RaiseHealthChange();
		RaiseDamageTaken(damageData);
	}

	/// <summary>
	/// Passes the HP stat through Map.map over 1 to 2 onto maxHealth to maxHealth * 1.15. The
	/// result is multiplied by healthMultiplier and a level factor mapped from
	/// GameSession.instance.level over 0 to 1 onto 1 to 1.08, then rounded.
	/// </summary>
	public int GetMaxHealthValue (bool withEffects = true) {
		int hpStat = GetStatValue(StatType.HP, withEffects);
		float levelMultiplier = Map.map(GameSession.instance.level,0,1f,1,1.08f);
		return Mathf.RoundToInt((Map.map(hpStat, 1, 2, maxHealth, maxHealth * 1.15f) * healthMultiplier) * levelMultiplier);
	}

	/// <summary>
	/// The source earns a kill only when this creature has playerIndex -1, and only such creatures
	/// release their tile. Other creatures keep occupying it while dead. RemoveAllActiveEffects
	/// runs here, so effect lists change while EndAction may be looping over them.
	/// </summary>
	public void Die (DamageData damageData, bool permadeath = false) {
		
		if (damageData.source != null) {
			if (playerIndex == -1) damageData.source.kills++;
		}
		deaths++;

		dead = true;
		RaiseCreatureDeath(permadeath);
		creatureAnimator.Die();
		RemoveAllActiveEffects();

		creatureAudioSource.Play(deathSound);

		if (playerIndex == -1) currentTile.occupier = null;
		creatureRing.Disable();
	}

	/// <summary>
	/// creaturesDead is computed before this creature is marked alive. It records whether every
	/// player creature was down, and in that case the turn jumps to this creature. A revive is
	/// taken from the Player only when one is left, and the tile is reclaimed even if Die released
	/// it.
	/// </summary>
	public void Revive(bool useRevive) {
		bool creaturesDead = true;
		for (int i = 0; i < GameSession.instance.players.Length; i++) {
			if (GameSession.instance.players[i] != null) {
				if (!GameSession.instance.players[i].creature.dead) {
					creaturesDead = false;
				}
			}
		}

		if (useRevive) {
			Player thisPlayer = GetComponent<Player>();
			if (thisPlayer != null) {
				if (thisPlayer.revives > 0) {
					thisPlayer.revives--;
				}
			}
			if (reviveParticle != null) {
				GameObject reviveGO = Instantiate(reviveParticle, transform.position, Quaternion.identity);
				Destroy(reviveGO, 6);
			}
			if (reviveClip != null) {
				creatureAudioSource.Play(reviveClip);
			}
		}

		creatureAnimator.Revive();

		currentTile.occupier = this;
		dead = false;
		health = GetMaxHealthValue();

		PlayerQueueManager.instance.UpdateQueue(GameSession.instance.turnCreature);
		if (creaturesDead) GameSession.instance.AdvanceToTurn(GameSession.instance.allCreatures.IndexOf(this));

		UpdateSphericalHarmonics();

		RaiseReviveEvent();
	}

	/// <summary>
	/// Cooldowns and effects tick once per action, not once per turn. Both loops run backward so
	/// removals are safe. The effect loop stops once the creature is dead, because Die has already
	/// ended and removed its effects and the indices no longer match. Running out of actions or
	/// dying ends the turn through GameSession.
	/// </summary>
	public void EndAction () {
		// Advance cooldowns
		for (int i = cooldowns.Count - 1; i >= 0; i--) {
			Cooldown c = cooldowns[i];
			c.Advance();
			RaiseCooldownDecrement(c);
			if (c.isOver) RemoveCooldown(i);
		}
		// Advance active effects
		for (int i = activeEffects.Count - 1; i >= 0; i--) {
			ActiveEffect e = activeEffects[i];
			e.ActivateEffect(false);
			if (dead) {
				break;
			}
			if (e.isOver) {
				e.EndEffect();
				RemoveActiveEffect(i);
			}
		}

		actionsLeft--;
		RaiseActionComplete();
		GameSession.instance.RaiseActionComplete(this);

		if (actionsLeft <= 0 || dead) {
			actionsLeft = 0;
			// End current Creatue's turn
			if (GameSession.instance != null) GameSession.instance.AdvanceTurn();
		} else {
			// Start next action
			GameSession.instance.RaiseStartAction(this);
		}
	}

	/// <summary>
	/// With effects, every active BuffEffect whose first parameter equals the stat type adds its
	/// second parameter, rounded. For example, base 2 plus a buff of 1.4 gives 3. Without effects
	/// the raw stored value is returned.
	/// </summary>
	public int GetStatValue (StatType type, bool withEffects = false) {
		int value = stats[(int)type].value;
		if (withEffects) {
			for (int i = 0; i < activeEffects.Count; i++) {
				ActiveEffect ae = activeEffects[i];
				if (ae.effect is BuffEffect) {
					if ((int)ae.parameters[0] == (int)type) {
						value += Mathf.RoundToInt((float)ae.parameters[1]);
					}
				}
			}
		}
		return value;
	}

	public void UpgradeStat (StatType type) {
		stats[(int)type].value++;
		if (type == StatType.HP) RaiseHealthChange();
	}

	public void SetVisible(bool visible) {
		meshObject.SetActive(visible);
		uiObject.SetActive(visible);
	}

	/// <summary>
	/// playerIndex is reset to -1 on Awake, so any player assignment has to happen afterward.
	/// </summary>
	private void Awake () {
		playerIndex = -1;
		movementQueue = new List<Tile>();
		creatureGun = GetComponent<CreatureGun>();
		creatureItem = GetComponent<CreatureItem>();
	}

	private void Update () {
		if (debug) { }
	}

	private void OnDestroy () {
		RaiseDestroyCreature();
	}

	///////////////////////////////////
	/////////////// MOVE //////////////
	///////////////////////////////////

	public bool isMoving;
	public bool isActing;

	/// <summary>
	/// Any running move is stopped before a new one starts, so only one walk drives the transform
	/// at a time.
	/// </summary>
	public void StartMoving () {
		if (currentMoveRoutine != null) StopCoroutine(currentMoveRoutine);
		currentMoveRoutine = MoveRoutine();
		StartCoroutine(currentMoveRoutine);
	}

	private IEnumerator currentMoveRoutine;
	private IEnumerator currentAbilityRoutine;
	/// <summary>
	/// Removes consecutive duplicate tiles first. A door in a path queues the tile beyond it, and
	/// if the path also lists that tile next it would appear twice. Each step lerps over 1 /
	/// maxMovementSpeed seconds (about 0.29 s at 3.5), and the walk animation stops at 75% of the
	/// last step. Tiles are activated as they are entered, and the walk ends early if the creature
	/// dies.
	/// </summary>
	private IEnumerator MoveRoutine () {

		for (int i = movementQueue.Count - 1; i > 0; i--) {
			if (movementQueue[i] == movementQueue[i - 1]) {
				movementQueue.RemoveAt(i);
			}
		}

		isMoving = true;

		yield return new WaitForSeconds(0.333f);
		creatureAnimator.StartWalking();

		for (int i = 0; i < movementQueue.Count; i++) {
			Tile targetTile = movementQueue[i];
			Vector3 targetPosition = targetTile.GetWorldPosition();
			Vector3 prevPosition = currentTile.GetWorldPosition();

			// Both the current and the next tile are checked, so the x-ray shader stays on while
			// crossing either one.
			UpdateBodyShader(targetTile, currentTile);

			// Set direction to face
			if (targetTile.position.y > currentTile.position.y && targetTile.position.x == currentTile.position.x) StartCoroutine(RotateToDirectionRoutine(Direction.North));
			else if (targetTile.position.y < currentTile.position.y && targetTile.position.x == currentTile.position.x) StartCoroutine(RotateToDirectionRoutine(Direction.South));
			else if (targetTile.position.x > currentTile.position.x && targetTile.position.y == currentTile.position.y) StartCoroutine(RotateToDirectionRoutine(Direction.East));
			else if (targetTile.position.x < currentTile.position.x && targetTile.position.y == currentTile.position.y) StartCoroutine(RotateToDirectionRoutine(Direction.West));

			// The door is opened and both rooms revealed after a 0.25 s pause, before the creature
			// walks through.
			if (targetTile.type == TileType.Door) {
				Door targetDoor = (Door)targetTile;
				targetDoor.doorObject.OpenClose();
				creatureAnimator.StopWalking();
				yield return new WaitForSeconds(0.25f);
				targetDoor.sourceRoom.SetDiscovered(true, false);
				targetDoor.targetRoom.SetDiscovered(true, false);
				targetDoor.doorObject.RevealFogOfWar();
				creatureAnimator.StartWalking();
			}

			float timer = 0;
			bool animationStopped = false;
			while (timer < 1) {
				transform.position = Vector3.Lerp(prevPosition, targetPosition, timer);
				timer += maxMovementSpeed * Time.deltaTime;
				if (!animationStopped && i == movementQueue.Count - 1 && timer > 0.75f) {
					animationStopped = true;
					creatureAnimator.StopWalking();
				}
				UpdateSphericalHarmonics();
				yield return null;
			}
			transform.position = targetPosition;

			// For each tile on path, move on tile and activate
			if (currentTile != null) if (currentTile.occupier == this) currentTile.occupier = null;
			currentTile = targetTile;
			currentTile.ActivateTile(this);

			UpdateSphericalHarmonics();

			if (targetTile.occupier == null) targetTile.occupier = this;
			if (dead) break;
		}

		// Attempt to move to level end if reaching exit tile
		if (GetComponent<Player>()) {
			// A player on a teleporter tile may leave only when no living enemy on team "Enemies"
			// is aggroed. Otherwise an alert shows for 4 s and the move finishes normally.
			if (GameSession.instance.currentBoard.teleporterTiles.Contains(currentTile)) {
				
				// Check if any enemies are close enough to aggro
				bool enemiesAggroed = false;
				Creature tempCreature = null;
				for (int i = 0; i < GameSession.instance.allCreatures.Count; i++) {
					tempCreature = GameSession.instance.allCreatures[i];
					if (tempCreature.teamID == "Enemies" && tempCreature.aggroed && !tempCreature.dead) {
						enemiesAggroed = true;
						break;
					}
				}

				// Player stays still
				if (enemiesAggroed) {
					PlayerQueueManager.instance.DisplayAlert("Cannot leave, enemies are alerted to your presence!");
					yield return new WaitForSeconds(4f);
				} else {
					creatureAnimator.StopWalking();
					creatureAudioSource.StopLoop();

					yield return new WaitForSeconds(1f);

					GameSession.instance.RaiseEndSession();
					GameSession.instance.elevatorEnd.Play(GameSession.instance.elevatorEndClip);

					isMoving = false;
					StopAndNullifyCoroutine(ref currentMoveRoutine);
				}
			}
		}

		// Chest activation
		if (GetComponent<Player>()) {
			for (int i = 0; i < ChestSpawner.instance.chests.Count; i++) {
				ItemCache tempChest = ChestSpawner.instance.chests[i];
				if (!tempChest.opened && tempChest.neighborTiles.Contains(currentTile)) {
					ItemCacheManager.instance.OpenItemCache(tempChest);
					while (ItemCacheManager.instance.itemPromptOpen) {
						yield return null;
					}
					break;
				}
			}
		}
		
		UpdateBodyShader(currentTile, currentTile);
		movementQueue.Clear();
		creatureAnimator.StopWalking();
		currentMoveRoutine = null;
		yield return new WaitForSeconds(0.333f);
		isMoving = false;
		EndAction();
	}


	/// <summary>
	/// currentDirection is updated at the start, so a rotation that starts before this one finishes
	/// begins from the new target. An optional delay runs first, then the mesh turns over 0.115 s.
	/// LerpAngle takes the shorter arc, so 270 to 0 turns 90 degrees.
	/// </summary>
	public IEnumerator RotateToDirectionRoutine(Direction direction, float startingDelay = 0) {
		float directionRotation = Tile.DirectionToRotation(direction);
		float currentRotation = Tile.DirectionToRotation(currentDirection);
		currentDirection = direction;

		float timer = 0;
		float timeLength = startingDelay;
		if (startingDelay > 0.001f) {
			while (timer < 1) {
				timer += (Time.deltaTime) / timeLength;
				yield return null;
			}
			timer = 0;
		}
		timeLength = 0.115f;

		Vector3 meshRotation = new Vector3();
		while (timer < 1) {
			timer += (Time.deltaTime) / timeLength;
			meshRotation.y = Mathf.LerpAngle(currentRotation, directionRotation, timer);
			meshObject.transform.rotation = Quaternion.Euler(meshRotation);
			yield return null;
		}
	}

	public void StopAndNullifyCoroutine(ref IEnumerator coroutine) {
		StopCoroutine(coroutine);
		coroutine = null;
	}

	/// <summary>
	/// The tile at y - 1 counts as "above". If it is a wall for either tile, every body renderer
	/// switches to the x-ray shader; otherwise the player shader is used. Renderer.material gives
	/// each renderer its own material instance.
	/// </summary>
	public void UpdateBodyShader (Tile tileA, Tile tileB) {
		bool xrayShaded = false;
		Tile aboveTile = GameSession.instance.currentBoard[tileA.position.x, tileA.position.y - 1];
		if (aboveTile != null) {
			if (aboveTile.type == TileType.Wall) {
				xrayShaded = true;
			}
		}

		if (!xrayShaded) {
			aboveTile = GameSession.instance.currentBoard[tileB.position.x, tileB.position.y - 1];
			if (aboveTile != null) {
				if (aboveTile.type == TileType.Wall) {
					xrayShaded = true;
				}
			}
		}

		for (int i = 0; i < bodyRenderers.Count; i++) {
			Renderer rend = bodyRenderers[i];
			rend.material.shader = (xrayShaded) ? xrayShader : playerShader;
		}
	}

	// Delegates
	public delegate void BasicMethod ();
	public delegate void CreatureMethod (Creature creature);
	public delegate void CreatureBoolMethod (Creature creature, bool b);
	public delegate void TakenDamageMethod (DamageData damageData);
	public delegate void AbilityMethod (Ability ability);
	public delegate void ItemTypeMethod (Creature creature, Item item);
	public delegate void CooldownMethod (Creature creature, Cooldown cooldown);
}
