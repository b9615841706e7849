/*
 * Builds the LevelGen scene's world in code, one object at a time. Build calls DebugTools before
 * it creates the Board and GameSession, then fills the session's fields: styler, generator,
 * spawners, baker, player prefab and materials, teams, starting stats and sounds. After that it
 * calls Managers and then LevelGenUI.Build. Visible objects come from small helpers: Piece makes a
 * root prefab and Model makes a child, each with a quad mesh and a blank material. InfectableProp,
 * PropPrefab and Elevator are built on these, and Stats turns a plain int array into Stat entries
 * by position.
 */
using System.Collections.Generic;
using UnityEngine;

// The "LevelGen" scene's world: the game session, the board and its spawners with their prefabs, the managers.
// The game data (abilities, effects, creatures, items) is in LevelGenData.cs; the UI in LevelGenUI.cs.
public static partial class LevelGenScene
{
    /// <summary>
    /// Four player colours in slot order (red, blue, green, yellow) plus white. The session and
    /// ParticleTinter each get a full clone. GunManager takes only entries 0 to 3, and the
    /// teleporter glow uses entry 2.
    /// </summary>
    static readonly Color[] colors = { new Color(1f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 1f), new Color(0.2f, 1f, 0.3f), new Color(1f, 0.9f, 0.2f), Color.white };
    /// <summary>
    /// Stats gives the value at index i the StatType cast from i, so this order has to match the
    /// StatType enum. Every player slot builds its own Stat array from these numbers.
    /// </summary>
    static readonly int[] playerStats = { 10, 2, 1, 5, 4, 2 };   // HP, GunPower, AbilityPower, Range, Speed, Actions

    /// <summary>
    /// Order matters here: every spawner is handed the Board made below, BoardSpawner needs the
    /// styler, and the UI is built only after the managers.
    /// </summary>
    public static void Build()
    {
        healthUIPrefab = HealthUIPrefab();
        // before the session: its baker wakes first, so the game's baker is VertexBaker.instance, and its bake
        // at Start comes before "Generating board..."
        DebugTools();
        // The Board is made before the session so that the session, styler, generator, spawners
        // and fog mesh all hold this one instance.
        Board board = new GameObject("Board").AddComponent<Board>();
        GameSession session = new GameObject("GameSession").AddComponent<GameSession>();
        session.currentBoard = board;

        // The styler sits on the session's own GameObject. Its seven wall, pit and floor prefabs
        // are Piece quads named after each piece.
        BoardStyler styler = session.gameObject.AddComponent<BoardStyler>();
        styler.board = board;
        styler.wallStraightPrefab = Piece("WallStraight");
        styler.wallCornerOutPrefab = Piece("WallCornerOut");
        styler.wallCornerInPrefab = Piece("WallCornerIn");
        styler.pitStraightPrefab = Piece("PitStraight");
        styler.pitCornerOutPrefab = Piece("PitCornerOut");
        styler.pitCornerInPrefab = Piece("PitCornerIn");
        styler.defaultFloorPrefab = Piece("Floor");
        session.boardStyler = styler;
        session.boardGenerator = session.gameObject.AddComponent<BoardGenerator>();
        session.boardGenerator.board = board;
        // BoardSpawner is given the styler built just above, so the styler has to exist first.
        session.boardSpawner = BoardSpawner(board, styler);
        session.propSpawner = PropSpawner(board);
        session.lightSpawner = session.gameObject.AddComponent<LightSpawner>();
        session.chestSpawner = new GameObject("ChestSpawner").AddComponent<ChestSpawner>();
        session.chestSpawner.board = board;
        // Starts with an empty chest list.
        session.chestSpawner.chests = new List<ItemCache>();
        session.chestSpawner.chestPrefab = Chest();
        session.enemySpawner = EnemySpawner();
        session.vertexBaker = new GameObject("VertexBaker").AddComponent<VertexBaker>();
        // Starts with no groups, unlike the DebugTools baker, which is given its test group
        // straight away.
        session.vertexBaker.bakingGroups = new List<VertexBakingGroup>();

        session.playerPrefab = PlayerPrefab();
        session.playersParent = new GameObject("Players").transform;
        session.playerMaterialSets = new List<MaterialSet>();
        // One material set per player slot, in the same red, blue, green, yellow order as colors.
        // Each set holds a single "Body" material.
        foreach (string setName in new string[] { "PlayerRed", "PlayerBlue", "PlayerGreen", "PlayerYellow" })
        {
            session.playerMaterialSets.Add(BodySet(setName));
        }
        // Color is a struct, so the clone is a full copy. Changes to session.virusColors reach
        // neither the static table nor the tinter's array.
        session.virusColors = (Color[])colors.Clone();
        session.allCreatures = new List<Creature>();
        // Two teams, "Players" and "Enemies", each with its own empty creature list.
        session.creatureTeams = new List<CreatureTeam>
        {
            new CreatureTeam { teamID = "Players", creatures = new List<Creature>() },
            new CreatureTeam { teamID = "Enemies", creatures = new List<Creature>() }
        };
        session.difficultyStartingFloors = new int[] { 0, 2, 5 };
        // Four slots. Stats is called once per slot, so no two PlayerStats share a Stat array.
        session.playerStartingStats = new PlayerStats[4];
        for (int i = 0; i < session.playerStartingStats.Length; i++)
        {
            session.playerStartingStats[i] = new PlayerStats { stats = Stats(playerStats) };
        }
        // Sounds writes into session fields, so it runs only after the session exists.
        Sounds(session);

        Managers(board);
        LevelGenUI.Build();
    }

