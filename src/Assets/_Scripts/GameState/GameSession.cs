/*
 * Runs one game from its first floor to game over. Start generates a board for the difficulty's
 * starting floor, spawns enemies and the connected players, and gives each player revives based on
 * the player count. It then raises the start events and gives the first turn to allCreatures[0].
 * Turn order is the allCreatures list indexed by turn, and AdvanceTurn walks it while raising
 * events that other components subscribe to. AdvanceSession bumps level, and ResetSession clears
 * and regenerates the board and moves surviving players back. Player deaths update dontRespawn and
 * trigger the game-over check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class GameSession : MonoBehaviour 
{
	public static GameSession instance;

	[Header("--- BOARD GENERATION ---")]
	public Board currentBoard;
	// fields
	public BoardGenerator boardGenerator;
	public BoardStyler boardStyler;
	[Space(10)]
	public BoardSpawner boardSpawner;
	public PropSpawner propSpawner;
	public LightSpawner lightSpawner;
	public ChestSpawner chestSpawner;
	public EnemySpawner enemySpawner;
	[Space(10)]
	public VertexBaker vertexBaker;

	[Header("--- GAME INFO ---")]
	public int level = 0;
	public int turn = 0;
	public bool sessionActive;
	public bool gameOver;

	[Header("--- CREATURE INFO ---")]
	public GameObject playerPrefab;
	public Transform playersParent;
	public List<MaterialSet> playerMaterialSets;
	public Color[] virusColors;
	[Space(10)]
	public List<Creature> allCreatures;
	public List<CreatureTeam> creatureTeams;
	[Space(10)]
	public int[] difficultyStartingFloors = { 0, 2, 5 };
	[Space(10)]
	public bool[] dontRespawn = new bool[4];

	[Header("--- MINIMAP ---")]
	public Minimap minimap;

	[Header("--- SOUND ---")]
	public Jukebox jukebox;
	public Sound ambienceSource;
	public Sound elevatorSource;
	public Sound elevatorEnd;
	public AudioClip elevatorEndClip;
	public Sound gameManagerSource;
	public Sound voGameplaySource;
	public Sound voIntroSource;
	public Sound voTauntSource;

	private Player[] _players;

	[Header("-- STARTING STATS --")]
	public PlayerStats[] playerStartingStats;

	[Header("~ DEBUG ~")]
	public DebugUIManager uiManager;

	public event ActionHandler DestroySession;
	public delegate void ActionHandler();
	public event CreaturePairHandler AdvancedTurn;
	public delegate void CreaturePairHandler(Creature creatureOne, Creature creatureTwo);

	public event CreatureHandler StartTurn;
	public event CreatureHandler EndTurn;
	public delegate void CreatureHandler(Creature creature);
	public event CreatureHandler StartAction;
	public event CreatureHandler ActionComplete;
	public event ActionHandler StartGame;
	public event ActionHandler StartSession;
	public event ActionHandler EndSession;
	public event ActionHandler EndGame;
	public event ActionHandler OnGameReset;
	public event ActionHandler MainMenuReload;

	public Creature turnCreature
	{ get { return allCreatures.Count > 0 ? allCreatures[turn] : null; } set { if (allCreatures.Count > 0) { turn = allCreatures.IndexOf (value); } } }
	public Player[] players{ get { return _players; } }

	private void RaiseDestroySession()
	{
		if (DestroySession != null) DestroySession();
	}
	private void RaiseAdvancedTurn(Creature previousCreature, Creature nextCreature)
	{
		if(AdvancedTurn != null) AdvancedTurn(previousCreature, nextCreature);
	}
	/// <summary>
	/// The turn-start cue plays only when the creature is on the Players team, and only if
	/// StartTurn has subscribers.
	/// </summary>
	public void RaiseStartTurn(Creature nextCreature)
	{
		if (StartTurn != null)
		{
			List<Creature> playerCreatures = GetCreatureTeam("Players");
			if (playerCreatures.Contains(nextCreature))
			{
				gameManagerSource.Play(gameManagerSource.audioClips[0], -1);
			}
			StartTurn(nextCreature);
		}
	}
	public void RaiseEndTurn(Creature lastCreature)
	{
		if (EndTurn != null) EndTurn(lastCreature);
	}
	public void RaiseStartAction(Creature turnCreature)
	{
		if (StartAction != null) StartAction(turnCreature);
	}
	public void RaiseActionComplete(Creature actingCreature)
	{
		if (ActionComplete != null) ActionComplete(actingCreature);
	}
	private void RaiseStartGame()
	{
		if(StartGame != null) StartGame();
	}
	/// <summary>
	/// The intro voice lines play only on level 0. Readiness is reset last so that each live player
	/// must ready up again for the next floor.
	/// </summary>
	public void RaiseStartSession()
	{
		sessionActive = true;

		if (StartSession != null) StartSession();

		jukebox.PlayNextTrack();
		ambienceSource.PlayLoop(ambienceSource.audioClips[0]);

		if (level == 0)
		{
			voIntroSource.PlayRandom(true);
		}
		else
		{
			voGameplaySource.PlayRandom(true);
		}

		ClearPlayersReady();
	}
	/// <summary>
	/// Every existing player slot earns one stat point per finished session.
	/// </summary>
	public void RaiseEndSession()
	{
		sessionActive = false;
		for (int p = 0; p < _players.Length; p++)
		{
			if (_players[p] != null)
			{
				_players[p].statPoints++;
			}
		}

		ambienceSource.StopLoop();

		if (EndSession != null) EndSession();
	}
	/// <summary>
	/// The game-over audio coroutine starts only when EndGame has subscribers.
	/// </summary>
	public void RaiseEndGame()
	{
		if (EndGame != null)
		{
			StartCoroutine(PlayGameOverAudio());
			EndGame();
		}
	}
	public void RaiseOnGameReset()
	{
		if (OnGameReset != null) OnGameReset();
	}
	private void RaiseMainMenuReload()
	{
		if (MainMenuReload != null) MainMenuReload();
	}

	/// <summary>
	/// Debug context-menu action that drops a green sphere on each occupied tile, each destroyed
	/// after one second.
	/// </summary>
	[ContextMenu("check occupied")]
	public void CheckOccupied()
	{
		foreach (TileColumn tileColumn in currentBoard.allTiles)
		{
			for(int t = 0; t < tileColumn.tiles.Count; t++)
			{
				if (tileColumn.tiles[t].occupier != null)
				{
					GameObject dot = GameObject.CreatePrimitive(PrimitiveType.Sphere);
					dot.transform.localScale = Vector3.one * 0.5f;
					dot.transform.position = tileColumn.tiles[t].GetWorldPosition();
					dot.GetComponent<Renderer>().material.color = Color.green;
					Destroy(dot, 1);
				}
			}
		}
	}

	private void Awake()
	{
		sessionActive = false;
		instance = this;
		// Both arrays are sized to maxPlayers and indexed by player number.
		_players = new Player[PlayerConnectionManager.instance.maxPlayers];
		playersReadyForNextSession = new bool[PlayerConnectionManager.instance.maxPlayers];
	}
	private void OnDestroy()
	{
		RaiseDestroySession ();
		instance = null;
	}

	public List<Creature> GetCreatureTeam(string teamID)
	{
		return creatureTeams.Find(t => t.teamID == teamID).creatures;
	}

	private void Start()
	{
		StartCoroutine(StartGameRoutine());
	}
	private IEnumerator StartGameRoutine()
	{
		// setup quality and difficulty
		GameOptions.instance.SetQuality(GameOptions.instance.currentQualitySetting);
		int difficultySetting = GameOptions.instance.currentDifficultySetting;
		int startingLevel = difficultyStartingFloors[difficultySetting];
		this.level = startingLevel;

		// generate the board and initialize enemies
		IEnumerator initializationRoutine = InitializeBoard(startingLevel);
		// Enemies are spawned inside InitializeBoard, so it must finish before InitializeEnemies
		// reads the Enemies team.
		yield return StartCoroutine(initializationRoutine);
		InitializeEnemies();

		// add players
		for (int p = 0; p < PlayerConnectionManager.instance.maxPlayers; p++)
		{
			if (PlayerConnectionManager.instance.GetConnectionFromPlayerNumber(p) != null)
			{
				// playerStartingStats is indexed by player number, so it needs an entry for every
				// slot that can connect.
				AddPlayer(p, playerStartingStats[p].stats);
			}
		}

		// determine player revives and batteries
		int numPlayers = 0;
		for( int p = 0; p < 4; p++)
		{
			if (_players[p] != null)
			{
				numPlayers++;
			}
		}
		for (int p = 0; p < 4; p++)
		{
			if (_players[p] != null)
			{
				if (numPlayers == 1)
				{
					_players[p].revives = 2;
					_players[p].creature.ResetBatteries();
				}
				else if (numPlayers == 2)
				{
					_players[p].revives = 1;
					_players[p].creature.ResetBatteries();
				}
				else
				{
					_players[p].revives = 0;
					_players[p].creature.ResetBatteries();
				}
			}
		}

		// initialize the player queue order
		if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole))
		{
			AirConsoleManager.instance.InitializeSession();
			yield return null;
		}

		// Turn is reset before the start events so that handlers see allCreatures[0] as the turn
		// creature.
		turn = 0;

		// other setup mechanics
		InGameDisconnectManager.instance.InitializeSession();
		RaiseStartGame();
		RaiseStartSession();
		ResetPlayerDamage();

		// AddPlayer inserts players ahead of the first creature from another team. When only
		// enemies were listed, allCreatures[0] is therefore the lowest-numbered player.
		allCreatures[0].StartTurn();
		RaiseAdvancedTurn(null, allCreatures[0]);

		// camera snap
		for(int p = 0; p < players.Length; p++)
		{
			if(players[p] != null)
			{
				GameCamera.instance.SnapTo(players[p].creature.currentTile.GetWorldPosition());
				break;
			}
		}

		yield return StartCoroutine(PlayStartingElevatorAnimation(true));
		// RaiseStartSession already set this; it is set again once the elevator animation ends.
		sessionActive = true;
	}
	/// <summary>
	/// For four seconds, each frame pins every player's height to the elevator's heightObject, then
	/// drops them to y = 0. On the first load only, the player queue is initialized once after 2.5
	/// seconds.
	/// </summary>
	public IEnumerator PlayStartingElevatorAnimation(bool firstLoad = false)
	{
		bool playerQueueLoaded = false;
		boardSpawner.startingElevatorObject.GetComponent<ElevatorRoom>().SetFloorText(level+1);
		float timer = 0;
		while (timer < 4)
		{
			timer += Time.deltaTime;
			for (int p = 0; p < players.Length; p++)
			{
				if (players[p] != null)
				{
					Vector3 tempPos = players[p].transform.position;
					tempPos.y = boardSpawner.startingElevatorObject.GetComponent<ElevatorRoom>().heightObject.position.y;
					players[p].transform.position = tempPos;
				}
			}
			if (firstLoad && timer > 2.5f && !playerQueueLoaded)
			{
				PlayerQueueManager.instance.InitializeSession();
				playerQueueLoaded = true;
			}
			yield return null;
		}
		for (int p = 0; p < players.Length; p++)
		{
			if (players[p] != null)
			{
				Vector3 tempPos = players[p].transform.position;
				tempPos.y = 0;
				players[p].transform.position = tempPos;
			}
		}
	}

	private void Update()
	{
		// On the Debug platform, pressing A skips straight to the next floor.
		if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.Debug) && Input.GetKeyDown(KeyCode.A))
		{
			AdvanceSession();
		}
	}

	public void ReloadMainMenu()
	{
		GameOptions.instance.SetDifficulty(0);
		RaiseMainMenuReload();
		SceneManager.LoadScene("MainMenu");
	}
	/// <summary>
	/// Death handlers are unsubscribed before the Initialization scene reloads.
	/// </summary>
	public void ResetGame()
	{
		for (int p = 0; p < players.Length; p++)
		{
			if (players[p] != null)
			{
				players[p].creature.CreatureDeath -= OnCreatureDeath;
			}
		}
		gameOver = false;
		RaiseOnGameReset();
		SceneManager.LoadScene("Initialization");
	}

	public void AdvanceSession()
	{
		jukebox.StopCurrentTrack(2.5f);
		// Level is incremented before ResetSession so that board generation and enemy levels use
		// the new floor.
		level++;
		StartCoroutine(ResetSession());
	}
	public IEnumerator ResetSession()
	{
		
		// reset some stuff at the end of the previous session
		ClearBoard();
		ClearEnemies();
		ExplosiveBarrelManager.instance.ClearBarrels();

		currentBoard.ResetBoard();

		// generate the new board
		IEnumerator initializeRoutine = InitializeBoard(level);
		yield return StartCoroutine(initializeRoutine);

		InitializeEnemies();

		FogOfWar.instance.ResetAllTiles();
		FogOfWarMesh.instance.Initialize();

		// initialize the first room
		Room tempRoom = null;
		// Every room in the first room group is revealed in both fog systems and marked
		// discovered.
		for (int r = 0; r < currentBoard.roomGroups[0].rooms.Count; r++)
		{
			tempRoom = currentBoard.roomGroups[0].rooms[r];
			FogOfWar.instance.RevealRoom(tempRoom);
			FogOfWarMesh.instance.RevealRoom(tempRoom.roomIndex, true);
			tempRoom.SetDiscovered(true, true);
		}

		// move the players back
		for (int p = 0; p < players.Length; p++)
		{
			if (players[p] != null)
			{
				// A permadead player is taken out of the turn order, destroyed and nulled, so
				// later loops skip the slot.
				if (dontRespawn[p])
				{
					allCreatures.Remove(players[p].creature);
					Destroy(players[p].gameObject);
					players[p] = null;
				}
				else
				{
					players[p].creature.TeleportTo(GetStartingTile(p));
					players[p].creature.InitializeCreature();
					players[p].creature.Revive(false);
					players[p].creature.StartCoroutine(players[p].creature.RotateToDirectionRoutine(Direction.North, 0f));
					// Raises batteries to at least the maximum, keeping any surplus.
					players[p].creature.currentBatteries = Mathf.Max(players[p].creature.currentBatteries, players[p].creature.maxBatteries);
					// Cooldowns are removed from the end so the remaining indices stay valid.
					for (int c = players[p].creature.cooldowns.Count - 1; c >= 0; c--)
					{
						players[p].creature.RemoveCooldown(c);
					}
				}
			}
		}

		int numPlayers = 0;
		for (int p = 0; p < 4; p++)
		{
			if (_players[p] != null)
			{
				numPlayers++;
			}
		}
		for (int p = 0; p < 4; p++)
		{
			if (_players[p] != null)
			{
				_players[p].creature.ResetBatteries();
			}
		}

		RaiseStartSession();
		ResetPlayerDamage ();

		turn = 0;
		allCreatures[0].StartTurn();
		RaiseAdvancedTurn(null, allCreatures[0]);

		// camera snap
		for (int p = 0; p < players.Length; p++)
		{
			if (players[p] != null)
			{
				GameCamera.instance.SnapTo(players[p].creature.currentTile.GetWorldPosition());
				break;
			}
		}

		yield return StartCoroutine(PlayStartingElevatorAnimation());
		// RaiseStartSession cleared readiness already; it is cleared again after the elevator ride
		// ends.
		ClearPlayersReady();
	}
	
	/// <summary>
	/// Subscribed to each player's CreatureDeath in AddPlayer.
	/// </summary>
	public void OnCreatureDeath(Creature creature, bool permadeath)
	{
		if (permadeath)
		{
			dontRespawn[creature.playerIndex] = true;
		}
		CheckGameOver();
	}
	/// <summary>
	/// A game over happens only if every remaining player (non-null and not permadead) is dead with
	/// no revives. With two players, one dead with 0 revives and one alive, isDead becomes false.
	/// If every slot is empty or permadead, isDead stays true.
	/// </summary>
	private void CheckGameOver()
	{
		bool isDead = true;
		for (int p = 0; p < players.Length; p++)
		{
			if (players[p] != null && !dontRespawn[p])
			{
				if (!players[p].creature.dead || players[p].revives > 0)
				{
					isDead = false;
				}
			}
		}
		if (isDead)
		{
			GameOver();
		}
	}
	public void GameOver()
	{
		gameOver = true;
		RaiseEndGame();
	}
	/// <summary>
	/// Fades the music, waits 1.5 seconds, plays a taunt and waits for it to finish. It then loops
	/// the second manager clip and waits while it plays.
	/// </summary>
	private IEnumerator PlayGameOverAudio()
	{
		yield return jukebox.sound.StartCoroutine(jukebox.sound.FadeVolume(0.4f, 0, false));
		yield return new WaitForSeconds(1.5f);
		voTauntSource.PlayRandom(false);
		yield return null;
		while (voTauntSource.audioSource.isPlaying)
		{
			yield return null;
		}
		gameManagerSource.PlayLoop(gameManagerSource.audioClips[1]);
		yield return null;
		while (gameManagerSource.audioSource.isPlaying)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Empty and permadead slots are set true by ClearPlayersReady, so CheckPlayersReady waits only
	/// on live players.
	/// </summary>
	public bool[] playersReadyForNextSession;

	public void ClearPlayersReady()
	{
		for (int i = 0; i < playersReadyForNextSession.Length; i++)
		{
			if (_players[i] == null || dontRespawn[i])
			{
				playersReadyForNextSession[i] = true;
			}
			else
			{
				playersReadyForNextSession[i] = false;
			}
		}
	}
	/// <summary>
	/// Returns true only when every slot is ready.
	/// </summary>
	public bool CheckPlayersReady()
	{
		for (int i = 0; i < playersReadyForNextSession.Length; i++)
		{
			if (!playersReadyForNextSession[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Runs the generation steps in a fixed order, updating the loading text and pausing 0.05
	/// seconds between them. LoadingTimer runs alongside, and the load is padded to at least 8
	/// seconds.
	/// </summary>
	public IEnumerator InitializeBoard(int level = 0)
	{
		IEnumerator timer = LoadingTimer();
		StartCoroutine(timer);

		LoadingScreen.instance.Show();
		
		// generate and style the board
		LoadingScreen.instance.ChangeText("Generating board...");
		boardGenerator.GenerateBoard(level);
		yield return new WaitForSeconds(0.05f);
		LoadingScreen.instance.ChangeText("Styling board...");
		boardStyler.StyleBoard();
		yield return new WaitForSeconds(0.05f);

		// spawn the board and lights
		LoadingScreen.instance.ChangeText("Spawning board...");
		boardSpawner.SpawnBoard();
		yield return new WaitForSeconds(0.05f);
		LoadingScreen.instance.ChangeText("Spawning chests...");
		chestSpawner.SpawnChests();
		yield return new WaitForSeconds(0.05f);
		LoadingScreen.instance.ChangeText("Spawning lights...");
		lightSpawner.SpawnLights();
		yield return new WaitForSeconds(0.05f);

		LoadingScreen.instance.ChangeText("Generating props..");
		IEnumerator generatePropsRoutine = propSpawner.GenerateProps();
		yield return propSpawner.StartCoroutine(generatePropsRoutine);

		yield return new WaitForSeconds(0.05f);

		LoadingScreen.instance.ChangeText("Baking lights  0%");
		yield return new WaitForSeconds(0.05f);
		// bake the lights
		
		for (int r = 0; r < currentBoard.roomGroups.Count; r++)
		{
			VertexBakingGroup group = currentBoard.roomGroups[r].groupObject.GetComponent<VertexBakingGroup>();
			group.ResetMeshes();
			vertexBaker.bakingGroups.Add(group);
		}
		vertexBaker.SetNumOperations();

		for(int r = 0; r < currentBoard.roomGroups.Count; r++)
		{
			VertexBakingGroup group = currentBoard.roomGroups[r].groupObject.GetComponent<VertexBakingGroup>();
			IEnumerator bakeRoutine = group.BakeGroup();
			yield return StartCoroutine(bakeRoutine);
			yield return null;
			yield return null;
		}

		yield return new WaitForSeconds(0.05f);
		LoadingScreen.instance.ChangeText("Spawning enemies...");
		// spawn the enemies
		enemySpawner.SpawnEnemies();
		yield return new WaitForSeconds(0.05f);

		LoadingScreen.instance.ChangeText("Creating fog of war...");
		// fog of war mesh
		FogOfWarMesh.instance.Initialize();

		// initialize room discovery
		for (int r = 0; r < currentBoard.rooms.Count; r++)
		{
			Room room = currentBoard.rooms[r];
			room.roomIndex = r;
			room.SetDiscovered(false, false);
		}
		currentBoard.rooms[0].SetDiscovered(true, true);

		yield return null;

		LoadingScreen.instance.ChangeText("Finalizing...");
		// stop timer
		StopCoroutine(timer);
		// For example, a build that took 5.2 seconds waits another 2.8.
		if(loadingTimer < 8)
		{
			yield return new WaitForSeconds(8 - loadingTimer);
		}

		boardSpawner.startingElevatorObject.GetComponent<ElevatorRoom>().PlayIntro();
		yield return null;

		LoadingScreen.instance.Hide();
	}
	private float loadingTimer;
	/// <summary>
	/// Loops forever adding frame time; InitializeBoard stops it with StopCoroutine.
	/// </summary>
	private IEnumerator LoadingTimer()
	{
		loadingTimer = 0;
		while (true)
		{
			loadingTimer += Time.deltaTime;
			yield return null;
		}
	}
	public void ClearBoard()
	{
		// Destroys every child object of the board.
		foreach (Transform child in currentBoard.transform)
		{
			Destroy(child.gameObject);
		}
	}

	public void InitializeEnemies()
	{
		List<Creature> enemyCreatures = GetCreatureTeam("Enemies");
		for (int i = 0; i < enemyCreatures.Count; i++)
		{
			Creature enemyCreature = enemyCreatures[i];
			// The enemy level is set before InitializeCreature. Enemies are appended, so they come
			// after the players in turn order.
			enemyCreature.GetComponent<AI>().SetEnemyLevel(level);
			enemyCreature.InitializeCreature();
			allCreatures.Add(enemyCreature);
		}
	}
	public void ClearEnemies()
	{
		List<Creature> enemyCreatures = GetCreatureTeam("Enemies");
		Creature enemyCreature = null;
		// Walks the list backwards, then replaces the Enemies team list with a new empty list.
		for (int i = enemyCreatures.Count - 1; i >= 0; i--)
		{
			enemyCreature = enemyCreatures[i];
			allCreatures.Remove(enemyCreature);
			Destroy(enemyCreature.gameObject);
		}
		creatureTeams.Find(t => t.teamID == "Enemies").creatures = new List<Creature>();
	}
	
	private void ResetPlayerDamage()
	{
		for(int p = 0; p < players.Length; p++)
		{
			if (players[p] != null)
			{
				players[p].creature.totalDamageDone = 0;
			}
		}
	}

	/// <summary>
	/// Offsets from the first room's min corner are: player 0 (1,2), player 1 (2,2), player 2 (1,1)
	/// as the default, and player 3 (2,1). min.y is used as the second tile coordinate.
	/// </summary>
	public Tile GetStartingTile(int playerNum)
	{
		Room courtyard = currentBoard.rooms[0];

		int x = 1;
		int z = 1;

		if (playerNum == 0)
		{
			z = 2;
		}
		else if (playerNum == 1)
		{
			x = 2;
			z = 2;
		}
		else if (playerNum == 3)
		{
			x = 2;
		}

		return courtyard[courtyard.min.x + x, courtyard.min.y + z];
	}
	public void AddPlayer(int playerNum, Stat[] stats = null, Tile tile = null)
	{
		if (tile == null)
		{
			tile = GetStartingTile(playerNum);
		}

		GameObject newPlayerObject = Instantiate(playerPrefab, tile.GetWorldPosition(), Quaternion.identity);
		newPlayerObject.transform.parent = playersParent;
		Creature newCreature = newPlayerObject.GetComponent<Creature>();
		MaterialAssigner assigner = newPlayerObject.GetComponent<MaterialAssigner>();

		_players[playerNum] = newCreature.GetComponent<Player>();
		newCreature.TeleportTo(tile);
		if(stats != null)
		{
			newCreature.stats = stats;
		}
		newCreature.numStatsIncreased = level;
		newCreature.InitializeCreature();

		// Inserts before the first creature from another team, keeping teammates together. For
		// example, [P0, E1, E2] plus P1 becomes [P0, P1, E1, E2].
		bool insertedAtIndex = false;
		for (int i = 0; i < allCreatures.Count; i++)
		{
			if (allCreatures[i].teamID != newCreature.teamID)
			{
				allCreatures.Insert(i, newCreature);
				insertedAtIndex = true;
				break;
			}
		}
		if (!insertedAtIndex)
		{
			allCreatures.Add(newCreature);
		}

		// The starting gun depends on the slot: pistol, sniper, shotgun, then grenade launcher,
		// each built for the difficulty's starting floor.
		if (playerNum == 0)
		{
			_players[playerNum].creature.creatureGun.currentGunItem.gun.SetBlankGun(Gun.GunType.Pistol, difficultyStartingFloors[GameOptions.instance.currentDifficultySetting]);
		}
		else if (playerNum == 1)
		{
			_players[playerNum].creature.creatureGun.currentGunItem.gun.SetBlankGun(Gun.GunType.Sniper, difficultyStartingFloors[GameOptions.instance.currentDifficultySetting]);
		}
		else if (playerNum == 2)
		{
			_players[playerNum].creature.creatureGun.currentGunItem.gun.SetBlankGun(Gun.GunType.Shotgun, difficultyStartingFloors[GameOptions.instance.currentDifficultySetting]);
		}
		else if (playerNum == 3)
		{
			_players[playerNum].creature.creatureGun.currentGunItem.gun.SetBlankGun(Gun.GunType.GrenadeLauncher, difficultyStartingFloors[GameOptions.instance.currentDifficultySetting]);
		}
		_players[playerNum].creature.creatureGun.EquipGun(_players[playerNum].creature.creatureGun.currentGunItem, false, false);

		_players[playerNum].SetModels(playerNum);

		newCreature.CreatureDeath += OnCreatureDeath;
		newCreature.playerIndex = playerNum;
		// Both colors are cast straight from the player number.
		newCreature.color = (CreatureColor)playerNum;
		newCreature.damageColor = (CreatureColor)playerNum;
		newCreature.mm_Icon.material.SetColor("_Color", virusColors[playerNum]);

		List<Creature> playerCreatures = GetCreatureTeam("Players");
		playerCreatures.Add(newCreature);

		assigner.AssignMaterials(playerMaterialSets[playerNum]);
	}
	
	/// <summary>
	/// Ends the current turn only if that creature is aggroed, then steps turn with wraparound. It
	/// starts a creature that is aggroed and alive. When no player is alive but revives remain, it
	/// also starts a player who is not permadead and has revives. Otherwise it recurses, and
	/// dontDie caps this at 1000 steps, after which it returns without starting a turn. With [P0,
	/// E0, E1] at turn 0, E0 unaggroed and E1 aggroed, it skips to turn 2.
	/// </summary>
	public void AdvanceTurn(Creature previousCreature = null, int dontDie = 0)
	{
		if (previousCreature == null)
		{
			previousCreature = turnCreature;
		}
		if (dontDie >= 1000)
		{
			return;
		}
		if (turnCreature != null && turnCreature.aggroed)
		{
			turnCreature.EndTurn();
			RaiseEndTurn(turnCreature);
		}

		turn++;

		if (turn >= allCreatures.Count)
		{
			turn = 0;
		}

		if ((turnCreature.aggroed && !turnCreature.dead) ||
			(NoPlayersLeftButRevives() && turnCreature.playerIndex >= 0 && !dontRespawn[turnCreature.playerIndex] &&
			turnCreature.GetComponent<Player>() && turnCreature.GetComponent<Player>().revives > 0))
		{
			turnCreature.StartTurn();
			RaiseAdvancedTurn(previousCreature, turnCreature);
		}
		else
		{
			AdvanceTurn(previousCreature, dontDie + 1);
		}
	}
	/// <summary>
	/// Jumps straight to targetTurn, with no EndTurn and no aggro or death check.
	/// </summary>
	public void AdvanceToTurn(int targetTurn, Creature previousCreature = null, int dontDie = 0)
	{
		if (previousCreature == null)
		{
			previousCreature = turnCreature;
		}
		if(dontDie >= 1000)
		{
			return;
		}

		AirConsoleManager.instance.AirConsoleDebugLog("Setting turn to: " + targetTurn, AirConsoleManager.DebugType.Log);

		this.turn = targetTurn;
		turnCreature.StartTurn();
		RaiseAdvancedTurn(previousCreature, turnCreature);
	}

	/// <summary>
	/// Returns true only when no existing player is alive and at least one player who is not
	/// permadead has revives. Any living player makes it false.
	/// </summary>
	public bool NoPlayersLeftButRevives()
	{
		bool aPlayerHasRevives = false;
		for(int p = 0; p < players.Length; p++)
		{
			if(players[p] != null)
			{
				if(players[p].revives > 0 && !dontRespawn[p])
				{
					aPlayerHasRevives = true;
				}
				if (!players[p].creature.dead)
				{
					aPlayerHasRevives = false;
					break;
				}
			}
		}
		return aPlayerHasRevives;
	}

	/// <summary>
	/// For a planned path, the last tile is the destination, and every enemy's potential aggro is
	/// cleared first. An enemy that already knows the creature is unaggroed if the destination is
	/// at least unaggroDistance away. Otherwise it is aggroed if any path tile in its room group,
	/// or a door into that group, lies within aggroDistance and it does not yet know the creature.
	/// Cloaked movers still land in the aggroed list but do not mark enemies as potentially
	/// aggroed. A null or empty path gives two empty lists.
	/// </summary>
	public void GetAggroedEnemies(List<Tile> tiles, Creature creature, out List<Creature> aggroedEnemies, out List<Creature> unaggroedEnemies)
	{
		aggroedEnemies = new List<Creature>();
		unaggroedEnemies = new List<Creature>();

		if(tiles == null || tiles.Count <= 0)
		{
			return;
		}

		List<Creature> enemies = GetCreatureTeam("Enemies");

		// final tile
		Tile movingToTile = tiles[tiles.Count - 1];

		for (int e = 0; e < enemies.Count; e++)
		{
			Creature enemy = enemies[e];
			AI enemyAI = enemy.GetComponent<AI>();
			enemyAI.ClearPotentialAggro();

			Room enemySourceRoom = enemy.currentTile.sourceRoom;
			RoomGroup enemyRoomGroup = enemySourceRoom.roomGroup;

			bool aggroed = false;
			bool unaggroed = false;

			if (enemyAI.knownPlayerCreatures.Contains(creature))
			{
				float distance = Vector3.Distance(movingToTile.GetWorldPosition(), enemy.transform.position);
				if (distance >= enemyAI.properties.unaggroDistance)
				{
					unaggroed = true;
					enemyAI.SetPotentiallyUnagggroed();
				}
			}
			if (!unaggroed)
			{
				for (int t = 0; t < tiles.Count; t++)
				{
					Tile tile = tiles[t];
					Room roomAtTile = tile.sourceRoom;
					if (roomAtTile != null)
					{
						RoomGroup groupAtTile = roomAtTile.roomGroup;
						float distance = -1;
						bool sameRoomGroup = false;
						if (groupAtTile == enemyRoomGroup)
						{
							sameRoomGroup = true;
						}
						else if (tile.type == TileType.Door)
						{
							if (enemyRoomGroup == (tile as Door).targetRoom.roomGroup || enemyRoomGroup == (tile as Door).sourceRoom.roomGroup)
							{
								sameRoomGroup = true;
							}
						}
						if (sameRoomGroup)
						{
							distance = Vector3.Distance(tile.GetWorldPosition(), enemy.transform.position);
							if (distance <= enemyAI.properties.aggroDistance)
							{
								if (!enemyAI.knownPlayerCreatures.Contains(creature))
								{
									aggroed = true;
									if (!creature.cloaked)
									{
										enemyAI.SetPotentiallyAggroed();
									}
								}
							}
						}
					}
				}
			}

			if (aggroed)
			{
				aggroedEnemies.Add(enemy);
			}
			if (unaggroed)
			{
				unaggroedEnemies.Add(enemy);
			}
		}
	}
	public void GetAggroesEnemies(Tile newTile, Creature creature, ref List<Creature> aggroesEnemies, ref List<Creature> unaggroesEnemies)
	{
		if(newTile == null)
		{
			return;
		}
	}

	/// <summary>
	/// Applies the lists built by GetAggroedEnemies. Aggroed enemies learn the creature and become
	/// aggroed. Unaggroed enemies forget it, and their potential aggro is cleared once
	/// knownEnemyCreatures is empty.
	/// </summary>
	public void AggroAndUnaggroEnemies(Creature creature, List<Creature> aggroedEnemies, List<Creature> unaggroedEnemies)
	{
		for(int a = 0; a < aggroedEnemies.Count; a++)
		{
			Creature aggroedEnemy = aggroedEnemies[a];
			AI enemyAI = aggroedEnemy.GetComponent<AI>();
			enemyAI.AddKnownPlayer(creature);
			aggroedEnemy.aggroed = true;
			enemyAI.ClearPotentialAggro();
		}

		for (int u = 0; u < unaggroedEnemies.Count; u++)
		{
			Creature unaggroedEnemy = unaggroedEnemies[u];
			AI enemyAI = unaggroedEnemy.GetComponent<AI>();
			enemyAI.RemoveKnownPlayer(creature);
			if (enemyAI.knownEnemyCreatures.Count <= 0)
			{
				enemyAI.ClearPotentialAggro();
			}
		}
	}
}
