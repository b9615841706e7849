/*
 * Drives the turn-order panel as a singleton. After InitializeSession hooks it to session events,
 * it keeps one row per seated player, rotated so that row 0 is whoever has the turn.
 * currentPlayers holds player slot indices in seat order. playerQueueItems is trimmed from its end
 * so its length matches. Turn starts, joins and drops rebuild every row through UpdateQueue.
 * Completed actions refresh only row 0's action count. DisplayAlert slides a timed banner in and
 * out, cancelling any banner already showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NDream.AirConsole;
using UnityEngine.UI;
public class PlayerQueueManager : MonoBehaviour {
    [HideInInspector]
    public static PlayerQueueManager instance;
    public List<PlayerQueueItem> playerQueueItems;
    public Color[] playerBladeColors;
    public Slider infoSlider;
    public Text infoText;
    public Image infoBackground;
    public float animationSpeed;
    public List<int> currentPlayers;
    public Image playerProfilePicture;
    public Sprite ac_DefaultIcon;

    /// <summary>
    /// Handle of the running banner coroutine, kept so a newer alert can stop it.
    /// </summary>
    IEnumerator alertRoutine;
    int currentIndex;
    /// <summary>
    /// Guards against double subscription, which would make each handler run twice per event.
    /// </summary>
    bool subscribedToEvents;
    void SubscribeToEvents() {
        if (subscribedToEvents) { return; }
        GameSession.instance.StartTurn += UpdateQueue;
        GameSession.instance.ActionComplete += UpdateActions;
        InGameDisconnectManager.instance.ContinueAndDropPlayerEvent += RemovePlayer;
        PlayerConnectionManager.instance.PlayerJoinSuccess += OnPlayerJoinSuccess;
        // DestroySession unsubscribes everything, including this handler itself.
        GameSession.instance.DestroySession += UnsubscribeToEvents;
        subscribedToEvents = true;
    }

    void UnsubscribeToEvents() {
        if (!subscribedToEvents) { return; }
        GameSession.instance.StartTurn -= UpdateQueue;
        GameSession.instance.ActionComplete -= UpdateActions;
        InGameDisconnectManager.instance.ContinueAndDropPlayerEvent -= RemovePlayer;
        PlayerConnectionManager.instance.PlayerJoinSuccess -= OnPlayerJoinSuccess;
        GameSession.instance.DestroySession -= UnsubscribeToEvents;
        subscribedToEvents = false;
    }

    /// <summary>
    /// Zeroing each row's slider hides it until SlideInQueueItems animates the occupied rows in.
    /// </summary>
    void Awake() {
        instance = this;

        for (int i = 0; i < playerQueueItems.Count; i++) {
            playerQueueItems[i].slider.value = 0.0f;
        }
    }

    void OnDestroy() {
        UnsubscribeToEvents();
    }

    /// <summary>
    /// GameSession.instance.players must be filled before this call. Each empty slot removes the
    /// last row. For example, with four rows and slots [p, null, p, p], three rows remain and
    /// currentPlayers becomes [0, 2, 3].
    /// </summary>
    public void InitializeSession() {
        SubscribeToEvents();
        print(GameSession.instance.chestSpawner.chestsOpened + " CHESTS OPENED");
        print(GameSession.instance.chestSpawner.chests.Count + " TOTAL CHESTS");

        currentPlayers = new List<int>();
        for (int i = 0; i < GameSession.instance.players.Length; i++) {
            if (GameSession.instance.players[i] == null) {
                playerQueueItems[playerQueueItems.Count - 1].gameObject.SetActive(false);
                playerQueueItems.RemoveAt(playerQueueItems.Count - 1);
            } else {
                currentPlayers.Add(i);
            }
        }
        currentIndex = 0;
        // The null argument is harmless: UpdateQueue reads the turn creature from the session, not
        // from its parameter.
        UpdateQueue(null);

        LeaderboardManager.instance.Initialize();

        StartCoroutine(SlideInQueueItems());
    }

    public void UpdateQueue(Creature nextCreature) {
        if (playerQueueItems.Count == 0) { return; }
        // A playerIndex of -1 means the turn creature holds no player slot, so the rows keep their
        // last state.
        if (GameSession.instance.turnCreature.playerIndex == -1) { return; }

        // Rotates the seat order so the turn holder comes first. For example, with currentPlayers
        // [0, 2, 3] and slot 2 on turn, currentIndex is 1 and the rows get slots 2, 3, 0.
        currentIndex = currentPlayers.IndexOf(GameSession.instance.turnCreature.playerIndex);

        for (int i = 0; i < currentPlayers.Count; i++) {
            int index = (currentIndex + i) % currentPlayers.Count;
            playerQueueItems[i].creature = GameSession.instance.players[currentPlayers[index]].creature;
            if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole)) {
                playerQueueItems[i].PlayerName.text = AirConsoleManager.instance.GetAirConsoleNameFromIrisIndex(currentPlayers[index]).ToUpper();
            } else {
                // The label uses the one-based slot number, so slot 0 shows as PLAYER 01.
                playerQueueItems[i].PlayerName.text = "PLAYER 0" + (currentPlayers[index] + 1).ToString();
            }

            playerQueueItems[i].SetPlayerHealth();
            playerQueueItems[i].background.color = playerBladeColors[currentPlayers[index]];
            // The turn holder's row gets alpha 0.8. A dead creature's row gets 0.2, checked
            // afterwards, so it wins even for row 0.
            if (i == 0) {
                playerQueueItems[0].background.color = new Color(playerBladeColors[currentPlayers[index]].r, playerBladeColors[currentPlayers[index]].g, playerBladeColors[currentPlayers[index]].b, 0.8f);
            }
            if (playerQueueItems[i].creature.dead) {
                playerQueueItems[i].background.color = new Color(playerBladeColors[currentPlayers[index]].r, playerBladeColors[currentPlayers[index]].g, playerBladeColors[currentPlayers[index]].b, 0.2f);
            }
        }


        playerQueueItems[0].actionsValue.text = GameSession.instance.turnCreature.actionsLeft.ToString();

        DisplayAlert("IT IS " + playerQueueItems[0].PlayerName.text + "'S Turn", 3f);
        // The banner colour is picked by slot index, not by row position.
        infoBackground.color = playerBladeColors[GameSession.instance.turnCreature.playerIndex];
        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole)) {
            int airConsoleDeviceId = AirConsoleManager.instance.GetAirConsoleDeviceIdFromIrisIndex(GameSession.instance.turnCreature.playerIndex);
            playerProfilePicture.sprite = AirConsoleManager.instance.playerProfileSprites[airConsoleDeviceId];
        } else {
            playerProfilePicture.sprite = ac_DefaultIcon;
        }
    }

    public void UpdateActions(Creature actingCreature) {
        // When the session turn counter is at or past the player count, the action text is left
        // unchanged.
        if (GameSession.instance.turn >= currentPlayers.Count) {
            return;
        }
        playerQueueItems[0].actionsValue.text = GameSession.instance.turnCreature.actionsLeft.ToString();
    }

    /// <summary>
    /// Resetting the slider to 0 makes the new message slide in from hidden rather than resuming
    /// mid-way.
    /// </summary>
    public void DisplayAlert(string message, float messageDuration = 3f) {
        if (alertRoutine != null) {
            StopCoroutine(alertRoutine);
            infoSlider.value = 0.0f;
        }
        alertRoutine = DisplayAlertRoutine(message.ToUpper(), messageDuration);
        StartCoroutine(alertRoutine);
    }

    /// <summary>
    /// Slides in, holds for messageDuration seconds, then slides out. Each phase ends on an exact 1
    /// or 0, which MoveTowards reaches.
    /// </summary>
    public IEnumerator DisplayAlertRoutine(string message, float messageDuration) {
        infoText.text = message;

        //slide In
        while (infoSlider.value != 1.0f) {
            infoSlider.value = Mathf.MoveTowards(infoSlider.value, 1.0f, Time.deltaTime * animationSpeed);
            yield return 0;
        }

        yield return new WaitForSeconds(messageDuration);

        //slide Out
        while (infoSlider.value != 0.0f) {
            infoSlider.value = Mathf.MoveTowards(infoSlider.value, 0.0f, Time.deltaTime * animationSpeed);
            yield return 0;
        }
    }

    /// <summary>
    /// After a 0.1 s pause the rows appear one by one, 0.15 s apart. Only the first
    /// currentPlayers.Count rows animate.
    /// </summary>
    public IEnumerator SlideInQueueItems() {
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < currentPlayers.Count; i++) {
            StartCoroutine(playerQueueItems[i].Slide(1.0f));
            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Drops the slot and hides the last row, then UpdateQueue refills the remaining rows in turn
    /// order. A slot that is not listed changes nothing.
    /// </summary>
    public void RemovePlayer(ControllerConnection oldConnection) {
        if (currentPlayers.Contains(oldConnection.playerNumber)) {
            currentPlayers.RemoveAt(currentPlayers.IndexOf(oldConnection.playerNumber));
            playerQueueItems[playerQueueItems.Count - 1].gameObject.SetActive(false);
            playerQueueItems.RemoveAt(playerQueueItems.Count - 1);
            UpdateQueue(GameSession.instance.turnCreature);
        }
    }

    /// <summary>
    /// Same as the overload above for a bare slot index. List.Remove drops the first match, like
    /// RemoveAt(IndexOf).
    /// </summary>
    public void RemovePlayer(int oldPlayer) {
        if (currentPlayers.Contains(oldPlayer)) {
            currentPlayers.Remove(oldPlayer);
            playerQueueItems[playerQueueItems.Count - 1].gameObject.SetActive(false);
            playerQueueItems.RemoveAt(playerQueueItems.Count - 1);
            UpdateQueue(GameSession.instance.turnCreature);
        }
    }

    /// <summary>
    /// Only redraws the rows for the current turn; it changes neither currentPlayers nor the row
    /// list.
    /// </summary>
    void OnPlayerJoinSuccess(ControllerConnection newConnection, bool reconnected = false) {
        UpdateQueue(GameSession.instance.turnCreature);
    }
}