    /// <summary>
    /// Every audio source is a child of one "Audio" object. The jukebox gets three clips built by
    /// GameScenes.SilentClip with the arguments 120, 150 and 180.
    /// </summary>
    static void Sounds(GameSession session)
    {
        GameObject audio = new GameObject("Audio");
        session.jukebox = audio.AddComponent<Jukebox>();
        session.jukebox.sound = GameScenes.Sound(audio, "Music", Sound.SoundType.Music);
        session.jukebox.tracks = new AudioClip[] { GameScenes.SilentClip(120f), GameScenes.SilentClip(150f), GameScenes.SilentClip(180f) };
        session.ambienceSource = GameScenes.Sound(audio, "Ambience", Sound.SoundType.SoundFX, 60f);
        session.elevatorEnd = GameScenes.Sound(audio, "ElevatorEnd", Sound.SoundType.SoundFX);
        session.elevatorEndClip = GameScenes.SilentClip(3f);
        session.gameManagerSource = GameScenes.Sound(audio, "GameManager", Sound.SoundType.SoundFX, 1f, 5f);
        session.voGameplaySource = GameScenes.Sound(audio, "VOGameplay", Sound.SoundType.Voiceover, 3f, 3f);
        session.voIntroSource = GameScenes.Sound(audio, "VOIntro", Sound.SoundType.Voiceover, 3f);
        session.voTauntSource = GameScenes.Sound(audio, "VOTaunt", Sound.SoundType.Voiceover, 3f, 3f);
    }

