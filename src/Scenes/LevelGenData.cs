/*
 * Builds the LevelGen scene's data in code. Abilities and Effects fill the managers' typed lists,
 * and each ability names its effect by a string id that Effects creates. Enemies name their
 * abilities by id, and chest items do the same through abilityID. PlayerPrefab and Enemy copy the
 * static healthUIPrefab, so it must hold HealthUIPrefab's result before they run. Every prefab
 * goes through GameScenes.Prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The "LevelGen" scene's game data: abilities and effects by id, the player and enemy prefabs, chests and items.
public static partial class LevelGenScene
{
    /// <summary>
    /// Null until assigned. PlayerPrefab sets it as the player's creatureUIPrefab, and Enemy sets
    /// it as the AI's.
    /// </summary>
    static GameObject healthUIPrefab;

    /// <summary>
    /// Every effectID given here names an effect built in Effects. The ability ids are what
    /// AbilityItem.abilityID and the enemies' abilityIds look up.
    /// </summary>
    static void Abilities(AbilityManager manager)
    {
        DamageAbility pistol = AsGun(NewAbility<DamageAbility>("PistolAbility", "PistolDamageEffect", Line(), Diagonal()));
        pistol.useCorners = true;
        DamageAbility sniper = AsGun(NewAbility<DamageAbility>("SniperAbility", "SniperDamageEffect", Line(), Diagonal()));
        sniper.penetrating = true;
        sniper.extraRange = 2;
        // Null patterns become empty lists in NewAbility. extraRange is negative here, unlike the
        // sniper's 2.
        ShotgunAbility shotgun = AsGun(NewAbility<ShotgunAbility>("ShotgunAbility", "ShotgunDamageEffect", null, null));
        shotgun.extraRange = -2;
        // The wrappers apply inside out: NewAbility's defaults first, then the gun setup, then
        // AsBlast adds useLocation and blast particles on top.
        DamageAbility launcher = AsBlast(AsGun(NewAbility<DamageAbility>("GrenadeLauncherAbility", "GrenadeDamageEffect", Area(), null)));
        launcher.cooldownLength = 1;

        // AsItem runs after NewAbility, so its AbilityPower replaces the GunPower that NewAbility
        // gave every DamageAbility. Reversing the calls would leave GunPower.
        DamageAbility grenade = AsBlast(AsItem(NewAbility<DamageAbility>("GrenadeAbility", "ExplosionEffect", Area(), null)));
        grenade.extraRange = 1;
        DamageAbility mine = AsBlast(AsItem(NewAbility<DamageAbility>("MineAbility", "ExplosionEffect", Self(), null)));
        Ability freezeRay = AsItem(NewAbility<Ability>("FreezeRayAbility", "FreezeEffect", Line(), Diagonal()));
        freezeRay.useCorners = true;
        Ability cloak = AsSelfOnly(AsItem(NewAbility<Ability>("CloakAbility", "CloakEffect", Self(), null)));
        Ability belt = AsSelfOnly(AsItem(NewAbility<Ability>("UtilityBeltAbility", "UtilityBeltEffect", Self(), null)));
        // A BuffAbility is not a DamageAbility, so NewAbility sets no stat type on it. It is
        // neither a gun nor an item.
        BuffAbility attackBuff = AsSelfOnly(NewAbility<BuffAbility>("AttackBuffAbility", "AttackBuffEffect", Self(), null));
        attackBuff.batteries = 1;
        attackBuff.cooldownLength = 2;
        attackBuff.statMultiplier = 1.5f;

        // statMultiplier 1 replaces the 1.2 that NewAbility sets for damage abilities.
        DamageAbility heal = NewAbility<DamageAbility>("EnemyHealAbility", "HealEffect", Self(), null);
        heal.useLocation = true;
        heal.statMultiplier = 1f;

        // The manager keeps one list per ability class. Each ability goes into the list for its
        // own type.
        manager.genericAbilities = new List<Ability> { freezeRay, cloak, belt };
        // enemies attack in a direction: a location ability's range check reads the turn creature's active ability, unset before its first attack
        manager.damageAbilities = new List<DamageAbility> { pistol, sniper, launcher, grenade, mine, heal,
            NewAbility<DamageAbility>("EnemyMeleeAbility", "EnemyMeleeEffect", Line(), Diagonal()),
            NewAbility<DamageAbility>("EnemyShotAbility", "EnemyShotEffect", Line(), Diagonal()) };
        // The enemy spread has no tile patterns, just like the player's shotgun.
        manager.shotgunAbilities = new List<ShotgunAbility> { shotgun, NewAbility<ShotgunAbility>("EnemySpreadAbility", "EnemySpreadEffect", null, null) };
        manager.buffAbilities = new List<BuffAbility> { attackBuff };
        // Left as an empty list rather than null.
        manager.proximityAbilities = new List<ProximityAbility>();
    }

    /// <summary>
    /// Gives every ability the same defaults: null pattern lists become empty lists, light settings
    /// are fresh, and the delays are 0.25 before and 0.5 after. Damage abilities also get GunPower
    /// and a 1.2 multiplier, which the wrappers and later assignments may overwrite. The new()
    /// constraint means abilities are plain objects, not components.
    /// </summary>
    static T NewAbility<T>(string id, string effectID, List<AffectedTilePosition> positions, List<AffectedTilePosition> diagonal) where T : Ability, new()
    {
        T ability = new T();
        ability.id = id;
        ability.effectID = effectID;
        ability.affectedPositions = positions ?? new List<AffectedTilePosition>();
        ability.affectedPositionsDiagonal = diagonal ?? new List<AffectedTilePosition>();
        ability.abilityLightSettings = new AbilityLightSettings();
        ability.delayBefore = 0.25f;
        ability.delayAfter = 0.5f;
        DamageAbility damage = ability as DamageAbility;
        if (damage != null)
        {
            damage.statType = StatType.GunPower;
            damage.statMultiplier = 1.2f;
        }
        return ability;
    }

    static T AsGun<T>(T gun) where T : Ability
    {
        gun.weaponAbility = true;
        gun.tintParticlesToDamageColor = true;
        gun.abilityLightSettings.intensity = 2f;
        // The particle and line prefab names come from gun.id, so the id must be set first, as
        // NewAbility does. PistolAbility gives PistolAbilityParticles and PistolAbilityLine.
        gun.particlePrefab = Particles(null, gun.id + "Particles").gameObject;
        gun.lineRendererPrefab = LinePrefab(gun.id + "Line");
        gun.activateSound = GameScenes.SilentClip(0.5f);
        // Shoot is intID 0 in the idPairs that NewCreature gives each animator. Use, set by
        // AsItem, is 1.
        gun.animationID = "Shoot";
        return gun;
    }

    static T AsItem<T>(T item) where T : Ability
    {
        item.itemAbility = true;
        item.animationID = "Use";
        DamageAbility damage = item as DamageAbility;
        if (damage != null)
        {
            damage.statType = StatType.AbilityPower;
        }
        return item;
    }

    static T AsSelfOnly<T>(T ability) where T : Ability
    {
        ability.selfOnly = true;
        ability.useCenter = true;
        return ability;
    }

    static DamageAbility AsBlast(DamageAbility blast)
    {
        blast.useLocation = true;
        // Named from the id plus Blast, for example GrenadeAbilityBlast.
        blast.positionalParticlePrefab = Particles(null, blast.id + "Blast").gameObject;
        return blast;
    }

    /// <summary>
    /// Each pattern is an offset with a weight: Line is one tile at (0,1), Diagonal is (1,1), and
    /// Self is the tile itself, each at weight 1.
    /// </summary>
    static List<AffectedTilePosition> Line() { return new List<AffectedTilePosition> { new AffectedTilePosition(new Vector2Int(0, 1), 1f) }; }
    static List<AffectedTilePosition> Diagonal() { return new List<AffectedTilePosition> { new AffectedTilePosition(new Vector2Int(1, 1), 1f) }; }
    static List<AffectedTilePosition> Self() { return new List<AffectedTilePosition> { new AffectedTilePosition(new Vector2Int(0, 0), 1f) }; }

    /// <summary>
    /// Five entries in all: the centre at weight 1, plus the offsets of Direction values 0 to 3 at
    /// weight 0.5.
    /// </summary>
    static List<AffectedTilePosition> Area()
    {
        List<AffectedTilePosition> blast = Self();
        for (int i = 0; i < 4; i++)
        {
            blast.Add(new AffectedTilePosition(Tile.DirectionToOffset((Direction)i), 0.5f));
        }
        return blast;
    }

    /// <summary>
    /// A line that goes from white and fully opaque to transparent, while its width shrinks from
    /// 0.2 to 0 over 0.3.
    /// </summary>
    static GameObject LinePrefab(string name)
    {
        GameObject go = GameScenes.Prefab(name, typeof(LineRenderer), typeof(LineRendererAnimator));
        LineRendererAnimator animator = go.GetComponent<LineRendererAnimator>();
        animator.lineRenderer = go.GetComponent<LineRenderer>();
        animator.animationLength = 0.3f;
        animator.tintColor = Color.white;
        animator.colorOverTime = new Gradient();
        animator.colorOverTime.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
        animator.widthOverTime = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(1, 0));
        return go;
    }

    static void Effects(EffectManager manager)
    {
        manager.damageEffects = new List<DamageEffect>();
        // ids and damages pair up by index, so both arrays must stay the same length and order;
        // index 4, ExplosionEffect, gets 40.
        string[] ids = { "PistolDamageEffect", "SniperDamageEffect", "ShotgunDamageEffect", "GrenadeDamageEffect", "ExplosionEffect", "EnemyMeleeEffect", "EnemyShotEffect", "EnemySpreadEffect", "HealEffect" };
        int[] damages = { 35, 25, 30, 30, 40, 20, 15, 20, -1 };
        // One HitParticles prefab is shared by every damage effect.
        GameObject hit = Particles(null, "HitParticles").gameObject;
        for (int i = 0; i < ids.Length; i++)
        {
            DamageEffect damage = NewEffect<DamageEffect>(ids[i], 0);
            damage.damage = damages[i];
            damage.instant = true;
            damage.canStack = true;
            damage.onlyPlayParticlesOnce = true;
            damage.particlePrefab = hit;
            damage.useCreatureDamageColor = true;
            manager.damageEffects.Add(damage);
        }

        BuffEffect gunBuff = NewEffect<BuffEffect>("BuffEffect", 0);
        gunBuff.permanent = true;
        gunBuff.canStack = true;
        gunBuff.useParticles = false;
        // BuffEffect gets 0 actions but is permanent and stacks, while AttackBuffEffect gets 4
        // actions.
        manager.buffEffects = new List<BuffEffect> { gunBuff, NewEffect<BuffEffect>("AttackBuffEffect", 4) };

        FreezeEffect freeze = NewEffect<FreezeEffect>("FreezeEffect", 3);
        // The ice block's Sound has no clips, though its source and fade curve are set.
        GameObject ice = GameScenes.Prefab("IceBlock", typeof(AudioSource), typeof(Sound));
        Sound iceSound = ice.GetComponent<Sound>();
        iceSound.audioSource = ice.GetComponent<AudioSource>();
        iceSound.audioClips = new AudioClip[0];
        iceSound.fadeCurve = GameScenes.Linear();
        freeze.persistentParticlePrefab = ice;
        freeze.deactivateSound = GameScenes.SilentClip(0.5f);
        freeze.meltCurve = GameScenes.Linear();
        manager.freezeEffects = new List<FreezeEffect> { freeze };

        UtilityBeltEffect belt = NewEffect<UtilityBeltEffect>("UtilityBeltEffect", 0);
        belt.instant = true;
        manager.utilityBeltEffects = new List<UtilityBeltEffect> { belt };
        manager.cloakEffects = new List<CloakEffect> { NewEffect<CloakEffect>("CloakEffect", 4) };
    }

    /// <summary>
    /// Every effect gets a 0.5 s clip as its activate sound. The caller sets its remaining fields.
    /// </summary>
    static T NewEffect<T>(string id, int numActions) where T : Effect, new()
    {
        T effect = new T();
        effect.id = id;
        effect.numActions = numActions;
        effect.activateSound = GameScenes.SilentClip(0.5f);
        return effect;
    }

    // The player: body, four heads and rings, hands with the gun, health UI holder, minimap icon, starting gun
    static GameObject PlayerPrefab()
    {
        GameObject go = GameScenes.Prefab("Player", typeof(Creature), typeof(Player), typeof(CreatureGun), typeof(CreatureItem), typeof(MaterialAssigner));
        Creature creature = NewCreature(go, "Players", Stats(playerStats));
        creature.aggroed = true;
        creature.creatureUIPrefab = healthUIPrefab;
        creature.reviveParticle = Particles(null, "ReviveParticles").gameObject;
        creature.reviveClip = GameScenes.SilentClip(1f);
        creature.playerShader = Shader.Find("Player");
        creature.xrayShader = Shader.Find("PlayerXRay");

        Player player = go.GetComponent<Player>();
        // Entry 0 is the Body renderer made by NewCreature.
        player.bodyRenderer = creature.bodyRenderers[0];
        // The first four entries of colors, copied into a new array.
        player.playerColors = new Color[] { colors[0], colors[1], colors[2], colors[3] };
        player.heads = new List<GameObject>();
        player.headRenderers = new List<Renderer>();
        player.playerRings = new List<CreatureRing>();
        for (int i = 0; i < 4; i++)
        {
            MeshRenderer head = Model(creature.meshObject, "Head" + i);
            player.heads.Add(head.gameObject);
            player.headRenderers.Add(head);
            // Ring 0 reuses the ring that NewCreature made. Rings 1 to 3 are new, giving one ring
            // per head.
            player.playerRings.Add(i == 0 ? creature.creatureRing : Ring(go, creature, "Ring" + i));
        }

        SphericalHarmonicsObject sh = GameScenes.Child(go, "SHSample", typeof(SphericalHarmonicsObject)).GetComponent<SphericalHarmonicsObject>();
        sh.samplePoint = sh.transform;
        // The sample point sits 1 unit above the player's origin.
        sh.samplePoint.localPosition = new Vector3(0, 1, 0);
        sh.renderers = new List<Renderer> { player.bodyRenderer };
        creature.shObject = sh;

        // FeetSound goes on the Model object, which holds the Animator, because animation events
        // such as PlayFootstep are sent to components there.
        FeetSound feet = creature.creatureAnimator.gameObject.AddComponent<FeetSound>();
        feet.sound = creature.creatureAudioSource;
        feet.clip = GameScenes.SilentClip(0.2f);
        // the walk clip: two steps a lap, each an animation event that calls PlayFootstep
        creature.creatureAnimator.animator.loopWhile = "Walking";
        // Steps at 0.15 and 0.45 in a 0.6 lap fall 0.3 apart, wrapping across laps.
        creature.creatureAnimator.animator.loopClip = new AnimationClip { length = 0.6f, events = new[] { new AnimationEvent { time = 0.15f, functionName = "PlayFootstep" }, new AnimationEvent { time = 0.45f, functionName = "PlayFootstep" } } };

        CreatureGun creatureGun = go.GetComponent<CreatureGun>();
        creatureGun.creature = creature;
        creatureGun.activeEffects = new List<ActiveEffect>();
        // The gun hangs under the right hand.
        creatureGun.gunParent = GameScenes.Child(creature.rightHandParticleSource.gameObject, "GunParent").transform;
        // Passing false and the player builds the starting GunItem as a child of the player, so it
        // belongs to the player prefab.
        creatureGun.currentGunItem = NewGunItem(false, go);
        return go;
    }

    /// <summary>
    /// Crawler and Gunner only attack. Brute and Boss also list EnemyHealAbility second, matching
    /// the heal goal's abilityIndex 1.
    /// </summary>
    static GameObject Crawler()
    {
        return Enemy("Crawler", new int[] { 2, 1, 1, 1, 2, 2, 0 }, new string[] { "EnemyMeleeAbility" }, false);
    }

    static GameObject Gunner()
    {
        return Enemy("Gunner", new int[] { 2, 1, 1, 4, 1, 2, 0 }, new string[] { "EnemyShotAbility" }, false);
    }

    static GameObject Brute()
    {
        return Enemy("Brute", new int[] { 4, 2, 1, 2, 1, 2, 1 }, new string[] { "EnemySpreadAbility", "EnemyHealAbility" }, true);
    }

    static GameObject Boss()
    {
        return Enemy("Boss", new int[] { 10, 3, 1, 3, 2, 3, 2 }, new string[] { "EnemySpreadAbility", "EnemyHealAbility" }, true);
    }

    // An enemy: its attack is ability 0, its self-heal (when it heals) ability 1; goals in the order the AI tries them
    static GameObject Enemy(string name, int[] stats, string[] abilityIds, bool heals)
    {
        // MaterialAssigner must be among these components, because NewCreature looks it up.
        GameObject go = GameScenes.Prefab(name, typeof(Creature), typeof(AI), typeof(MaterialAssigner), typeof(MaterialSetGroup));
        Creature creature = NewCreature(go, "Enemies", Stats(stats));

        // the AI makes the enemy's health UI; this hidden one keeps InitializeCreature from making a second
        CreatureHealthUI unused = GameScenes.Child(creature.creatureUIHolder.gameObject, "UnusedHealthUI", typeof(CreatureHealthUI)).GetComponent<CreatureHealthUI>();
        unused.creature = creature;
        unused.gameObject.SetActive(false);
        // Setting creatureUI here is what marks the enemy as already having a health UI.
        creature.creatureUI = unused;

        AI ai = go.GetComponent<AI>();
        ai.creature = creature;
        ai.creatureUIPrefab = healthUIPrefab;
        ai.uiHolder = creature.creatureUIHolder;
        ai.properties = new AI.EnemyProps();
        ai.properties.startingStats = Stats(stats);
        ai.properties.abilityIds = abilityIds;
        // Enemies can move only onto flat and door tiles.
        ai.properties.movementTerrains = new TileType[] { TileType.Flat, TileType.Door };
        ai.properties.materialAssigner = go.GetComponent<MaterialAssigner>();
        ai.properties.materialSetGroup = go.GetComponent<MaterialSetGroup>();
        // There is one set per CreatureColor from Red to Yellow, named by the enum, so None has no
        // set.
        ai.properties.materialSetGroup.materialSets = new MaterialSet[4];
        for (int i = 0; i < 4; i++)
        {
            ai.properties.materialSetGroup.materialSets[i] = BodySet(((CreatureColor)i).ToString());
        }
        ai.properties.deathDisableDelay = 1.5f;
        ai.properties.deathParticles = Particles(go, "DeathParticles");
        ai.properties.deathParticlesDelay = 0.5f;

        ai.goalList = new List<Goal>();
        // Only healers get a SelfHeal goal, and it goes first in the list. The list always ends
        // with the attack, vantage, move and skip goals.
        if (heals)
        {
            Goal_SelfHeal heal = go.AddComponent<Goal_SelfHeal>();
            heal.abilityIndex = 1;
            heal.usesAction = true;
            heal.percentToHeal = 0.3f;
            heal.healthThreshold = 0.5f;
            heal.turnCooldown = 2;
            ai.goalList.Add(heal);
        }
        Goal_UseAbility attack = go.AddComponent<Goal_UseAbility>();
        attack.abilityIndex = 0;
        attack.usesAction = true;
        Goal_FindAbilityVantage vantage = go.AddComponent<Goal_FindAbilityVantage>();
        vantage.abilityIndex = 0;
        Goal_MoveToTargetTile move = go.AddComponent<Goal_MoveToTargetTile>();
        move.usesAction = true;
        move.debugCube = Piece("PathDebugCube");
        ai.goalList.Add(attack);
        ai.goalList.Add(vantage);
        ai.goalList.Add(move);
        ai.goalList.Add(go.AddComponent<Goal_SkipAction>());
        return go;
    }

    // What the player and the enemies share: model with animator and hands, ring, UI holder, minimap icon, sounds
    static Creature NewCreature(GameObject go, string teamID, Stat[] stats)
    {
        Creature creature = go.GetComponent<Creature>();
        creature.teamID = teamID;
        creature.stats = stats;
        creature.cooldowns = new List<Cooldown>();
        creature.activeEffects = new List<ActiveEffect>();

        creature.meshObject = GameScenes.Child(go, "Model", typeof(Animator), typeof(CreatureAnimator));
        creature.creatureAnimator = creature.meshObject.GetComponent<CreatureAnimator>();
        creature.creatureAnimator.animator = creature.meshObject.GetComponent<Animator>();
        // These IDs match the animationIDs set by AsGun and AsItem.
        creature.creatureAnimator.idPairs = new List<AnimationIDPair>
        {
            new AnimationIDPair { animationID = "Shoot", intID = 0 },
            new AnimationIDPair { animationID = "Use", intID = 1 }
        };
        MeshRenderer body = Model(creature.meshObject, "Body");
        creature.bodyRenderers = new List<Renderer> { body };
        // Body is the material ID for which InitializationScene gives PlayerMaterialManager a set.
        go.GetComponent<MaterialAssigner>().materialObjectPairs = new List<MaterialObjectPair> { new MaterialObjectPair { materialID = "Body", gameObjects = new List<GameObject> { body.gameObject } } };
        creature.leftHandParticleSource = GameScenes.Child(creature.meshObject, "LeftHand").transform;
        // The hands sit 0.3 to each side, 0.75 up and 0.3 forward of the model origin.
        creature.leftHandParticleSource.localPosition = new Vector3(-0.3f, 0.75f, 0.3f);
        creature.rightHandParticleSource = GameScenes.Child(creature.meshObject, "RightHand").transform;
        creature.rightHandParticleSource.localPosition = new Vector3(0.3f, 0.75f, 0.3f);

        creature.creatureRing = Ring(go, creature, "Ring");
        creature.creatureUIHolder = GameScenes.Child(go, "UIHolder").transform;
        creature.creatureUIHolder.localPosition = new Vector3(0, 2, 0);
        creature.mm_Icon = Model(go, "MinimapIcon");
        creature.mm_Icon.gameObject.AddComponent<MinimapItem>();
        // A sound-effects Sound with no clips.
        creature.creatureAudioSource = GameScenes.Sound(go, "Audio", Sound.SoundType.SoundFX);
        creature.deathSound = GameScenes.SilentClip(1f);
        return creature;
    }

    static CreatureRing Ring(GameObject go, Creature creature, string name)
    {
        CreatureRing ring = GameScenes.Child(go, name, typeof(CreatureRing)).GetComponent<CreatureRing>();
        ring.creature = creature;
        // The ring mesh is a child of the ring object, and the ring rotates or scales through
        // ringTransform.
        ring.ringTransform = Model(ring.gameObject, "RingMesh").transform;
        return ring;
    }

    static GameObject HealthUIPrefab()
    {
        // The damage slider is built as a separate prefab. The health UI only refers to it as
        // damageSliderPrefab, and it is not a child.
        GameObject slider = GameScenes.Prefab("DamageSlider", typeof(RectTransform), typeof(CanvasGroup), typeof(DamageSlider));
        DamageSlider damage = slider.GetComponent<DamageSlider>();
        damage.damageFader = slider.GetComponent<CanvasGroup>();
        damage.damageText = GameScenes.Text(slider, "Damage");
        damage.damageTextSizer = GameScenes.Text(slider, "DamageSizer");
        damage.damageSpacer = GameScenes.UI(slider, "Spacer", typeof(LayoutElement)).GetComponent<LayoutElement>();
        damage.damageMoveCurve = GameScenes.Linear();
        // Fades from 1 to 0 across the curve.
        damage.damageFadeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        // Clone gives this slider its own array of colours, so changing it leaves the shared
        // colors untouched.
        damage.damageColors = (Color[])colors.Clone();
        damage.critObject = GameScenes.UI(slider, "Crit");
        damage.critText = GameScenes.Text(damage.critObject, "CritText", "CRIT");
        damage.colorBonusObject = GameScenes.UI(slider, "ColorBonus");
        damage.colorBonusText = GameScenes.Text(damage.colorBonusObject, "ColorBonusText", "BONUS");

        GameObject go = GameScenes.Prefab("CreatureHealthUI", typeof(RectTransform), typeof(CreatureHealthUI));
        CreatureHealthUI ui = go.GetComponent<CreatureHealthUI>();
        ui.healthText = GameScenes.Text(go, "Health");
        ui.healthTextSizer = GameScenes.Text(go, "HealthSizer");
        ui.eyeObject = GameScenes.UI(go, "Eye");
        // Both eye objects start hidden.
        ui.eyeObject.SetActive(false);
        ui.closedEyeObject = GameScenes.UI(go, "ClosedEye");
        ui.closedEyeObject.SetActive(false);
        ui.damageSliderPrefab = slider;
        ui.damageSliders = new List<GameObject>();
        return go;
    }

    // The chest and the items it can hold
    static GameObject Chest()
    {
        GameObject go = Piece("Chest");
        ItemCache cache = go.AddComponent<ItemCache>();
        cache.gunItemPrefab = NewGunItem(true);
        // Every AbilityItem names an ability id built in Abilities.
        cache.itemPrefabs = new List<Item>
        {
            NewItem<StatPointItem>("Stat Point", Item.ItemType.StatPoint, true, "+1 stat point to spend after the floor."),
            NewItem<BatteryItem>("Battery", Item.ItemType.Battery, true, "+1 battery charge."),
            NewItem<ReviveItem>("Revive", Item.ItemType.Revive, true, "+1 revive."),
            NewAbilityItem("Mine", Item.ItemType.Mine, "MineAbility", true, "Blasts a tile in range."),
            NewAbilityItem("Grenade", Item.ItemType.Grenade, "GrenadeAbility", true, "Blasts an area in range."),
            NewAbilityItem("Freeze Ray", Item.ItemType.FreezeRay, "FreezeRayAbility", true, "Freezes the first creature in a line."),
            NewAbilityItem("Utility Belt", Item.ItemType.UtilityBelt, "UtilityBeltAbility", true, "+2 actions this turn."),
            NewAbilityItem("Cloak", Item.ItemType.Cloak, "CloakAbility", true, "Enemies lose sight of you.")
        };
        return go;
    }

    static T NewItem<T>(string name, Item.ItemType type, bool prefab, string description = "", GameObject parent = null) where T : Item
    {
        // The object is a marked prefab when prefab is true. Otherwise it is a child of parent, or
        // a free object when there is no parent. NewGunItem(false, player) takes the middle case.
        GameObject go = prefab ? GameScenes.Prefab(name, typeof(T)) : parent != null ? GameScenes.Child(parent, name, typeof(T)) : new GameObject(name, typeof(T));
        T item = go.GetComponent<T>();
        item.itemName = name;
        item.itemDescription = description;
        item.icon = GameScenes.BlankSprite();
        item.type = type;
        return item;
    }

    static AbilityItem NewAbilityItem(string name, Item.ItemType type, string abilityID, bool prefab, string description = "")
    {
        AbilityItem item = NewItem<AbilityItem>(name, type, prefab, description);
        item.abilityID = abilityID;
        return item;
    }

    static GunItem NewGunItem(bool prefab, GameObject parent = null)
    {
        // Every gun item is of type Pistol, has an empty description and gets a Gun component.
        GunItem item = NewItem<GunItem>("Gun", Item.ItemType.Pistol, prefab, "", parent);
        item.gun = item.gameObject.AddComponent<Gun>();
        return item;
    }
}
