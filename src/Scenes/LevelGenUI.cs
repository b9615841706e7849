/*
 * Builds the LevelGen scene's UI under one "GameCanvas" object: the loading screen, a four-slot
 * player queue, the post-match screen with four leaderboards, and the debug controls. It also adds
 * quality and profile-picture managers. Each widget is made with GameScenes helpers, and its
 * references are stored on the component that owns it. Many widgets are switched off as soon as
 * they are built. Counts of four follow the four player slots. The leaderboard lists come out of
 * one loop and are handed out by index.
 */
using System.Collections.Generic;
using Iris.Subroutines;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;

// The "LevelGen" scene's UI: loading screen, player queue, post-match and leaderboards, debug UI, quality.
public static class LevelGenUI
{
    /// <summary>
    /// The same RGB values as the first four LevelGenScene colours, without white. They are cloned
    /// into the queue's blade colours.
    /// </summary>
    static readonly Color[] colors = { new Color(1f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 1f), new Color(0.2f, 1f, 0.3f), new Color(1f, 0.9f, 0.2f) };
    /// <summary>
    /// Five of the six player stats, with Actions left out. This array sets both the text labels
    /// and each group's statTypes list.
    /// </summary>
    static readonly StatType[] upgradableStats = { StatType.HP, StatType.GunPower, StatType.AbilityPower, StatType.Range, StatType.Speed };
    /// <summary>
    /// The number of DebugItemUI entries per player selector, so itemIndex runs from 0 to 3.
    /// </summary>
    const int itemsPerChest = 4;

    public static void Build()
    {
        GameObject canvas = new GameObject("GameCanvas", typeof(RectTransform));

        LoadingScreen loading = GameScenes.UI(canvas, "LoadingScreen", typeof(CanvasGroup), typeof(LoadingScreen)).GetComponent<LoadingScreen>();
        loading.canvasGroup = loading.GetComponent<CanvasGroup>();
        loading.text = GameScenes.Text(loading.gameObject, "LoadingText");

        PlayerQueue(canvas);
        PostMatch(canvas);

        // The GameObject is created with the AO and AA effects, so both fields point at components
        // on the same object.
        QualityManager quality = new GameObject("QualityManager", typeof(AmbientOcclusion), typeof(AntiAliasing), typeof(QualityManager)).GetComponent<QualityManager>();
        quality.aoEffect = quality.GetComponent<AmbientOcclusion>();
        quality.aaEffect = quality.GetComponent<AntiAliasing>();

        new GameObject("ProfilePictureManager", typeof(ProfilePictureManager)).GetComponent<ProfilePictureManager>().defaultSprite = GameScenes.BlankSprite();

        DebugUI(canvas);
    }

    /// <summary>
    /// Builds four queue items, one per player. Each health slider's max is 10, the same as the
    /// starting HP in LevelGenScene.playerStats.
    /// </summary>
    static void PlayerQueue(GameObject canvas)
    {
        PlayerQueueManager queue = GameScenes.UI(canvas, "PlayerQueue", typeof(PlayerQueueManager)).GetComponent<PlayerQueueManager>();
        queue.playerQueueItems = new List<PlayerQueueItem>();
        for (int i = 0; i < 4; i++)
        {
            PlayerQueueItem item = GameScenes.UI(queue.gameObject, "QueueItem" + i, typeof(PlayerQueueItem)).GetComponent<PlayerQueueItem>();
            item.background = GameScenes.Image(item.gameObject, "Background");
            item.PlayerName = GameScenes.Text(item.gameObject, "PlayerName");
            item.actionsValue = GameScenes.Text(item.gameObject, "Actions");
            item.hpValue = GameScenes.Text(item.gameObject, "HP");
            item.healthSlider = GameScenes.Slider(item.gameObject, "HealthSlider");
            item.healthSlider.maxValue = 10f;
            item.slider = GameScenes.Slider(item.gameObject, "SlideIn");
            item.animationSpeed = 5f;
            queue.playerQueueItems.Add(item);
        }
        queue.playerBladeColors = (Color[])colors.Clone();
        queue.infoSlider = GameScenes.Slider(queue.gameObject, "InfoSlider");
        // The info text and background are children of the info slider, not of the queue.
        queue.infoText = GameScenes.Text(queue.infoSlider.gameObject, "InfoText");
        queue.infoBackground = GameScenes.Image(queue.infoSlider.gameObject, "InfoBackground");
        queue.animationSpeed = 4f;
        queue.playerProfilePicture = GameScenes.Image(queue.gameObject, "ProfilePicture");
        queue.ac_DefaultIcon = GameScenes.BlankSprite();
    }

