/*
 * Runs the end-of-floor and game-over results screen. Start subscribes it to GameSession:
 * EndSession shows floor results, EndGame shows totals, and StartSession hides everything.
 * TallyAndResetStats adds the per-floor creature stats into the gameStats component and the chest
 * counts into lootChestStats, then zeroes the sources, so the game-over screen reads sums over
 * every floor. ShowPostMatch must pick the player of the round and fill the floor stats before
 * that reset, because both read the per-floor values. Everything then fades and slides in through
 * staggered coroutines, ending with the best-player reveal or the leaderboard panels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using NDream.AirConsole;

public class PostMatchManager : MonoBehaviour {
    public static PostMatchManager instance;
    public PostMatchStatElement[] postMatchElements;
    public CanvasGroup[] backgroundElements;

    public Player player;
    public Animator playerAnimator;
    public string[] animationTriggers;
    public Image Background_PlayerOfRound;
    public Image Background02_PlayerOfRound;
    public Text playerOfRoundName;
    public Text playerOfRoundText;
    public Slider playerOfRoundSlider;
    public Slider playerNameSlider;
    /// <summary>
    /// Player slot chosen by CalculatePlayerOfRound. It indexes the sprites, the virus colours and
    /// the session players.
    /// </summary>
    public int playerOfRoundIndex;

    /// <summary>
    /// The winner's equipped gun type as an int. It indexes both animationTriggers and gunClips, so
    /// both arrays need an entry for every type.
    /// </summary>
    public int playerOfRoundGunType;

    public GameObject playerOfRoundRenderTexture;
    public Image playerOfRoundImage;
    public Sprite[] playerOfRoundSprites;

    public Slider startSlider;
    public Image[] playerTriangles;
    public Text continueText;
    public Text waitingText;
    public float animationSpeed;

    public AnimationCurve animationCurve;

    public CanvasGroup postMatchCanvas;
    public Sound gunSound;
    public AudioClip[] gunClips;

    /// <summary>
    /// A Creature component on this object that this class uses only as a running total of kills,
    /// damage and healing across floors.
    /// </summary>
    public Creature gameStats;

    /// <summary>
    /// Set once the start bar begins to slide, so later ready-ups don't launch a second animation.
    /// </summary>
    bool startSliding;
    public GridLayoutGroup statList;

    object mpLeaderBoards;

    bool subscribedToGameSession;
    void SubscribeToEvents() {
        if (subscribedToGameSession) { return; }
        GameSession.instance.EndSession += OnEndSession;
        GameSession.instance.EndGame += OnEndGame;
        GameSession.instance.StartSession += OnStartSession;
        GameSession.instance.DestroySession += UnsubscribeToEvents;
        subscribedToGameSession = true;
    }

    void UnsubscribeToEvents() {
        if (!subscribedToGameSession) { return; }
        GameSession.instance.EndSession -= OnEndSession;
        GameSession.instance.EndGame -= OnEndGame;
        GameSession.instance.StartSession -= OnStartSession;
        GameSession.instance.DestroySession -= UnsubscribeToEvents;
        subscribedToGameSession = false;
    }

    void OnEndSession() {
        ClearPlayerTriangles();
        ShowPostMatch();
    }

    void OnEndGame() {
        ShowEndGame();

    }

    void OnStartSession() {
        HidePostMatch();
    }

    /// <summary>
    /// Hiding here makes the screen start invisible. HidePostMatch also fills leaderboardElement
    /// from the LeaderboardManager on this same object. That component must exist, and it may hold
    /// at most four leaderboards.
    /// </summary>
    void Awake() {
        instance = this;
        HidePostMatch();
    }

    /// <summary>
    /// Adds a Creature when none exists, so gameStats is non-null before any tally. Subscribing
    /// here requires GameSession.instance to exist already.
    /// </summary>
    void Start() {
        gameStats = GetComponent<Creature>();
        if (gameStats == null) {
            gameStats = (Creature)gameObject.AddComponent(typeof(Creature));
        }
        SubscribeToEvents();
    }
    public void ShowPostMatch() {
        player.gameObject.SetActive(true);
        postMatchCanvas.alpha = 1.0f;

        // Order matters: the winner, the shown stats and the chest ratio all read per-floor
        // values, which TallyAndResetStats zeroes next.
        CalculatePlayerOfRound();
        SetPlayerOfTheRound();
        SetPostMatchStats();
        TallyAndResetStats();

        StartCoroutine(slideInElements(0.0f));
    }

    void HidePostMatch() {
        for (int i = 0; i < postMatchElements.Length; i++) {
            postMatchElements[i].canvas.alpha = 0.0f;
        }

        for (int i = 0; i < backgroundElements.Length; i++) {
            backgroundElements[i].alpha = 0.0f;
        }

        LeaderboardManager leaderboardManager = GetComponent<LeaderboardManager>();
        for (int i = 0; i < leaderboardManager.leaderboards.Length; i++) {
            leaderboardElement[i] = leaderboardManager.leaderboards[i].GetComponent<PostMatchStatElement>();
            leaderboardElement[i].canvas.alpha = 0.0f;
        }

        playerOfRoundSlider.value = 0.0f;
        playerNameSlider.value = 0.0f;
        startSlider.value = 0.0f;
        startSliding = false;

        postMatchCanvas.alpha = 0.0f;
        player.gameObject.SetActive(false);

    }
    /// <summary>
    /// Index 0 counts chests opened and index 1 counts chests spawned, both summed over floors.
    /// </summary>
    public int[] lootChestStats = new int[2];
    public void ShowEndGame() {
        postMatchElements[0].header.text = "GAME OVER";
        postMatchElements[1].header.text = "FLOORS COMPLETE";
        postMatchElements[2].header.text = "TOTAL DAMAGE DEALT";
        postMatchElements[3].header.text = "TOTAL ENEMIES KILLED";
        postMatchElements[4].header.text = "TOTAL LOOT CHESTS";

        postMatchElements[4].gameObject.SetActive(true);
        player.gameObject.SetActive(true);
        waitingText.gameObject.SetActive(false);
        statList.constraintCount = 2;

        postMatchCanvas.alpha = 1.0f;

        playerOfRoundSlider.value = 0.0f;

        // Chest counts are folded in and zeroed here. The TallyAndResetStats call below then adds
        // the zeroed values, so each chest counts once.
        lootChestStats[0] += GameSession.instance.chestSpawner.chestsOpened;
        GameSession.instance.chestSpawner.chestsOpened = 0;
        lootChestStats[1] += GameSession.instance.chestSpawner.chests.Count;
        GameSession.instance.chestSpawner.chests = new List<ItemCache>();

        TallyAndResetStats();
        SetGameOverStats();

        // Floors cleared since the difficulty's starting floor. For example, level 7 with a
        // starting floor of 5 gives 2. It is sent with the total kills as the high-score entry.
        int difficulty = GameSession.instance.level - GameSession.instance.difficultyStartingFloors[GameOptions.instance.currentDifficultySetting];

        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole)) {
            AirConsoleManager.instance.EndGameHighScores(gameStats.kills, difficulty, LeaderboardManager.instance.uids);
        }

        StartCoroutine(slideInElements(1.5f));
    }

    /// <summary>
    /// The first ready-up starts the start bar once. Every call tints that player's triangle with
    /// its colour; ClearPlayerTriangles resets it to black at the next floor's end.
    /// </summary>
    public void ReadyUpPlayer(int index) {
        if (startSlider.value == 0.0f && !startSliding) {
            startSliding = true;
            StartCoroutine(SlideInStartBar());
        }

        playerTriangles[index].color = GameSession.instance.virusColors[index];
    }


    public void PlayersReady() {
        continueText.text = "CONTINUE";
        // Names the nickname of the AirConsole master controller device as the one who must
        // continue.
        waitingText.text = "WAITING FOR " + NDream.AirConsole.AirConsole.instance.GetNickname(NDream.AirConsole.AirConsole.instance.GetMasterControllerDeviceId()).ToUpper() + " TO CONTINUE";
    }

    void ClearPlayerTriangles() {
        for (int i = 0; i < playerTriangles.Length; i++) {
            playerTriangles[i].color = Color.black;
        }
    }
    /// <summary>
    /// Sums only players still seated in the queue manager's currentPlayers, so dropped players'
    /// stats are left out. The floor label is one-based: level 0 reads FLOOR 1.
    /// </summary>
    void SetPostMatchStats() {
        postMatchElements[0].value.text = "FLOOR " + (GameSession.instance.level + 1).ToString() + " COMPLETED";
        int damageDealt = 0;
        int kills = 0;
        for (int i = 0; i < PlayerQueueManager.instance.currentPlayers.Count; i++) {
            damageDealt += GameSession.instance.players[PlayerQueueManager.instance.currentPlayers[i]].creature.totalDamageDone;
            kills += GameSession.instance.players[PlayerQueueManager.instance.currentPlayers[i]].creature.kills;
        }

        postMatchElements[1].value.text = damageDealt.ToString();
        postMatchElements[2].value.text = kills.ToString();
        postMatchElements[3].value.text = GameSession.instance.chestSpawner.chestsOpened.ToString() + "/" + GameSession.instance.chestSpawner.chests.Count.ToString();
    }

    void SetGameOverStats() {
        // Same floors-cleared figure that is sent with the high scores.
        postMatchElements[1].value.text = (GameSession.instance.level - GameSession.instance.difficultyStartingFloors[GameOptions.instance.currentDifficultySetting]).ToString();
        postMatchElements[2].value.text = gameStats.totalDamageDone.ToString();
        postMatchElements[3].value.text = gameStats.kills.ToString();
        postMatchElements[4].value.text = lootChestStats[0].ToString() + "/" + lootChestStats[1].ToString();
    }

    /// <summary>
    /// Scores each seated player by mapping kills, damage dealt and healing onto 0..1 against the
    /// best value of that stat, then summing, so the top possible score is 3. For example, kills 4
    /// and 2 with damage 10 and 30 score 1 + 0.33 and 0.5 + 1. Clamping the best to 1 keeps the
    /// range non-empty when everyone scored 0. playerValues is indexed by slot, and empty slots
    /// hold -1. A creature's playerIndex must equal its slot position.
    /// </summary>
    void CalculatePlayerOfRound() {
        List<float> playerValues = new List<float>();
        List<Creature> players = new List<Creature>();
        for (int i = 0; i < GameSession.instance.players.Length; i++) {
            if (GameSession.instance.players[i] != null) {
                players.Add(GameSession.instance.players[i].creature);
                playerValues.Add(0.0f);
            } else {
                playerValues.Add(-1.0f);
            }
        }
        players.Sort((Creature x, Creature y) => y.kills.CompareTo(x.kills));
        float highestValue = players[0].kills;
        if (highestValue < 1.0f) {
            highestValue = 1.0f;
        }
        for (int i = 0; i < players.Count; i++) {
            playerValues[players[i].playerIndex] += Map.map((float)players[i].kills, 0.0f, highestValue, 0.0f, 1.0f);
        }

        players.Sort((Creature x, Creature y) => y.totalDamageDone.CompareTo(x.totalDamageDone));
        highestValue = players[0].totalDamageDone;
        if (highestValue < 1.0f) {
            highestValue = 1.0f;
        }
        for (int i = 0; i < players.Count; i++) {
            playerValues[players[i].playerIndex] += Map.map((float)players[i].totalDamageDone, 0.0f, highestValue, 0.0f, 1.0f);
        }
        players.Sort((Creature x, Creature y) => y.totalHealed.CompareTo(x.totalHealed));
        highestValue = players[0].totalHealed;
        if (highestValue < 1.0f) {
            highestValue = 1.0f;
        }
        for (int i = 0; i < players.Count; i++) {
            playerValues[players[i].playerIndex] += Map.map((float)players[i].totalHealed, 0.0f, highestValue, 0.0f, 1.0f);
        }

        // Starts from the top healer, since that was the last sort, and walks the healing order.
        // On a tie the current pick is replaced with probability one half each time, so tied
        // players checked later are likelier to win.
        playerOfRoundIndex = players[0].playerIndex;
        for (int i = 1; i < players.Count; i++) {
            if (playerValues[players[i].playerIndex] > playerValues[GameSession.instance.players[playerOfRoundIndex].creature.playerIndex]) {
                playerOfRoundIndex = players[i].playerIndex;
            } else if (playerValues[players[i].playerIndex] == playerValues[GameSession.instance.players[playerOfRoundIndex].creature.playerIndex]) {
                if (Random.value > 0.5f) {
                    playerOfRoundIndex = players[i].playerIndex;
                }
            }
        }
    }


    /// <summary>
    /// Moves each seated player's floor stats into gameStats and the chest counts into
    /// lootChestStats, then zeroes the sources so the next floor starts at 0. A second call with no
    /// new play adds nothing.
    /// </summary>
    void TallyAndResetStats() {
        lootChestStats[0] += GameSession.instance.chestSpawner.chestsOpened;
        print(lootChestStats[0] + " CHESTS OPENED");
        GameSession.instance.chestSpawner.chestsOpened = 0;
        print(lootChestStats[1] + " CHEST COUNT");
        lootChestStats[1] += GameSession.instance.chestSpawner.chests.Count;
        GameSession.instance.chestSpawner.chests = new List<ItemCache>();

        for (int i = 0; i < GameSession.instance.players.Length; i++) {
            if (GameSession.instance.players[i] != null) {
                gameStats.kills += GameSession.instance.players[i].creature.kills;
                gameStats.totalDamageDone += GameSession.instance.players[i].creature.totalDamageDone;
                gameStats.totalHealed += GameSession.instance.players[i].creature.totalHealed;

                GameSession.instance.players[i].creature.kills = 0;
                GameSession.instance.players[i].creature.totalDamageDone = 0;
                GameSession.instance.players[i].creature.totalHealed = 0;
            }
        }
    }

    /// <summary>
    /// On Android TV a per-slot sprite replaces the 3D model. Elsewhere the model copies the
    /// winner's equipped gun, scaled up twofold and moved onto the PostMatch layer.
    /// </summary>
    void SetPlayerOfTheRound() {

        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AndroidTV)) {
            playerOfRoundRenderTexture.SetActive(false);
            player.gameObject.SetActive(false);
            playerOfRoundImage.gameObject.SetActive(true);
            playerOfRoundImage.sprite = playerOfRoundSprites[playerOfRoundIndex];
        } else {
            player.SetModels(playerOfRoundIndex);
            player.creature.creatureGun.EquipGun(GameSession.instance.players[playerOfRoundIndex].creature.creatureGun.currentGunItem, true, true);
            playerOfRoundGunType = (int)GameSession.instance.players[playerOfRoundIndex].creature.creatureGun.currentGunItem.type;
            player.creature.creatureGun.currentGunModel.transform.localScale = player.creature.creatureGun.currentGunModel.transform.localScale * 2.0f;
            SetGunLayer(player.creature.creatureGun.currentGunModel.gameObject);
        }

        Background_PlayerOfRound.color = GameSession.instance.virusColors[playerOfRoundIndex];
        Background02_PlayerOfRound.color = Background_PlayerOfRound.color;
        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole)) {

            playerOfRoundName.text = NDream.AirConsole.AirConsole.instance.GetNickname(AirConsoleManager.instance.GetAirConsoleDeviceIdFromIrisIndex(playerOfRoundIndex)).ToUpper();
        } else {
            // Shows the zero-based slot, so the first slot reads PLAYER 0.
            playerOfRoundName.text = "PLAYER " + playerOfRoundIndex;
        }
    }

    /// <summary>
    /// Recurses through every descendant, so each mesh of the gun ends up on the PostMatch layer.
    /// </summary>
    void SetGunLayer(GameObject gunObj) {
        gunObj.layer = LayerMask.NameToLayer("PostMatch");

        for (int i = 0; i < gunObj.transform.childCount; i++) {
            SetGunLayer(gunObj.transform.GetChild(i).gameObject);
        }
    }



    /// <summary>
    /// Waits for the delay, then fades the backgrounds 0.1–0.2 s apart and slides the stat elements
    /// 0.5 s apart. Inactive elements are skipped but still cost the wait. After 1 s it runs the
    /// best-player reveal for a finished floor, or the first two leaderboard panels 0.5 s apart
    /// once the game is over.
    /// </summary>
    IEnumerator slideInElements(float delay) {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < backgroundElements.Length; i++) {
            StartCoroutine(FadeInBackground(i));
            yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
        }

        for (int i = 0; i < postMatchElements.Length; i++) {
            if (postMatchElements[i].gameObject.activeInHierarchy) {
                postMatchElements[i].StartCoroutine(postMatchElements[i].SlideIn(animationSpeed, animationCurve, 100.0f));

            }
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(1.0f);

        if (!GameSession.instance.gameOver) {
            StartCoroutine(slideInBestPlayer());
        } else {
            print("HIT ELSE");
            StartCoroutine(leaderboardElement[0].SlideIn(animationSpeed, animationCurve, 100.0f));
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(leaderboardElement[1].SlideIn(animationSpeed, animationCurve, 100.0f));
        }
    }

    /// <summary>
    /// Fades one background to full opacity at animationSpeed per second. It ends on an exact 1,
    /// which MoveTowards reaches.
    /// </summary>
    IEnumerator FadeInBackground(int index) {
        while (backgroundElements[index].alpha != 1.0f) {
            backgroundElements[index].alpha = Mathf.MoveTowards(backgroundElements[index].alpha, 1.0f, Time.deltaTime * animationSpeed);
            yield return null;
        }
    }


    /// <summary>
    /// Each slider follows animationCurve for about 1/animationSpeed seconds. The timer can pass 1
    /// on the last frame, so the curve is sampled slightly past its end. Afterwards the winner's
    /// gun-type trigger fires and its clip plays at volume argument 0.5.
    /// </summary>
    IEnumerator slideInBestPlayer() {
        float timer = 0.0f;

        while (timer <= 1.0f) {
            timer += Time.deltaTime * animationSpeed;
            playerOfRoundSlider.value = animationCurve.Evaluate(timer);
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        timer = 0.0f;

        while (timer <= 1.0f) {
            timer += Time.deltaTime * animationSpeed;
            playerNameSlider.value = animationCurve.Evaluate(timer);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        playerAnimator.SetTrigger(animationTriggers[playerOfRoundGunType]);
        gunSound.Play(gunClips[playerOfRoundGunType], 0.5f);
    }


    /// <summary>
    /// Fills the start bar at animationSpeed per second until it reaches exactly 1.
    /// </summary>
    IEnumerator SlideInStartBar() {
        while (startSlider.value != 1.0f) {
            startSlider.value = Mathf.MoveTowards(startSlider.value, 1.0f, Time.deltaTime * animationSpeed);
            yield return null;
        }
    }

    /// <summary>
    /// Four panels filled by HidePostMatch. Panels 0–1 and 2–3 are shown as alternating pairs.
    /// </summary>
    public PostMatchStatElement[] leaderboardElement = new PostMatchStatElement[4];
    /// <summary>
    /// After 4 s it swaps the visible pair every 5 s without end, until the coroutine is stopped or
    /// the object is disabled.
    /// </summary>
    public IEnumerator CycleLeaderboards() {
        yield return new WaitForSeconds(4.0f);
        while (true) {
            yield return new WaitForSeconds(5.0f);
            leaderboardElement[0].canvas.alpha = 0.0f;
            leaderboardElement[1].canvas.alpha = 0.0f;
            leaderboardElement[2].canvas.alpha = 1.0f;
            leaderboardElement[3].canvas.alpha = 1.0f;
            yield return new WaitForSeconds(5.0f);
            leaderboardElement[0].canvas.alpha = 1.0f;
            leaderboardElement[1].canvas.alpha = 1.0f;
            leaderboardElement[2].canvas.alpha = 0.0f;
            leaderboardElement[3].canvas.alpha = 0.0f;
        }
    }
}
