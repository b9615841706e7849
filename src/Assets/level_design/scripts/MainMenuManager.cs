/*
 * Runs the main menu's join screen. It subscribes to PlayerConnectionManager events to fill in
 * each player slot when a player joins or leaves. The start slider slides in when the first player
 * joins and out when the last one leaves. Pressing Space on PC or Debug starts the story first,
 * and pressing it again loads the game through a fade. On Debug, per-player keys toggle sign-in.
 * Player numbers index every per-player array, so each array needs an entry for every possible
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using NDream.AirConsole;

public class MainMenuManager : MonoBehaviour
{
    public static MainMenuManager instance;

    public GameObject JoinCanvas;

    public HelpManager helpManager;
    public StoryManager storyManager;

    public CanvasGroup startScreen;

    public CanvasGroup playerJoinScreen;
    public CanvasGroup loadingScreen;
    public KeyCode[] debugPlayerJoinKeys;
    public Color[] playerColors;
    public CanvasGroup[] playerHeads;
    public Image[] playerJoinImages;
    public Text[] playerJoinText;
    public Slider[] playerSliders;
    public Image[] innerTriangles;
    public Image[] outterTriangles;
    public float slideSpeed;
    public Slider startGameSlider;
    public Text infoText;
    public AnimationCurve easingCurve;
    public BackgroundAnimation background;

    public Sound menuMusic;
    public Sound UIAudio;
    public Sound ambienceAudio;

    public bool storyStarted;

    bool initialJoin = false;
    bool gameStarted = false;
    bool subscribedToPlayerConnections = false;

    int playersJoined = 0;

    Coroutine slideInStartRoutine;
    Coroutine slideOutStartRoutine;

    /// <summary>
    /// The flag makes subscribing idempotent, so Initialize can run more than once without doubling
    /// handlers.
    /// </summary>
    private void SubscribeToPlayerConnections()
    {
        if (subscribedToPlayerConnections == true)
        {
            return;
        }

        PlayerConnectionManager.instance.PlayerJoinSuccess += OnPlayerJoinSuccess;
        PlayerConnectionManager.instance.PlayerLeaveSuccess += OnPlayerLeaveSuccess;
        PlayerConnectionManager.instance.InitialJoin += OnInitialJoin;

        subscribedToPlayerConnections = true;
    }

    /// <summary>
    /// This runs on destroy so the connection manager stops calling into a destroyed menu.
    /// </summary>
    private void UnsubscribeToPlayerConnections()
    {
        if (subscribedToPlayerConnections == false)
        {
            return;
        }

        PlayerConnectionManager.instance.PlayerJoinSuccess -= OnPlayerJoinSuccess;
        PlayerConnectionManager.instance.PlayerLeaveSuccess -= OnPlayerLeaveSuccess;
        PlayerConnectionManager.instance.InitialJoin -= OnInitialJoin;

        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole) == true)
        {
            AirConsole.instance.onReady -= Initialize;
        }

        subscribedToPlayerConnections = false;
    }

    void Awake()
    {
        instance = this;

        // playerHeads is indexed by the slider count, so it needs at least as many entries as
        // playerSliders.
        for (int i = 0; i < playerSliders.Length; i++)
        {
            playerSliders[i].value = 0f;
            playerHeads[i].alpha = 0f;
        }

        startGameSlider.value = 0f;

        // Awake calls Initialize directly; its string parameter is not read.
        Initialize("");
    }

    void Initialize(string code)
    {
        SubscribeToPlayerConnections();

        // If the initial join already happened before subscribing, the handler is called by hand
        // so the join screen still appears.
        if (PlayerConnectionManager.instance.initialJoin == true)
        {
            OnInitialJoin();
        }

        ambienceAudio.PlayLoop(ambienceAudio.audioClips[0]);
        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole) == true)
        {
            AirConsoleManager.instance.GameReady();
        }

        // Players who were already connected are replayed as joins so their slots fill in. Each
        // replayed join also raises playersJoined.
        for (int i = 0; i < PlayerConnectionManager.instance.playerConnections.Length; i++)
        {
            if (PlayerConnectionManager.instance.GetConnectionFromPlayerNumber(i) != null)
            {
                Debug.Log("signing in: debugController" + i);
                OnPlayerJoinSuccess(PlayerConnectionManager.instance.playerConnections[i], false);
            }
        }
    }

    private void OnDestroy()
    {
        UnsubscribeToPlayerConnections();
    }

    // Update is called once per frame
    void Update()
    {
        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.PC) == true ||
            PlatformManager.IsUsingPlatform(PlatformManager.Platform.Debug))
        {
            if (Input.GetKeyDown(KeyCode.Space) == true)
            {
                // storyStarted switches the meaning of Space: the first press starts the story and
                // the next loads the game.
                if (storyStarted == false)
                {
                    StartStory();
                }
                else
                {
                    StartGame();
                }
            }
        }

        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.Debug) == true)
        {
            for (int i = 0; i < debugPlayerJoinKeys.Length; i++)
            {
                if (Input.GetKeyDown(debugPlayerJoinKeys[i]) == true)
                {
                    // If player is not joined, join the player
                    if (PlayerConnectionManager.instance.GetConnectionFromPlayerNumber(i) == null)
                    {
                        Debug.Log("signing in: debugController" + i);
                        PlayerConnectionManager.instance.SignInPlayer(i, "debugController" + i);
                        // This raises the initial-join event, which OnInitialJoin acts on only
                        // once.
                        PlayerConnectionManager.instance.PlayerInitialJoin();
                    }
                    // if player is joined, remove the player
                    else
                    {
                        Debug.Log("signing out: debugController" + i);
                        PlayerConnectionManager.instance.SignOutPlayer(i);
                    }
                }
            }
        }
    }

    public void StartGame()
    {
        // The guard stops a second Space press or call from starting another load.
        if (gameStarted == true)
        {
            return;
        }
        gameStarted = true;
        StartCoroutine(FadeLoad());
    }

    IEnumerator FadeLoad()
    {
        if (menuMusic != null)
        {
            menuMusic.Stop(0.5f);
        }

        // The alpha moves at 2 per second, so a fade from 0 takes about half a second.
        while (loadingScreen.alpha < 1f)
        {
            loadingScreen.alpha = Mathf.MoveTowards(loadingScreen.alpha, 1f, Time.deltaTime * 2.0f);
            yield return null;
        }
        loadingScreen.alpha = 1f;
        yield return null;

        // The story's intro loop is stopped so it does not keep playing across the scene load.
        storyManager.storyTextIntroSound.audioSource.Stop();
        // The scene must be included in the build for LoadScene to find it by name.
        SceneManager.LoadScene("LevelGen");
    }

    public void StartStory()
    {
        // storyStarted is set first, so the next Space press goes to StartGame.
        storyStarted = true;
        background.StartCoroutine(background.HideBackground());
        playerJoinScreen.gameObject.SetActive(false);
        storyManager.ActivateStory();
        InGameDisconnectManager.instance.Clear();
    }

    void OnPlayerJoinSuccess(ControllerConnection newConnection, bool reconnected)
    {
        // UI clip 0 is the join sound and clip 1 is the leave sound, so the clip list needs at
        // least two entries.
        UIAudio.Play(UIAudio.audioClips[0]);

        // playersJoined relies on every join being matched by a leave event; the slide-in and
        // slide-out choices depend on it.
        playersJoined++;

        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole) == true)
        {
            // Set join player text to device nickname
            playerJoinText[newConnection.playerNumber].text = AirConsole.instance.GetNickname(AirConsoleManager.instance.GetAirConsoleDeviceIdFromIrisIndex(newConnection.playerNumber)).ToUpper();
        }
        else
        {
            playerJoinText[newConnection.playerNumber].text = "PLAYER " + (newConnection.playerNumber + 1);
        }

        playerJoinText[newConnection.playerNumber].color = new Color(0f, 0f, 0f);
        playerJoinImages[newConnection.playerNumber].color = playerColors[newConnection.playerNumber];
        playerSliders[newConnection.playerNumber].fillRect.GetComponent<Image>().color = playerColors[newConnection.playerNumber];

        innerTriangles[newConnection.playerNumber].enabled = true;
        outterTriangles[newConnection.playerNumber].enabled = false;

        // Only the change from 0 to 1 player starts the slide-in. A running slide-out is stopped
        // so the two do not fight over startGameSlider.
        if (playersJoined == 1)
        {
            if (slideOutStartRoutine != null)
            {
                StopCoroutine(slideOutStartRoutine);
            }
            slideInStartRoutine = StartCoroutine(SlideInStart());
            infoText.text = "WAITING FOR PLAYER 1 TO START THE GAME";

            if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole))
            {
                // On AirConsole, the generic text is replaced with the master controller's
                // nickname.
                infoText.text = "WAITING FOR " + AirConsoleManager.instance.GetMasterControllerNickname().ToUpper() + " TO START THE GAME";
            }
        }
    }

    void OnPlayerLeaveSuccess(ControllerConnection oldConnection)
    {
        UIAudio.Play(UIAudio.audioClips[1]);

        playerJoinText[oldConnection.playerNumber].text = "SELECT";
        playerJoinText[oldConnection.playerNumber].color = new Color(1f, 1f, 1f);
        playerJoinImages[oldConnection.playerNumber].color = new Color(0f, 0f, 0f);
        playerSliders[oldConnection.playerNumber].fillRect.GetComponent<Image>().color = new Color(0f, 0f, 0f);
        innerTriangles[oldConnection.playerNumber].enabled = false;
        outterTriangles[oldConnection.playerNumber].enabled = true;

        playersJoined--;
        // Only the change to 0 players slides the start slider out.
        if (playersJoined == 0)
        {
            if (slideInStartRoutine != null)
            {
                StopCoroutine(slideInStartRoutine);
            }
            slideOutStartRoutine = StartCoroutine(SlideOutStart());
            infoText.text = "AT LEAST 1 PLAYER REQUIRED TO PLAY";
        }
    }

    void OnInitialJoin()
    {
        // The screens switch from the start screen to the join screen once per menu, however many
        // times the event fires.
        if (initialJoin == false)
        {
            startScreen.alpha = 0f;
            playerJoinScreen.alpha = 1f;
            for (int i = 0; i < playerSliders.Length; i++)
            {
                StartCoroutine(SlideInPlayer(i));
            }
            initialJoin = true;
        }
    }
    /// <summary>
    /// timer gains slideSpeed per second, so the slide takes 1/slideSpeed seconds; a slideSpeed of
    /// 2 gives half a second. The timer can overshoot 1, so the final values are set to exactly 1.
    /// </summary>
    IEnumerator SlideInPlayer(int playerNumber)
    {
        float timer = 0;
        while (timer < 1)
        {
            timer += Time.deltaTime * slideSpeed;
            playerSliders[playerNumber].value = easingCurve.Evaluate(timer);
            playerHeads[playerNumber].alpha = easingCurve.Evaluate(timer);
            yield return null;
        }
        playerSliders[playerNumber].value = 1f;
        playerHeads[playerNumber].alpha = 1f;
    }

    /// <summary>
    /// There is no final snap here; the slider keeps the curve value for the first timer at or
    /// above 1.
    /// </summary>
    IEnumerator SlideInStart()
    {
        float timer = 0;
        while (timer < 1)
        {
            timer += Time.deltaTime * slideSpeed;
            startGameSlider.value = easingCurve.Evaluate(timer);
            yield return null;
        }
    }

    /// <summary>
    /// This mirrors SlideInStart, running the curve from 1 down past 0.
    /// </summary>
    IEnumerator SlideOutStart()
    {
        float timer = 1;
        while (timer > 0)
        {
            timer -= Time.deltaTime * slideSpeed;
            startGameSlider.value = easingCurve.Evaluate(timer);
            yield return null;
        }
    }
}