    /// <summary>
    /// All the manager components share one "Managers" GameObject. The ability light, tile
    /// outlines, creature mover, camera and fog each get their own object.
    /// </summary>
    static void Managers(Board board)
    {
        GameObject go = new GameObject("Managers");
        go.AddComponent<PlayerActionManager>();
        go.AddComponent<ExplosiveBarrelManager>();
        go.AddComponent<ItemCacheManager>();
        Abilities(go.AddComponent<AbilityManager>());
        Effects(go.AddComponent<EffectManager>());

        ParticleTinter tinter = go.AddComponent<ParticleTinter>();
        tinter.particleColors = (Color[])colors.Clone();

        GunManager guns = go.AddComponent<GunManager>();
        // Slot i is named after Gun.GunType cast from i, so slots 0 to 3 follow the first four
        // GunType values; for example, i = 0 gives the prefab named after GunType 0. The renderer
        // of each prefab is cached on it.
        guns.gunPrefabs = new GunObject[4];
        for (int i = 0; i < guns.gunPrefabs.Length; i++)
        {
            GameObject gun = GameScenes.Prefab(((Gun.GunType)i).ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(GunObject));
            guns.gunPrefabs[i] = gun.GetComponent<GunObject>();
            guns.gunPrefabs[i].meshRenderer = gun.GetComponent<MeshRenderer>();
        }
        // Gun colours are the first four player colours, without white. Emission starts as a
        // separate copy, so editing one array leaves the other unchanged.
        guns.AlbedoColor = new Color[] { colors[0], colors[1], colors[2], colors[3] };
        guns.emissionColor = (Color[])guns.AlbedoColor.Clone();

        CloakGlobalTexture cloak = go.AddComponent<CloakGlobalTexture>();
        cloak.texture = GameScenes.BlankTexture();

        AbilityLightManager lights = new GameObject("AbilityLight").AddComponent<AbilityLightManager>();
        // The manager positions its own transform, while the Light lives on a child and starts
        // disabled.
        lights.positioner = lights.transform;
        lights.theLight = GameScenes.Child(lights.gameObject, "Light", typeof(Light)).GetComponent<Light>();
        lights.theLight.enabled = false;

        TileOutlineManager outlines = new GameObject("TileOutlines").AddComponent<TileOutlineManager>();
        outlines.tileOutlinePrefab = Piece("TileOutline");
        outlines.rangeOutlinePrefab = Piece("RangeOutline");
        outlines.tileOutlines = new List<GameObject>();

        CreatureMover mover = new GameObject("CreatureMover").AddComponent<CreatureMover>();
        mover.tileList = new List<Tile>();
        mover.arrowObjects = new List<GameObject>();
        mover.arrowObjectPrefab = Piece("PathArrow");
        mover.starterMesh = GameScenes.QuadMesh();
        mover.starterLineMesh = GameScenes.QuadMesh();
        mover.arrowMesh = GameScenes.QuadMesh();
        mover.lineMesh = GameScenes.QuadMesh();
        mover.cornerMesh = GameScenes.QuadMesh();

        GameCamera gameCamera = new GameObject("CameraPivot").AddComponent<GameCamera>();
        gameCamera.pivot = gameCamera.transform;
        // The camera holds the mover built above, so the mover has to be created first.
        gameCamera.creatureMover = mover;

        FogOfWar fog = new GameObject("FogOfWar").AddComponent<FogOfWar>();
        fog.fogRenderer = Model(fog.gameObject, "FogPlane");
        fog.fogColor = Color.black;

        // The MeshFilter and MeshRenderer are added when the GameObject is created, so
        // GetComponent below finds them.
        FogOfWarMesh fogMesh = new GameObject("FogOfWarMesh", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<FogOfWarMesh>();
        fogMesh.board = board;
        fogMesh.meshFilter = fogMesh.GetComponent<MeshFilter>();
        fogMesh.roomFogPrefab = Piece("RoomFog");
        fogMesh.minimapRoomFogPrefab = Piece("MinimapRoomFog");
        fogMesh.minimapFogMesh = GameScenes.Child(fogMesh.gameObject, "MinimapFog", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
        fogMesh.minimapFogParent = new GameObject("MinimapFogs").transform;
        fogMesh.revealCurve = GameScenes.Linear();
    }

    /// <summary>
    /// Builds the spawner and its prefabs: a room with a light, a room baking group, a door, the
    /// starting elevator and the teleporter.
    /// </summary>
    static BoardSpawner BoardSpawner(Board board, BoardStyler styler)
    {
        BoardSpawner spawner = new GameObject("BoardSpawner").AddComponent<BoardSpawner>();
        spawner.board = board;
        spawner.boardStyler = styler;

        GameObject room = GameScenes.Prefab("Room", typeof(RoomObject));
        RoomObject roomObject = room.GetComponent<RoomObject>();
        roomObject.propParent = GameScenes.Child(room, "Props");
        roomObject.roomLight = GameScenes.Child(room, "Light", typeof(VertexLight)).GetComponent<VertexLight>();
        // The room light sits 2.5 units above the room origin and is a bluish white, with
        // intensity 1 and ambient 0.2.
        roomObject.roomLight.transform.localPosition = new Vector3(0, 2.5f, 0);
        roomObject.roomLight.color = new Color(0.9f, 0.9f, 1f);
        roomObject.roomLight.intensity = 1f;
        roomObject.roomLight.ambient = 0.2f;
        spawner.roomPrefab = room;

        GameObject group = GameScenes.Prefab("RoomGroup", typeof(VertexBakingGroup));
        VertexBakingGroup baking = group.GetComponent<VertexBakingGroup>();
        // Both lists hold only the group's root transform.
        baking.meshFilterTransforms = new List<Transform> { group.transform };
        baking.vertexLightTransforms = new List<Transform> { group.transform };
        spawner.roomGroupPrefab = group;

        GameObject door = GameScenes.Prefab("Door", typeof(DoorObject));
        DoorObject doorObject = door.GetComponent<DoorObject>();
        doorObject.frame = Model(door, "Frame").transform;
        doorObject.door1 = Model(door, "Door1").transform;
        doorObject.door2 = Model(door, "Door2").transform;
        doorObject.fogOfWar1 = Model(door, "Fog1").gameObject;
        doorObject.fogOfWar2 = Model(door, "Fog2").gameObject;
        doorObject.openCurve = GameScenes.Linear();
        doorObject.sound = GameScenes.Sound(door, "Sound", Sound.SoundType.SoundFX, 0.5f);
        spawner.doorPrefab = door;

        spawner.startingElevatorPrefab = Elevator("StartingElevator");
        // The hologram goes on the starting elevator's FloorHologram model, and its renderer is
        // the MeshRenderer that Model created.
        HologramAnimation hologram = Model(spawner.startingElevatorPrefab, "FloorHologram").gameObject.AddComponent<HologramAnimation>();
        hologram.hologramRenderer = hologram.GetComponent<MeshRenderer>();
        hologram.speed = 1f;

        // The teleporter is built with the same Elevator helper. Its Pad then gets a UV scroll of
        // (0, 0.5), which moves on one axis only, and a pulsing glow in colors[2].
        spawner.teleporterPrefab = Elevator("Teleporter");
        MeshRenderer pad = Model(spawner.teleporterPrefab, "Pad");
        UVScroll scroll = pad.gameObject.AddComponent<UVScroll>();
        scroll.theRenderer = pad;
        scroll.speed = new Vector2(0, 0.5f);
        LightObject glow = pad.gameObject.AddComponent<LightObject>();
        glow.intensity = 1f;
        glow.color = colors[2];
        glow.pulsing = true;
        glow.pulseLength = 2f;
        glow.pulseModifier = 0.5f;
        glow.pulseCurve = GameScenes.Linear();
        // The glow drives one child Light under the pad and the pad's own renderer as its surface.
        glow.lights = new Light[] { GameScenes.Child(pad.gameObject, "Light", typeof(Light)).GetComponent<Light>() };
        glow.surfaces = new Renderer[] { pad };
        return spawner;
    }

    /// <summary>
    /// Shared by the starting elevator and the teleporter: it sets the platform transform, the
    /// doors object and the floor text.
    /// </summary>
    static GameObject Elevator(string name)
    {
        GameObject go = GameScenes.Prefab(name, typeof(ElevatorRoom));
        ElevatorRoom elevator = go.GetComponent<ElevatorRoom>();
        elevator.heightObject = Model(go, "Platform").transform;
        elevator.doors = Model(go, "Doors").gameObject;
        elevator.floorText = GameScenes.Text(go, "FloorText");
        return go;
    }

    /// <summary>
    /// Makes one floor prop group and one wall prop group, plus the ground and wall infection
    /// lists.
    /// </summary>
    static PropSpawner PropSpawner(Board board)
    {
        PropSpawner spawner = new GameObject("PropSpawner").AddComponent<PropSpawner>();
        spawner.board = board;

        // The barrel and drone are built before the list so their extra components can be added.
        // The same objects then become the list entries.
        GameObject barrel = InfectableProp("Barrel");
        ExplosiveBarrel explosive = barrel.AddComponent<ExplosiveBarrel>();
        explosive.effectID = "ExplosionEffect";
        explosive.particleEffect = Particles(barrel, "Explosion");
        explosive.sound = GameScenes.Sound(barrel, "Sound", Sound.SoundType.SoundFX, 1f);

        GameObject drone = InfectableProp("Drone");
        RandomMovement2 hover = Model(drone, "Rotor").gameObject.AddComponent<RandomMovement2>();
        hover.maxPosition = new Vector3(0.1f, 0.2f, 0.1f);
        hover.positionSpeed = Vector3.one;
        hover.rotationSpeed = Vector3.one;

        // Crate has a rotation range of 10 and occupies (0, 0). Console passes 0, 0, 1, 0, so it
        // occupies (0, 0) and (1, 0).
        spawner.floorPropPrefabGroups = new List<PropPrefabGroup> { new PropPrefabGroup { propPrefabs = new List<PropPrefab>
        {
            PropPrefab(InfectableProp("Crate"), 10f, 0, 0),
            PropPrefab(barrel, 0f, 0, 0),
            PropPrefab(drone, 0f, 0, 0),
            PropPrefab(InfectableProp("Console"), 0f, 0, 0, 1, 0)
        } } };

        GameObject cable = InfectableProp("WallCable");
        RandomMovement sway = Model(cable, "Cable").gameObject.AddComponent<RandomMovement>();
        sway.rotZ.angle = 10f;
        sway.rotZ.interval = 1.5f;
        spawner.wallPropPrefabGroups = new List<PropPrefabGroup> { new PropPrefabGroup { propPrefabs = new List<PropPrefab>
        {
            PropPrefab(InfectableProp("WallPanel"), 0f), PropPrefab(cable, 0f)
        } } };

        // InfectionPool has a rotation range of 45 and occupies (0, 0). InfectionGrowth occupies
        // nothing.
        spawner.groundInfectionPrefabs = new List<PropPrefab> { PropPrefab(Piece("InfectionPool"), 45f, 0, 0) };
        spawner.wallInfectionPrefabs = new List<PropPrefab> { PropPrefab(Piece("InfectionGrowth"), 0f) };
        return spawner;
    }

    // A prop with its hidden infection (Prop.EnableInfection shows it)
    static GameObject InfectableProp(string name)
    {
        // Built on Piece, so the prop root has its own quad and material apart from the Infection
        // child.
        GameObject go = Piece(name);
        Prop prop = go.AddComponent<Prop>();
        prop.infectionObject = Model(go, "Infection").gameObject;
        prop.infectionObject.SetActive(false);
        return go;
    }

    // localPositions: pairs of x, y offsets of the tiles the prop blocks
    static PropPrefab PropPrefab(GameObject prefab, float randomRotation, params int[] localPositions)
    {
        // blockTiles is always true, and the name is copied from the prefab.
        PropPrefab prop = new PropPrefab { name = prefab.name, prefab = prefab, randomRotationRange = randomRotation, blockTiles = true };
        prop.localPositionsOccupied = new List<Vector2Int>();
        // Reads offsets in pairs; an odd last value is dropped. For example, (1, 0, 2) gives only
        // (1, 0), and no values give an empty list.
        for (int i = 0; i + 1 < localPositions.Length; i += 2)
        {
            prop.localPositionsOccupied.Add(new Vector2Int(localPositions[i], localPositions[i + 1]));
        }
        return prop;
    }

    /// <summary>
    /// Three regular enemies with threat levels 1, 2 and 3, plus a boss at threat level 10.
    /// </summary>
    static EnemySpawner EnemySpawner()
    {
        EnemySpawner spawner = new GameObject("EnemySpawner").AddComponent<EnemySpawner>();
        spawner.enemyParent = new GameObject("Enemies").transform;
        spawner.enemyPrefabs = new List<EnemyPrefab>
        {
            new EnemyPrefab { prefab = Crawler(), threatLevel = 1f },
            new EnemyPrefab { prefab = Gunner(), threatLevel = 2f },
            new EnemyPrefab { prefab = Brute(), threatLevel = 3f }
        };
        spawner.bossPrefab = new EnemyPrefab { prefab = Boss(), threatLevel = 10f };
        return spawner;
    }

    // Debug tools: keys 1-5 equip items and generated guns on player 1; BakeTester bakes its own baker's
    // group at start (a test floor with its light, off the board) and SHTest samples that group every frame
    static void DebugTools()
    {
        GameObject go = new GameObject("DebugTools");
        MeshRenderer floor = Model(go, "BakeTestFloor");
        VertexLight light = GameScenes.Child(go, "BakeTestLight", typeof(VertexLight)).GetComponent<VertexLight>();
        light.transform.localPosition = new Vector3(0, 2, 0);
        light.color = Color.white;
        light.intensity = 1f;
        light.range = 4f;
        light.ambient = 0.2f;
        VertexBakingGroup group = go.AddComponent<VertexBakingGroup>();
        group.meshFilterTransforms = new List<Transform> { floor.transform };
        group.vertexLightTransforms = new List<Transform> { light.transform };
        VertexBaker baker = go.AddComponent<VertexBaker>();
        // This baker gets its group immediately, so BakeTester has something to bake at start.
        baker.bakingGroups = new List<VertexBakingGroup> { group };
        go.AddComponent<BakeTester>().baker = baker;
        SHTest sh = go.AddComponent<SHTest>();
        sh.bakingGroup = group;
        sh.shObject = GameScenes.Child(go, "SHProbe", typeof(SphericalHarmonicsObject)).GetComponent<SphericalHarmonicsObject>();
        sh.shObject.samplePoint = sh.shObject.transform;
        sh.shObject.samplePoint.localPosition = new Vector3(0, 1, 0);
        sh.shObject.renderers = new List<Renderer> { floor };
        // Children were placed with localPosition, so after this move the light is at (-20, 2,
        // -20) and the probe at (-20, 1, -20).
        go.transform.position = new Vector3(-20, 0, -20);

        ItemTesterDeleteMe items = go.AddComponent<ItemTesterDeleteMe>();
        items.statPointItem = NewItem<StatPointItem>("StatPoint", Item.ItemType.StatPoint, false);
        items.reviveItem = NewItem<ReviveItem>("Revive", Item.ItemType.Revive, false);
        items.abilityItem = NewAbilityItem("Cloak", Item.ItemType.Cloak, "CloakAbility", false);
        items.gunItem = NewGunItem(false);
        // The tester's gun item is set to a blank Shotgun. The five items in the gun tester array
        // keep whatever NewGunItem made.
        items.gunItem.gun.SetBlankGun(Gun.GunType.Shotgun);
        GunTesterDeleteMe guns = go.AddComponent<GunTesterDeleteMe>();
        guns.guns = new GunItem[5];
        for (int i = 0; i < guns.guns.Length; i++)
        {
            guns.guns[i] = NewGunItem(false);
        }
    }

    // Placeholder objects
    static GameObject Piece(string name)
    {
        // Creates a root prefab with a quad mesh and a blank material. Model does the same for a
        // child object.
        GameObject go = GameScenes.Prefab(name, typeof(MeshFilter), typeof(MeshRenderer));
        go.GetComponent<MeshFilter>().sharedMesh = GameScenes.QuadMesh();
        go.GetComponent<MeshRenderer>().material = GameScenes.BlankMaterial();
        return go;
    }

    static MeshRenderer Model(GameObject parent, string name)
    {
        // Returns the renderer, so callers can reach .transform or .gameObject from it.
        GameObject go = GameScenes.Child(parent, name, typeof(MeshFilter), typeof(MeshRenderer));
        go.GetComponent<MeshFilter>().sharedMesh = GameScenes.QuadMesh();
        MeshRenderer renderer = go.GetComponent<MeshRenderer>();
        renderer.material = GameScenes.BlankMaterial();
        return renderer;
    }

    static ParticleSystem Particles(GameObject parent, string name)
    {
        // A null parent makes a standalone prefab; otherwise the particle system is made as a
        // child of that parent.
        return (parent == null ? GameScenes.Prefab(name, typeof(ParticleSystem)) : GameScenes.Child(parent, name, typeof(ParticleSystem))).GetComponent<ParticleSystem>();
    }

    static MaterialSet BodySet(string setName)
    {
        // Each set holds exactly one pair, with the ID "Body".
        return new MaterialSet { setName = setName, materialIDPairs = new List<MaterialIDPair> { new MaterialIDPair { materialID = "Body", material = GameScenes.BlankMaterial() } } };
    }

    // HP, GunPower, AbilityPower, Range, Speed, Actions (and Defense for enemies)
    static Stat[] Stats(params int[] values)
    {
        // The array length follows the input. For example, playerStats gives six Stats, from
        // (StatType 0, 10) to (StatType 5, 2), and a seventh value gives a seventh stat.
        Stat[] stats = new Stat[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            stats[i] = new Stat((StatType)i, values[i]);
        }
        return stats;
    }
}