    /// <summary>
    /// One GameObject carries the CanvasGroup, PostMatchManager and LeaderboardManager, so both
    /// managers share this object.
    /// </summary>
    static void PostMatch(GameObject canvas)
    {
        Player player = PostMatchPlayer();
        GameObject go = GameScenes.UI(canvas, "PostMatch", typeof(CanvasGroup), typeof(PostMatchManager), typeof(LeaderboardManager));
        PostMatchManager post = go.GetComponent<PostMatchManager>();
        post.postMatchCanvas = go.GetComponent<CanvasGroup>();
        post.statList = GameScenes.UI(go, "StatList", typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
        // Five stat rows. The fifth has an empty header, and its element is hidden below.
        string[] headers = { "FLOOR", "DAMAGE DEALT", "ENEMIES KILLED", "LOOT CHESTS", "" };
        post.postMatchElements = new PostMatchStatElement[headers.Length];
        for (int i = 0; i < headers.Length; i++)
        {
            PostMatchStatElement element = StatElement(post.statList.gameObject, "Stat" + i);
            element.header = GameScenes.Text(element.gameObject, "Header", headers[i]);
            element.value = GameScenes.Text(element.gameObject, "Value");
            post.postMatchElements[i] = element;
        }
        post.postMatchElements[4].gameObject.SetActive(false);
        post.backgroundElements = new CanvasGroup[] { GameScenes.Group(go, "Background0"), GameScenes.Group(go, "Background1") };

        post.player = player;
        post.playerAnimator = player.GetComponent<Animator>();
        post.animationTriggers = new string[4];
        post.gunClips = new AudioClip[4];
        for (int i = 0; i < 4; i++)
        {
            // Trigger i is the name of GunType i, the same naming LevelGenScene.Managers uses for
            // the gun prefabs.
            post.animationTriggers[i] = ((Gun.GunType)i).ToString();
            post.gunClips[i] = GameScenes.SilentClip(1f);
        }
        post.gunSound = GameScenes.Sound(go, "GunSound", Sound.SoundType.SoundFX);
        post.Background_PlayerOfRound = GameScenes.Image(go, "PlayerOfRoundBackground");
        post.Background02_PlayerOfRound = GameScenes.Image(go, "PlayerOfRoundBackground02");
        post.playerOfRoundSlider = GameScenes.Slider(go, "PlayerOfRoundSlider");
        post.playerNameSlider = GameScenes.Slider(go, "PlayerNameSlider");
        post.playerOfRoundName = GameScenes.Text(post.playerNameSlider.gameObject, "PlayerOfRoundName");
        post.startSlider = GameScenes.Slider(go, "StartSlider");
        post.playerTriangles = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            // Four triangles, one per player slot, all under the start slider.
            post.playerTriangles[i] = GameScenes.Image(post.startSlider.gameObject, "Triangle" + i);
        }
        post.continueText = GameScenes.Text(post.startSlider.gameObject, "ContinueText");
        post.waitingText = GameScenes.Text(post.startSlider.gameObject, "WaitingText");
        post.animationSpeed = 2f;
        post.animationCurve = GameScenes.Linear();

        LeaderboardManager boards = go.GetComponent<LeaderboardManager>();
        boards.leaderboards = new GameObject[4];
        boards.difficultyImages = new Image[4];
        LeaderboardElement[][] lists = new LeaderboardElement[4][];
        LoadingText[] loadings = new LoadingText[4];
        for (int i = 0; i < 4; i++)
        {
            // Each leaderboard is a PostMatchStatElement with a difficulty image, a loading text
            // and five entries.
            PostMatchStatElement board = StatElement(go, "Leaderboard" + i);
            boards.leaderboards[i] = board.gameObject;
            boards.difficultyImages[i] = GameScenes.Image(board.gameObject, "Difficulty");
            loadings[i] = GameScenes.UI(board.gameObject, "Loading", typeof(Text), typeof(LoadingText)).GetComponent<LoadingText>();
            loadings[i].loadingText = loadings[i].GetComponent<Text>();
            lists[i] = new LeaderboardElement[5];
            for (int j = 0; j < lists[i].Length; j++)
            {
                LeaderboardElement entry = GameScenes.UI(board.gameObject, "Entry" + j, typeof(LeaderboardElement)).GetComponent<LeaderboardElement>();
                entry.background = GameScenes.Image(entry.gameObject, "Background");
                entry.rank = GameScenes.Text(entry.gameObject, "Rank");
                entry.icon = GameScenes.Image(entry.gameObject, "Icon");
                entry.username = GameScenes.Text(entry.gameObject, "Username");
                entry.score = GameScenes.Text(entry.gameObject, "Score");
                entry.location = GameScenes.Text(entry.gameObject, "Location");
                lists[i][j] = entry;
            }
        }
        // Index 0 is global floors, 1 friends floors, 2 global kills and 3 friends kills.
        // Reordering these lines changes which board shows which list.
        boards.globalFloorsList = lists[0];
        boards.globalFloorsLoading = loadings[0];
        boards.friendsFloorsList = lists[1];
        boards.friendsFloorsLoading = loadings[1];
        boards.globalKillsList = lists[2];
        boards.globalKillsLoading = loadings[2];
        boards.friendsKillsList = lists[3];
        boards.friendsKillsLoading = loadings[3];
        boards.ac_defaultSprite = GameScenes.BlankSprite();
        boards.playerHighlightColor = Color.yellow;
        // Three difficulty sprites.
        boards.difficultySprites = new Sprite[] { GameScenes.BlankSprite(), GameScenes.BlankSprite(), GameScenes.BlankSprite() };
        // Split uses a single space, so the string needs exactly one space between codes. A
        // doubled or trailing space would add a sprite with an empty name.
        string[] countries = CountryCodes.Split(' ');
        boards.countrySprites = new Sprite[countries.Length];
        for (int i = 0; i < countries.Length; i++)
        {
            boards.countrySprites[i] = GameScenes.BlankSprite();
            // Each blank sprite is renamed to its code, and the order follows the string.
            boards.countrySprites[i].name = countries[i];
        }
    }

