/*
 * Drives an enemy creature through its turns: it picks a player to attack, runs goals in order,
 * and tracks which players it knows about. Start subscribes to the creature and game session
 * events, resolves each ability id into an ability plus damage parameters, merges the walkable
 * terrains into one flag mask, builds the health UI and initializes the goals. Each time the
 * creature starts a turn, TakeTurn runs as a coroutine that checks or picks a target and then runs
 * the first incomplete goal until no actions are left. Damage events and proximity checks add
 * players to the known list and to the damage memory, and player events recompute the aggro flag.
 * Path queries are cached per target tile and cleared at the start of every turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
                    
public class AI : MonoBehaviour 
{
	[Serializable]
	public class EnemyProps
	{
		[Header("-- STATS --")]
		public Stat[] startingStats;

		[Header("-- OPTIONAL GUN --")]
		public GunItem startingGun;
		public GunObject gunVizModel;

		[Header("-- ALL AI ABILITIES, note: use 'gunAbility' for the equipped gun --")]
		public string[] abilityIds;

		[Header("-- WALKABLE TERRAIN --")]
		public TileType[] movementTerrains;
		/// <summary>
		/// Set by Start as the bitwise OR of every entry in movementTerrains; this is the mask that
		/// pathfinding and CanAttack actually use.
		/// </summary>
		[HideInInspector]
		public TileType movementTerrain;

		[Header("-- THINKING PROPS --")]
        public float stubbornness;

		[Header("-- MATERIAL ASSIGNMENT --")]
		public MaterialAssigner materialAssigner;
		public MaterialSetGroup materialSetGroup;

		[Header("-- DEATH --")]
		public float deathDisableDelay;
		public ParticleSystem deathParticles;
		public float deathParticlesDelay;

		public bool speedInfluencedByLevel = true;

		[Header("-- AGGRO RANGES --")]
		public float aggroDistance = 4.5f;
		public float unaggroDistance = 8.5f;
		public float thinkingTime = 0.5f;
	}

	public Creature creature;

	public string goalStatus = "none";

	[Header("-- ORDERED GOAL LIST --")]
	public List<Goal> goalList;

	[Header("-- PREFAB SPECIFIC PROPERTIES --")]
    public EnemyProps properties;

	[Header("-- CURRENT TARGETS --")]
	public Creature currentTargetCreature;
	public Tile currentTargetTile;

	private GameObject aggroStartObj;
	private GameObject aggroEndObj;
	
	[Header("-- HEALTH UI --")]
	public GameObject creatureUIPrefab;
	public Transform uiHolder;
	private CreatureHealthUI creatureUI;

	[Header("-- CREATURE MEMORY --")]
	public List<Creature> knownPlayerCreatures;
	public List<Creature> knownEnemyCreatures;
	/// <summary>
	/// Total damage each source creature has dealt to this creature; TakeTurn uses it as threat
	/// when choosing a target. Entries are only ever added to.
	/// </summary>
	public Dictionary<Creature, float> damageMemory = new Dictionary<Creature, float>();

	private IEnumerator turnRoutine;
	/// <summary>
	/// Non-null only while a goal's AttemptGoal coroutine is being awaited in TakeTurn; the acting
	/// property reports exactly that.
	/// </summary>
	private IEnumerator currentActionRoutine;

	[HideInInspector]
    public Ability[] abilities;
    /// <summary>
    /// Indexed in parallel with abilities. For a DamageAbility the entry is {damageColor, damage
    /// multiplier}; for any other ability it stays null.
    /// </summary>
    public object[][] abilityParameters;

	public delegate void ActionHandler ();
    public event ActionHandler TargetLost;
    public event ActionHandler DestroyAI;
	
	private bool subscribedToGameSession;
	private bool subscribedToCreature;

	public bool acting { get { return currentActionRoutine != null; } }

	/// <summary>
	/// Two caches, one per value of creatureBlocking, each keyed by the target tile. Null results
	/// are stored too, so a tile found unreachable is not searched again until the cache is
	/// cleared.
	/// </summary>
	private Dictionary<Tile,PFPath> pathCacheCreatureBlock = new Dictionary<Tile, PFPath>();
	private Dictionary<Tile,PFPath> pathCacheNoBlock = new Dictionary<Tile, PFPath>();

	public AI ()
	{
		if (goalList == null)
			goalList = new List<Goal> ();
		if (knownPlayerCreatures == null)
			knownPlayerCreatures = new List<Creature> ();
		if (knownEnemyCreatures == null)
			knownEnemyCreatures = new List<Creature> ();
	}

	public void RaiseTargetLost ()
	{
		if (TargetLost != null)
		{
			TargetLost ();
		}
	}

	private void RaiseDestroyAI ()
	{
		if (DestroyAI != null)
		{
			DestroyAI ();
		}
	}

	/// <summary>
	/// The flag keeps repeated calls from adding the handlers twice. The session's DestroySession
	/// event removes them again.
	/// </summary>
	private void SubscribeToGameSession ( )
	{
		if (subscribedToGameSession)
		{
			return;
		}

        GameSession.instance.EndGame += OnGameOver;
        GameSession.instance.DestroySession += UnsubscribeToGameSession;
		subscribedToGameSession = true;
	}

	private void UnsubscribeToGameSession ( )
	{
		if (!subscribedToGameSession)
		{
			return;
		}

        GameSession.instance.EndGame -= OnGameOver;
        GameSession.instance.DestroySession -= UnsubscribeToGameSession;
		subscribedToGameSession = false;
	}

	private void SubscribeToCreature (Creature myCreature)
	{
		if (subscribedToCreature)
		{
			return;
		}

		myCreature.OnStartTurn += OnCreatureStartTurn;
		myCreature.DestroyCreature += OnMyCreatureDestroy;
		myCreature.CreatureDeath += OnMyCreatureDeath;
		myCreature.DamageTaken += OnDamageTaken;
		subscribedToCreature = true;
	}

	/// <summary>
	/// Unlike the subscribe method, this does not check the flag first.
	/// </summary>
	private void UnsubscribeToCreature (Creature myCreature)
	{
		myCreature.OnStartTurn -= OnCreatureStartTurn;
		myCreature.DestroyCreature -= OnMyCreatureDestroy;
		myCreature.CreatureDeath -= OnMyCreatureDeath;
		myCreature.DamageTaken -= OnDamageTaken;
		subscribedToCreature = false;
	}

	private void SubscribeToPlayer (Creature player)
	{
		player.CreatureDeath += OnPlayerDeath;
		player.DestroyCreature += OnPlayerDestroy;
    	player.OnEndTurn += OnPlayerEndTurn;
	}

	private void UnsubscribeToPlayer (Creature player)
	{
		player.CreatureDeath -= OnPlayerDeath;
		player.DestroyCreature -= OnPlayerDestroy;
    	player.OnEndTurn -= OnPlayerEndTurn;
	}

	/// <summary>
	/// Stopping any running turn coroutine first ensures that only one TakeTurn is active at a
	/// time.
	/// </summary>
	private void OnCreatureStartTurn ()
	{
		if (turnRoutine != null)
		{
			StopCoroutine(turnRoutine);
		}

		turnRoutine = TakeTurn ();
		StartCoroutine (turnRoutine);
	}

	private void OnMyCreatureDestroy (Creature myCreature)
	{
		UnsubscribeToCreature (creature);
	}

	/// <summary>
	/// The particle system is detached from its parent so it is not hidden when DeathRoutine
	/// deactivates this object. It plays after deathParticlesDelay and is destroyed 3 seconds
	/// later.
	/// </summary>
	private void OnMyCreatureDeath (Creature theCreature, bool permadeath) 
	{
		StartCoroutine (DeathRoutine());

		if (properties.deathParticles != null) 
		{
			properties.deathParticles.transform.parent = null;
			StartCoroutine(DeathParticlesRoutine());
		}
	}

	IEnumerator DeathRoutine ()
	{
		yield return new WaitForSeconds(properties.deathDisableDelay);

		gameObject.SetActive (false);
	}

	IEnumerator DeathParticlesRoutine ()
	{
		yield return new WaitForSeconds(properties.deathParticlesDelay);
		properties.deathParticles.Play();
		Destroy(properties.deathParticles.gameObject, 3f);
	}

	/// <summary>
	/// Widening aggroDistance to the attacker's distance means a shooter beyond the normal range
	/// still counts as nearby in later AggroAndDeaggroCreatures checks. A source whose playerIndex
	/// is -1 is not added as a known player but is still recorded as threat.
	/// </summary>
	private void OnDamageTaken (DamageData damageData)
	{
		float distance = Vector3.Distance(damageData.source.currentTile.GetWorldPosition(), creature.currentTile.GetWorldPosition());
		if ( distance > properties.aggroDistance)
		{
			properties.aggroDistance = distance;
		}

		if (damageData.source.playerIndex != -1 && !knownPlayerCreatures.Contains(damageData.source))
		{
			AddKnownPlayer(damageData.source);
		}

		AddThreat(damageData.source, damageData.amount);
	}

	/// <summary>
	/// Paths are cleared because the dead creature may have been blocking tiles. Only
	/// currentTargetCreature triggers TargetLost; other known players stay in the list until they
	/// are destroyed.
	/// </summary>
	private void OnPlayerDeath (Creature player, bool permadeath)
	{	
		SetAggro();

		ClearPathCache();

		Debug.Log("player death: playerIndex = " + player.playerIndex);
		if (player == currentTargetCreature)
		{
			Debug.Log("player target death: " + gameObject.name + " lose player " + player.playerIndex);
			currentTargetCreature = null;
			currentTargetTile = null;
			RaiseTargetLost();
		}
	}

	private void OnPlayerDestroy (Creature player)
	{
		RemoveKnownPlayer(player);
	}

	private void OnPlayerEndTurn ()
	{
		SetAggro();
	}

	private void OnGameOver ()
	{
		if (turnRoutine != null)
		{
			StopCoroutine(turnRoutine);
		}
	}

	/// <summary>
	/// DestroyAI is raised before the event handlers are removed, so listeners still see this AI
	/// while it is fully connected.
	/// </summary>
	private void OnDestroy ()
	{
		RaiseDestroyAI();

		UnsubscribeToCreature(creature);
		UnsubscribeToGameSession();

		for (int i = 0; i < knownPlayerCreatures.Count; i++)
		{
			UnsubscribeToPlayer(knownPlayerCreatures[i]);
		}
	}

	private void InitGoals ()
	{
		for (int i = 0; i < goalList.Count; i++)
		{
			goalList[i].InitializeGoal (this);
		}
	}

	private void Start ()
	{
		SubscribeToCreature (creature);
		SubscribeToGameSession ();

		// The gun is equipped before the abilities are resolved, because a "gunAbility" entry
		// reads the ability id from the currently equipped gun.
		if (properties.startingGun != null)
		{
			creature.creatureGun.EquipGun (properties.startingGun, true, false);
		}
		abilities = new Ability[properties.abilityIds.Length];
		abilityParameters = new object[properties.abilityIds.Length][];
		for (int i = 0; i < abilities.Length; i++)
		{
			if (properties.abilityIds[i] == "gunAbility")
			{
				// With no gun or no gun item, the slot stays null and so does its parameters
				// entry.
				abilities[i] = creature.creatureGun == null || creature.creatureGun.currentGunItem == null ? null : AbilityManager.instance.GetAbilityByID(creature.creatureGun.currentGunItem.gun.abilityID);
				if (abilities[i] is DamageAbility) 
				{
					abilityParameters[i] = new object[2];
					abilityParameters[i][0] = creature.damageColor;
					// Gun damage combines the ability's stat multiplier with the gun's own
					// damageMultiplier.
					abilityParameters[i][1] = ((DamageAbility)abilities[i]).CalculateStatMultiplier(creature) * creature.creatureGun.currentGunItem.gun.damageMultiplier;
				}
			}
			else
			{
				abilities[i] = AbilityManager.instance.GetAbilityByID(properties.abilityIds[i]);
				if (abilities[i] is DamageAbility) 
				{
					abilityParameters[i] = new object[2];
					abilityParameters[i][0] = creature.damageColor;
					abilityParameters[i][1] = ((DamageAbility)abilities[i]).CalculateStatMultiplier(creature);
				}
			}
		}

		for (int i = 0; i < properties.movementTerrains.Length; i++)
		{
			// OR-ing the flags lets a creature walk on several terrain types. For example, entries
			// Ground and Water give a mask that matches either type.
			properties.movementTerrain = properties.movementTerrain | properties.movementTerrains[i];
		}

		InitUI ();
		
		InitGoals ();
	}

	private void InitUI ()
	{
		GameObject obj = Instantiate(creatureUIPrefab, uiHolder.position, Quaternion.identity);
		obj.transform.SetParent(uiHolder);
		creatureUI = obj.GetComponent<CreatureHealthUI>();
		creatureUI.creature = creature;
		creatureUI.Initialize();

		aggroStartObj = creatureUI.eyeObject;
		aggroEndObj = creatureUI.closedEyeObject;
	}

	/// <summary>
	/// Order within the coroutine: clear the path cache, drop a cloaked or dead target, pick a new
	/// target if there is none, refresh the goals, then loop over goals while actions remain.
	/// </summary>
	private IEnumerator TakeTurn ()
	{
		ClearPathCache();

		Goal currentGoal = null;

		if (currentTargetCreature != null)
		{
			if (currentTargetCreature.cloaked || currentTargetCreature.dead)
			{	
				currentTargetCreature = null;
				currentTargetTile = null;
				RaiseTargetLost();
			}
		}

		if (currentTargetCreature == null)
		{
			// Starting bestThreat at -1 lets the first living, uncloaked player win even with zero
			// threat. Ties are broken by the smaller distance. For example, A with threat 5 at 3
			// units and B with threat 5 at 2 units gives B; if A had threat 6, A would win.
			float bestThreat = -1f, bestDistance = 0f;
			for (int i = 0; i < knownPlayerCreatures.Count; i++)
			{
				float threat = damageMemory.ContainsKey (knownPlayerCreatures[i]) ? damageMemory[knownPlayerCreatures[i]] : 0f;
				float distance = Vector3.Distance (knownPlayerCreatures[i].transform.position, transform.position);
				if (!knownPlayerCreatures[i].dead && !knownPlayerCreatures[i].cloaked && (threat > bestThreat || (threat == bestThreat && distance < bestDistance)))
				{
					currentTargetCreature = knownPlayerCreatures[i];
					bestThreat = threat;
					bestDistance = distance;
				}
			}
		}

		RefreshGoals ();

		// The loop only ends when the goals consume the creature's actions, or when no goal is
		// left.
		while (creature.actionsLeft > 0)
		{
			currentGoal = EvaluateGoals ();
			
			if (currentGoal == null)
			{
				Debug.LogError ("AI: '" + gameObject.name + "' has no goal!");
				// With every goal complete, the turn is handed on so the game does not stall on
				// this creature.
				GameSession.instance.AdvanceTurn (null, 0);
				break;
			}

			if ( currentGoal.usesAction )
			{
				// The thinking pause counts frame deltas, so goals that use an action start only
				// after thinkingTime seconds; other goals run immediately.
				float elapsedTime = 0;
				while (elapsedTime < properties.thinkingTime)
				{
					elapsedTime += Time.deltaTime;
					yield return null;
				}
			}

			currentActionRoutine = currentGoal.AttemptGoal ();
			yield return StartCoroutine (currentActionRoutine);
			currentActionRoutine = null;

			// attempt goal may choose an action which can change tile highlights
			TileOutlineManager.instance.ResetAllTiles();
		}

		currentTargetTile = null;
		turnRoutine = null;
	}

	/// <summary>
	/// The goal list is a priority order: the earliest goal that is not yet complete wins.
	/// </summary>
	private Goal EvaluateGoals ()
	{
		for (int i = 0; i < goalList.Count; i++)
		{
			if (!goalList[i].GoalComplete())
			{
				return goalList[i];
			}
		}

		return null;
	}

	private void RefreshGoals ()
	{
		for (int i = 0; i < goalList.Count; i++)
		{
			goalList[i].RefreshGoal ();
		}
	}

	public void AddKnownPlayer (Creature player)
	{
		knownPlayerCreatures.Add(player);
		SubscribeToPlayer (player);
		SetAggro();
	}

	/// <summary>
	/// Only a player that was actually in the list is unsubscribed. When the current target is
	/// removed, TargetLost is raised, but currentTargetTile is left unchanged.
	/// </summary>
	public void RemoveKnownPlayer (Creature player)
	{
		if (knownPlayerCreatures.Remove(player))
		{
			UnsubscribeToPlayer(player);
		}

		if (currentTargetCreature == player)
		{
			currentTargetCreature = null;
			RaiseTargetLost();
		}
		
		SetAggro();
	}

	private void AddThreat (Creature sourceCreature, float damage)
	{
		if (!damageMemory.ContainsKey(sourceCreature))
		{
			damageMemory[sourceCreature] = 0f;
		}

		damageMemory[sourceCreature] += damage;
	}

	/// <summary>
	/// Aggroed means at least one known player is still alive. An empty list, or a list of only
	/// dead players, gives false.
	/// </summary>
	private void SetAggro ()
	{
		if (knownPlayerCreatures.Count == 0)
		{
			creature.aggroed = false;
			return;
		}

		creature.aggroed = false;
		
		for (int i = 0; i < knownPlayerCreatures.Count; i++)
		{
			if (!knownPlayerCreatures[i].dead)
			{
				creature.aggroed = true;
			}
		}
	}

	/// <summary>
	/// The recursion on the tail runs before the first tile is handled, so tiles are processed from
	/// last to first. For tiles [A, B, C], a player within aggroDistance of C is added, but if A is
	/// beyond unaggroDistance from that player it is removed again, because A comes last. Players
	/// between the two distances keep their current state.
	/// </summary>
	public void AggroAndDeaggroCreatures (List<Tile> tileList)
	{
		if (tileList == null || tileList.Count == 0) 
		{
			return;
		}
		else if (tileList.Count > 1)
		{
			AggroAndDeaggroCreatures (tileList.GetRange(1, tileList.Count - 1));
		}

		for (int i = 0; i < GameSession.instance.players.Length; i++)
		{
			if (GameSession.instance.players[i] == null)
			{
				continue;
			}

			float distance = Vector3.Distance (tileList[0].GetWorldPosition(), GameSession.instance.players[i].transform.position);
			if (distance < properties.aggroDistance)
			{
				if (!knownPlayerCreatures.Contains(GameSession.instance.players[i].creature))
				{
					AddKnownPlayer(GameSession.instance.players[i].creature);
				}
			}
			else if (distance > properties.unaggroDistance)
			{
				RemoveKnownPlayer(GameSession.instance.players[i].creature);
			}
		}

		// Unlike SetAggro, this sets aggroed from list size alone, even if every known player is
		// dead.
		if (knownPlayerCreatures.Count == 0) 
		{
			creature.aggroed = false;
		}
		else
		{
			creature.aggroed = true;
		}
	}

	/// <summary>
	/// These three methods toggle the eye icons from the health UI, so InitUI must have run first.
	/// </summary>
	public void SetPotentiallyAggroed ()
	{
		aggroStartObj.SetActive (true);
		aggroEndObj.SetActive (false);
	}

	public void SetPotentiallyUnagggroed ()
	{
		aggroStartObj.SetActive (false);
		aggroEndObj.SetActive (true);
	}


	public void ClearPotentialAggro ()
	{
		aggroStartObj.SetActive (false);
		aggroEndObj.SetActive (false);
	}

	public void SetColor (CreatureColor creatureColor)
	{
		creature.color = creatureColor;
		// The color's integer value indexes materialSets, so the set order must match the
		// CreatureColor enum.
		properties.materialAssigner.AssignMaterials(properties.materialSetGroup.materialSets[(int) creatureColor]);
		creature.damageColor = creatureColor;

		if (properties.gunVizModel != null)
		{
			properties.gunVizModel.SetGunColor((int) creatureColor);
		}
	}

	/// <summary>
	/// Must run after Start, since it rebuilds the ability parameters using the abilities array
	/// that Start allocates. Stats are reset by index from startingStats, so both arrays must be in
	/// the same order.
	/// </summary>
	public void SetEnemyLevel (int level)
	{
		for (int i = 0; i < creature.stats.Length; i++)
		{
			creature.stats[i].value = properties.startingStats[i].value;
		}

		// scale level with Player Count
		int playerCount = 0;
		for (int i = 0; i < PlayerConnectionManager.instance.playerConnections.Length; i++)
		{
			if (PlayerConnectionManager.instance.playerConnections[i] != null)
			{
				playerCount++;
			}
		}

		// Health is scaled by player count. For example, base HP 10 at level 2 with one player
		// gives (10 + 2) * 0.5 = 6; with 4 or more players, or none, the factor stays 1.
		float startingHealth = creature.stats[(int) StatType.HP].value + level;
		
		if (playerCount == 1)
		{
			startingHealth *= .5f;
		}
		else if (playerCount == 2)
		{
			startingHealth *= .7f;
		}
		else if (playerCount == 3)
		{
			startingHealth *= .88f;
		}

		creature.stats[(int) StatType.HP].value = Mathf.RoundToInt(startingHealth);
		creature.stats[(int) StatType.GunPower].value += Mathf.RoundToInt(Map.map((float) level, 0, 5f, 0, 3) * Map.map((float) playerCount, 1, 4, .5f, 1));
		creature.stats[(int) StatType.Defense].value += Mathf.RoundToInt(Map.map((float) level, 0, 5f, 0, 9) * Map.map((float) playerCount, 1, 4, .5f, 1));
		// A random factor between 0.85 and 1.15. The damage multipliers below are divided by it,
		// so 1.1 scales damage by about 0.91.
		creature.healthMultiplier = UnityEngine.Random.Range(0.85f,1.15f);

		if (properties.speedInfluencedByLevel)
		{
			creature.stats[(int) StatType.Speed].value += Mathf.RoundToInt( Map.map((float) level, 0, 5f, 0, 2) );
		}

		// The clamp keeps the range bonus between 0 and 10 after rounding.
		creature.stats[(int) StatType.Range].value += Mathf.Clamp( Mathf.RoundToInt( Map.map((float) level, 2, 5f, 0, 1.5f) ), 0, 10);
		
		// This repeats Start's ability resolution because the stat multipliers depend on the stats
		// just changed, and the healthMultiplier term is added here.
		for (int i = 0; i < abilities.Length; i++)
		{
			if (properties.abilityIds[i] == "gunAbility")
			{
				abilities[i] = creature.creatureGun == null || creature.creatureGun.currentGunItem == null ? null : AbilityManager.instance.GetAbilityByID(creature.creatureGun.currentGunItem.gun.abilityID);
				if (abilities[i] is DamageAbility) 
				{
					abilityParameters[i] = new object[2];
					abilityParameters[i][0] = creature.damageColor;
					abilityParameters[i][1] = ((DamageAbility)abilities[i]).CalculateStatMultiplier(creature) * creature.creatureGun.currentGunItem.gun.damageMultiplier * (1/creature.healthMultiplier);
				}
			}
			else
			{
				abilities[i] = AbilityManager.instance.GetAbilityByID(properties.abilityIds[i]);
				if (abilities[i] is DamageAbility)
				{
					abilityParameters[i] = new object[2];
					abilityParameters[i][0] = creature.damageColor;
					abilityParameters[i][1] = ((DamageAbility)abilities[i]).CalculateStatMultiplier(creature) * (1/creature.healthMultiplier);
				}
			}
		}
	}

	public void SetActiveAbility (int index)
	{
		creature.SetActiveAbility(abilities[index], abilityParameters[index]);
	}

	/// <summary>
	/// The creature's coroutine is started without waiting for it. The highlighted tiles are
	/// cleared by TakeTurn's ResetAllTiles once the goal finishes.
	/// </summary>
	public void ActivateAbility (Vector2Int position, Direction direction)
	{
		StartCoroutine(creature.ActivateAbility(position, direction));
		TileOutlineManager.instance.HighlightTiles(creature.activeAbility.GetAffectedTiles(position, direction, creature.GetStatValue(StatType.Range, true)));
		print("Activate at: " + Time.time);
	}

	public void SkipAction ()
	{
		creature.EndAction();
	}

	/// <summary>
	/// The cache key ignores deadCreatureBlocking, so within one turn the first query for a tile
	/// decides which path is returned for that blocking mode.
	/// </summary>
	public PFPath GetPath (Tile targetTile, bool creatureBlocking = true, bool deadCreatureBlocking = false)
	{
		if (creatureBlocking)
		{
			if (pathCacheCreatureBlock.ContainsKey(targetTile))
			{
				return pathCacheCreatureBlock[targetTile];
			}

			PathQuery query = new PathQuery (GameSession.instance.currentBoard, creature.currentTile, targetTile, properties.movementTerrain, creatureBlocking, deadCreatureBlocking, creature.teamID);
			PFPath path = PFSolverDijkstra.Pathfind (query);

			pathCacheCreatureBlock[targetTile] = path;

			return path;
		}
		else
		{
			if (pathCacheNoBlock.ContainsKey(targetTile))
			{
				return pathCacheNoBlock[targetTile];
			}

			PathQuery query = new PathQuery (GameSession.instance.currentBoard, creature.currentTile, targetTile, properties.movementTerrain, creatureBlocking, deadCreatureBlocking, creature.teamID);
			PFPath path = PFSolverDijkstra.Pathfind (query);
			
			pathCacheNoBlock[targetTile] = path;

			return path;
		}
	}

	public void ClearPathCache ()
	{
		pathCacheCreatureBlock.Clear();
		pathCacheNoBlock.Clear();
	}

	/// <summary>
	/// The creature parameter hides the field; range, the centre tile and occupancy checks all use
	/// the passed creature. A candidate tile is skipped if it is a door, a prop, occupied by
	/// another creature, or outside the walkable mask. The method returns true as soon as one
	/// candidate both lets the ability hit and is reachable by a creature-blocking path.
	/// </summary>
	public bool CanAttack (Creature creature, int abilityIndex)
	{
		List<Tile> tiles = GameSession.instance.currentBoard.GetTilesInRadius (creature.currentTile.position, creature.GetStatValue(StatType.Range, false), false);
		bool canAttack = false;

		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].type == TileType.Door || (tiles[i].type & properties.movementTerrain) == 0 ||
			(tiles[i].occupier != null && tiles[i].occupier != creature) || 
			tiles[i].isProp)
			{
				continue;
			}
			if (abilities[abilityIndex].useLocation)
			{
				if (abilities[abilityIndex].CanHit (tiles[i], creature.currentTile, creature.GetStatValue(StatType.Range, false)) && GetPath (tiles[i]) != null)
					canAttack = true;
			}
			else
			{
				// For direction-based abilities, the direction from the candidate tile toward the
				// creature is taken, and each direction returned by GetAdjacentDirections for it
				// is tried.
				List<Direction> directions = Tile.GetAdjacentDirections(Tile.RotationToDirection(Tile.GetRotation(tiles[i].position, creature.currentTile.position)));
				
				for (int j = 0; j < directions.Count; j++)
				{
					if (abilities[abilityIndex].CanHit (tiles[i], creature.currentTile, creature.GetStatValue(StatType.Range, false), directions[j]) && GetPath (tiles[i]) != null)
					{
						canAttack = true;	
					}

					if (canAttack)
					{
						break;
					}
				}
			}

			if (canAttack)
			{
				break;
			}
		}

		return canAttack;
	}

	private void OnDrawGizmos ()
	{
		
		// The target marker is drawn only on the Debug platform.
		if (!PlatformManager.IsUsingPlatform (PlatformManager.Platform.Debug))
		{
			return;
		}
		
		if (currentTargetCreature != null)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(currentTargetCreature.transform.position, 1);
		}
	}
}