    static PostMatchStatElement StatElement(GameObject parent, string name)
    {
        // Used for both stat rows and leaderboards. The element's canvas is its own CanvasGroup.
        PostMatchStatElement element = GameScenes.UI(parent, name, typeof(CanvasGroup), typeof(PostMatchStatElement)).GetComponent<PostMatchStatElement>();
        element.canvas = element.GetComponent<CanvasGroup>();
        return element;
    }

    // The player of the round's model: made first, so it wakes before PostMatchManager hides it.
    static Player PostMatchPlayer()
    {
        // All components are added at creation. Creature is linked to CreatureAnimator, which is
        // linked to the Animator on the same object, and the gun is parented under a "GunParent"
        // child.
        GameObject go = new GameObject("PostMatchPlayer", typeof(Animator), typeof(CreatureAnimator), typeof(Creature), typeof(CreatureGun), typeof(MaterialAssigner), typeof(Player));
        Creature creature = go.GetComponent<Creature>();
        creature.creatureAnimator = go.GetComponent<CreatureAnimator>();
        creature.creatureAnimator.animator = go.GetComponent<Animator>();
        CreatureGun gun = go.GetComponent<CreatureGun>();
        gun.creature = creature;
        gun.gunParent = GameScenes.Child(go, "GunParent").transform;
        return go.GetComponent<Player>();
    }

    static void DebugUI(GameObject canvas)
    {
        DebugUIManager ui = GameScenes.UI(canvas, "DebugUI", typeof(DebugUIManager)).GetComponent<DebugUIManager>();

        ui.dPad = GameScenes.UI(ui.gameObject, "DPad");
        ui.cardinalButtons = new List<Button>();
        ui.cornerButtons = new List<Button>();
        // The first four Direction values go to cardinalButtons and the next four to
        // cornerButtons. Each button is named after its value.
        for (int i = 0; i < 8; i++)
        {
            (i < 4 ? ui.cardinalButtons : ui.cornerButtons).Add(Button(ui.dPad, ((Direction)i).ToString()));
        }
        ui.centerButton = Button(ui.dPad, "Center");
        ui.dPad.SetActive(false);

        ui.gunAbilities = new List<GameObject>();
        ui.abilityButtonPairs = new List<AbilityButtonPair>();
        // The first four IDs are the gun abilities, and only their buttons are added to
        // gunAbilities.
        string[] abilityIDs = { "PistolAbility", "SniperAbility", "ShotgunAbility", "GrenadeLauncherAbility", "AttackBuffAbility", "ItemAbility" };
        for (int i = 0; i < abilityIDs.Length; i++)
        {
            Button button = Button(ui.gameObject, abilityIDs[i]);
            ui.abilityButtonPairs.Add(new AbilityButtonPair { abilityID = abilityIDs[i], button = button });
            if (i < 4)
            {
                ui.gunAbilities.Add(button.gameObject);
            }
        }
        ui.actionsRemainingText = GameScenes.Text(ui.gameObject, "ActionsRemaining");
        ui.bccText = GameScenes.Text(ui.gameObject, "BCC");

        ui.upgradeWindows = new List<GameObject>();
        ui.statPointTexts = new List<Text>();
        ui.statPointValueTextGroups = new List<StatPointValueTextGroup>();
        ui.playerItemSelectors = new List<PlayerItemSelectors>();
        ui.playerReviveButtons = new GameObject[4];
        // For each player p from 0 to 3, builds an upgrade window, a points text, a stat text
        // group, a four-item selector and a revive button.
        for (int p = 0; p < 4; p++)
        {
            GameObject window = GameScenes.UI(ui.gameObject, "UpgradeWindow" + p);
            ui.upgradeWindows.Add(window);
            ui.statPointTexts.Add(GameScenes.Text(window, "PointsLeft"));
            // statTypes is a new list per group, and each name is the type plus ": ", for example
            // "HP: ".
            StatPointValueTextGroup group = new StatPointValueTextGroup { statPointValueText = new List<Text>(), statTypes = new List<StatType>(upgradableStats), statTypeNames = new List<string>() };
            foreach (StatType type in upgradableStats)
            {
                group.statPointValueText.Add(GameScenes.Text(window, type.ToString()));
                group.statTypeNames.Add(type + ": ");
            }
            ui.statPointValueTextGroups.Add(group);

            PlayerItemSelectors selectors = new PlayerItemSelectors { parentObject = GameScenes.UI(ui.gameObject, "ItemSelector" + p), itemUIs = new List<DebugItemUI>() };
            for (int j = 0; j < itemsPerChest; j++)
            {
                // Names follow the pattern "P" + p + "Item" + j, so p = 2 and j = 3 gives
                // "P2Item3". Each item stores both indices.
                DebugItemUI itemUI = GameScenes.UI(selectors.parentObject, "P" + p + "Item" + j, typeof(Button), typeof(DebugItemUI)).GetComponent<DebugItemUI>();
                itemUI.itemIndex = j;
                itemUI.playerIndex = p;
                itemUI.itemButton = itemUI.GetComponent<Button>();
                itemUI.selectedImage = GameScenes.Image(itemUI.gameObject, "Selected");
                itemUI.nameText = GameScenes.Text(itemUI.gameObject, "Name");
                itemUI.descriptionText = GameScenes.Text(itemUI.gameObject, "Description");
                selectors.itemUIs.Add(itemUI);
            }
            selectors.parentObject.SetActive(false);
            ui.playerItemSelectors.Add(selectors);

            ui.playerReviveButtons[p] = Button(ui.gameObject, "Revive" + p).gameObject;
            ui.playerReviveButtons[p].SetActive(false);
        }
        // All four upgrade windows start hidden.
        foreach (GameObject window in ui.upgradeWindows)
        {
            window.SetActive(false);
        }

        ui.itemDoneButton = Button(ui.gameObject, "ItemsDone").gameObject;
        ui.itemDoneButton.SetActive(false);
        // The "GAME OVER" text and its button both start hidden.
        ui.gameOverText = GameScenes.Text(ui.gameObject, "GameOver", "GAME OVER").gameObject;
        ui.gameOverText.SetActive(false);
        ui.gameOverButton = Button(ui.gameObject, "GameOverButton").gameObject;
        ui.gameOverButton.SetActive(false);
    }

    static Button Button(GameObject parent, string name)
    {
        // Every debug button is a GameScenes.UI object with a Button component under the given
        // parent.
        return GameScenes.UI(parent, name, typeof(Button)).GetComponent<Button>();
    }

    // One blank flag per ISO 3166-1 country code, named as LeaderboardManager looks them up.
    const string CountryCodes =
        "ad ae af ag ai al am ao aq ar as at au aw ax az ba bb bd be bf bg bh bi bj bl bm bn bo bq br bs bt bv bw by bz ca cc cd cf cg ch ci ck cl cm cn co cr "
        + "cu cv cw cx cy cz de dj dk dm do dz ec ee eg eh er es et fi fj fk fm fo fr ga gb gd ge gf gg gh gi gl gm gn gp gq gr gs gt gu gw gy hk hm hn hr ht hu "
        + "id ie il im in io iq ir is it je jm jo jp ke kg kh ki km kn kp kr kw ky kz la lb lc li lk lr ls lt lu lv ly ma mc md me mf mg mh mk ml mm mn mo mp mq "
        + "mr ms mt mu mv mw mx my mz na nc ne nf ng ni nl no np nr nu nz om pa pe pf pg ph pk pl pm pn pr ps pt pw py qa re ro rs ru rw sa sb sc sd se sg sh si "
        + "sj sk sl sm sn so sr ss st sv sx sy sz tc td tf tg th tj tk tl tm tn to tr tt tv tw tz ua ug um us uy uz va vc ve vg vi vn vu wf ws ye yt za zm zw";
}
