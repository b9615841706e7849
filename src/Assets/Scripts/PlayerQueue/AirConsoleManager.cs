/*
 * Persistent singleton that links AirConsole phones to the game's managers. Init subscribes once
 * to connect, disconnect, message and high-score callbacks. Join and Leave map phone device ids to
 * player numbers through PlayerConnectionManager, and PlayerOf maps them back. OnMessage routes
 * each phone message by whether the main menu or a game session exists. SubscribeToPlayerActions
 * and InitializeSession forward game events back to the phones. The postMatch flag opens the
 * stat-upgrade, ready and continue messages between the end of a session and the start of the next
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NDream.AirConsole;

// Joins AirConsole to the game. Phones send {"action": ...}: join, leave, start, difficulty {index}, move,
// ability {id}, dpad {direction}, confirm, cancel, skip, selectItem {index}, confirmItems, upgradeStat {stat},
// ready, continue, revive, restart, menu; they get {"action": ...}: menu {player, master}, game {player, gun},
// turn {player}, state {state}, items {items}, itemSelected {index, player}, revive, postMatch {statPoints},
// allReady, gameOver.
public class AirConsoleManager : MonoBehaviour {
    public static AirConsoleManager instance;

    public enum DebugType { Log, Error }

    public Dictionary<int, Sprite> playerProfileSprites = new Dictionary<int, Sprite>();

    // player number ("Iris index") -> device id of the phone that joined as that player
    Dictionary<int, int> deviceIds = new Dictionary<int, int>();
    /// <summary>
    /// Keeps Init's subscriptions from being added twice, which would handle every AirConsole event
    /// twice.
    /// </summary>
    bool initialized;
    /// <summary>
    /// Set by OnEndSession; cleared by InitializeSession and by an accepted continue. Leave also
    /// reads it to decide how a departing player is marked ready.
    /// </summary>
    bool postMatch;

    void Awake() {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void Init() {
        if (initialized) { return; }
        AirConsole.instance.onConnect += OnConnect;
        AirConsole.instance.onDisconnect += Leave;
        AirConsole.instance.onMessage += OnMessage;
        // High-score results go to LeaderboardManager: a stored score triggers a new request, and
        // returned scores fill the listing.
        AirConsole.instance.onHighScoreStored += highScore => LeaderboardManager.instance.RequestHighScores(highScore);
        AirConsole.instance.onHighScores += highScores => LeaderboardManager.instance.PopulateListing(highScores);
        initialized = true;
    }

    public void AirConsoleDebugLog(string message, DebugType type) {
        if (type == DebugType.Error) {
            Debug.LogError(message);
        } else {
            Debug.Log(message);
        }
    }

    public void GameReady() {
        // Each phone gets its own player number and learns whether it is the master controller.
        int master = AirConsole.instance.GetMasterControllerDeviceId();
        foreach (int deviceId in AirConsole.instance.GetControllerDeviceIds()) {
            // A phone that has not joined gets player -1.
            AirConsole.instance.Message(deviceId, Msg("menu", "player", PlayerOf(deviceId), "master", deviceId == master));
        }
    }

    public void InitializeSession() {
        postMatch = false;
        for (int i = 0; i < GameSession.instance.players.Length; i++) {
            if (GameSession.instance.players[i] != null) {
                // the default picture until the player's own has loaded
                int deviceId = GetAirConsoleDeviceIdFromIrisIndex(i);
                playerProfileSprites[deviceId] = ProfilePictureManager.instance.defaultSprite;
                // deviceId is declared inside the loop, so each download callback writes to its
                // own player's entry and not the last one.
                StartCoroutine(LoadProfilePicture(GetUidFromIrisIndex(i), sprite => playerProfileSprites[deviceId] = sprite));
                GameSession.instance.players[i].creature.CreatureDeath += OnPlayerDeath;
            }
        }
        SendPlayers();
    }

    public void SubscribeToPlayerActions() {
        // Every phone is told the player index of the creature whose turn begins.
        GameSession.instance.AdvancedTurn += (previous, next) => AirConsole.instance.Broadcast(Msg("turn", "player", next.playerIndex));
        GameSession.instance.EndSession += OnEndSession;
        GameSession.instance.EndGame += () => AirConsole.instance.Broadcast(Msg("gameOver"));
        PlayerActionManager.instance.PlayerMove += SendActionState;
        PlayerActionManager.instance.PlayerAbility += (player, abilityID) => SendActionState(player);
        PlayerActionManager.instance.PlayerConfirm += SendActionState;
        PlayerActionManager.instance.PlayerCancel += SendActionState;
        // Every phone receives the chest's items as each item's airConsoleData.
        ItemCacheManager.instance.ItemCacheOpen += itemCache => AirConsole.instance.Broadcast(Msg("items", "items", itemCache.items.Select(item => item.airConsoleData).ToList()));
        ItemCacheManager.instance.PlayerSelectedItem += (itemIndex, player) => AirConsole.instance.Broadcast(Msg("itemSelected", "index", itemIndex, "player", player));
        // After a chest closes, each player is sent their gun data again.
        ItemCacheManager.instance.ItemCacheClose += SendPlayers;
    }

    public int GetAirConsoleDeviceIdFromIrisIndex(int irisIndex) {
        // Returns -1 when no phone has joined as that player.
        return deviceIds.ContainsKey(irisIndex) ? deviceIds[irisIndex] : -1;
    }

    public string GetAirConsoleNameFromIrisIndex(int irisIndex) {
        return AirConsole.instance.GetNickname(GetAirConsoleDeviceIdFromIrisIndex(irisIndex));
    }

    public string GetAirConsoleNameFromControllerId(string controllerId) {
        // The controller ID is the device id as text, as Join stores it; text that is not a number
        // makes int.Parse throw.
        return AirConsole.instance.GetNickname(int.Parse(controllerId));
    }

    public string GetMasterControllerNickname() {
        return AirConsole.instance.GetNickname(AirConsole.instance.GetMasterControllerDeviceId());
    }

    public string GetUidFromIrisIndex(int irisIndex) {
        // A player with no joined phone gets a fixed fallback string in place of a UID.
        return deviceIds.ContainsKey(irisIndex) ? AirConsole.instance.GetUID(deviceIds[irisIndex]) : "poop";
    }

    // the game's floors and kills, stored for the current difficulty; each stored score goes to the leaderboard
    public void EndGameHighScores(int kills, int floors, List<string> uids) {
        // Two boards per difficulty, named by the difficulty name plus "_floors" or "_kills", both
        // under the version tag "version-" plus the version number.
        string difficulty = GameOptions.instance.difficultySettings[GameOptions.instance.currentDifficultySetting];
        string version = "version-" + LeaderboardManager.instance.versionNumber.ToString();
        AirConsole.instance.StoreHighScore(difficulty + "_floors", version, floors, uids);
        AirConsole.instance.StoreHighScore(difficulty + "_kills", version, kills, uids);
    }

    public void RequestHighScores(string levelName, string levelVersion, List<string> uids, List<string> ranks, int total, int top) {
        AirConsole.instance.RequestHighScores(levelName, levelVersion, uids, ranks, total, top);
    }

    public IEnumerator GetProfilePicFromUserId(string uid, Image image) {
        // Returns the enumerator without running it; nothing happens until the caller starts it as
        // a coroutine.
        return LoadProfilePicture(uid, sprite => image.sprite = sprite);
    }

    IEnumerator LoadProfilePicture(string uid, Action<Sprite> setSprite) {
        // Requests the profile picture at size 256. The using block disposes the request once the
        // coroutine finishes.
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(AirConsole.instance.GetProfilePicture(uid, 256))) {
            yield return www.SendWebRequest();
            // On failure the default sprite is passed, so the setter is called exactly once either
            // way.
            if (www.isNetworkError || www.isHttpError) {
                AirConsoleDebugLog("Could not load profile picture " + www.url + ": " + www.error, DebugType.Log);
                setSprite(ProfilePictureManager.instance.defaultSprite);
            } else {
                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                // Uses the whole texture, with the pivot at its centre.
                setSprite(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
            }
        }
    }

    int PlayerOf(int deviceId) {
        foreach (KeyValuePair<int, int> pair in deviceIds) {
            // A mapping whose player slot is now empty is not counted, so a phone that signed out
            // gets -1 even though its device id is still stored.
            if (pair.Value == deviceId && PlayerConnectionManager.instance.GetConnectionFromPlayerNumber(pair.Key) != null) {
                return pair.Key;
            }
        }
        return -1;
    }

    void OnConnect(int deviceId) {
        // Only while the main menu exists; every phone is sent its menu state again, including the
        // new one.
        if (MainMenuManager.instance != null) {
            GameReady();
        }
    }

    void Join(int deviceId) {
        // Takes the lowest empty player slot. If every slot is full, nothing is signed in and the
        // phone still gets a menu message with player -1.
        for (int i = 0; i < PlayerConnectionManager.instance.maxPlayers; i++) {
            if (PlayerConnectionManager.instance.GetConnectionFromPlayerNumber(i) == null) {
                // The mapping is written before SignInPlayer, so join listeners can already look
                // up this phone's device id.
                deviceIds[i] = deviceId;
                PlayerConnectionManager.instance.SignInPlayer(i, deviceId.ToString());
                // Raised on every successful join, not only the first.
                PlayerConnectionManager.instance.PlayerInitialJoin();
                break;
            }
        }
        GameReady();
    }

    void Leave(int deviceId) {
        // Handles both an AirConsole disconnect and a leave message from the phone.
        int player = PlayerOf(deviceId);
        if (player != -1) {
            PlayerConnectionManager.instance.SignOutPlayer(player);
            // a player who left the game is no longer waited for
            if (GameSession.instance != null) {
                // After a match, ReadyUp also updates the post-match screen and may complete the
                // all-ready check.
                if (postMatch) {
                    ReadyUp(player);
                } else {
                    // During play, only the flag is set, so the next readiness check does not wait
                    // for this player.
                    GameSession.instance.playersReadyForNextSession[player] = true;
                }
            }
        }
        if (MainMenuManager.instance != null) {
            GameReady();
        }
    }

    void OnMessage(int deviceId, JToken data) {
        string action = (string)data["action"];
        // -1 for a phone that has not joined as a player.
        int player = PlayerOf(deviceId);
        bool master = deviceId == AirConsole.instance.GetMasterControllerDeviceId();
        GameSession session = GameSession.instance;

        // Leave is accepted in any state, before the menu and session checks.
        if (action == "leave") {
            Leave(deviceId);
        } else if (MainMenuManager.instance != null) {
            // Only a phone that is not yet a player can join.
            if (action == "join" && player == -1) {
                Join(deviceId);
            } else if (action == "start" && master) {
                // The master's first start begins the story; a start after the story has begun
                // starts the game.
                if (MainMenuManager.instance.storyStarted) {
                    MainMenuManager.instance.StartGame();
                } else {
                    MainMenuManager.instance.StartStory();
                }
            } else if (action == "difficulty" && master) {
                GameOptions.instance.SetDifficulty((int)data["index"]);
            }
        } else if (session != null) {
            // Turn actions count only from the player whose creature has the turn. The switch
            // below still runs, but none of its cases match turn actions.
            if (player != -1 && session.turnCreature != null && session.turnCreature.playerIndex == player) {
                TurnAction(action, player, data);
            }
            // Null for phones without a player, so the item, stat and revive branches ignore them.
            Player p = player != -1 ? session.players[player] : null;
            switch (action) {
                case "selectItem":
                    if (p != null && ItemCacheManager.instance.itemPromptOpen) {
                        ItemCacheManager.instance.SelectItem((int)data["index"], player);
                    }
                    break;
                case "confirmItems":
                    if (p != null && ItemCacheManager.instance.itemPromptOpen) {
                        ItemCacheManager.instance.ConfirmItems();
                    }
                    break;
                case "upgradeStat":
                    if (postMatch && p != null && p.statPoints > 0) {
                        p.statPoints--;
                        // The stat name is matched case-insensitively, so "speed" gives
                        // StatType.Speed; an unknown name makes Enum.Parse throw.
                        p.creature.UpgradeStat((StatType)Enum.Parse(typeof(StatType), data["stat"].ToString(), true));
                        p.creature.numStatsIncreased++;
                        SendPostMatch(player);
                    }
                    break;
                case "ready":
                    if (postMatch && p != null) {
                        ReadyUp(player);
                    }
                    break;
                case "continue":
                    // Only the master can continue, and only once every player is ready; postMatch
                    // is cleared before the session advances.
                    if (postMatch && master && session.CheckPlayersReady()) {
                        postMatch = false;
                        session.AdvanceSession();
                    }
                    break;
                case "revive":
                    // A revive needs a dead creature, a revive left and no respawn block for that
                    // player.
                    if (p != null && p.creature.dead && p.revives > 0 && !session.dontRespawn[player]) {
                        p.creature.Revive(true);
                    }
                    break;
                case "restart":
                    // Restart and menu are accepted only from the master and only after game over.
                    if (master && session.gameOver) {
                        session.ResetGame();
                    }
                    break;
                case "menu":
                    if (master && session.gameOver) {
                        session.ReloadMainMenu();
                    }
                    break;
            }
        }
    }

    // the debug UI's buttons for the player whose turn it is
    void TurnAction(string action, int player, JToken data) {
        switch (action) {
            case "move": PlayerActionManager.instance.Move(player); break;
            case "ability": PlayerActionManager.instance.Ability(player, (string)data["id"]); break;
            // Matched case-insensitively, so "northeast" gives NorthEast; an unknown name makes
            // Enum.Parse throw.
            case "dpad": PlayerActionManager.instance.DPadDirection((Direction)Enum.Parse(typeof(Direction), data["direction"].ToString(), true)); break;
            case "confirm": PlayerActionManager.instance.Confirm(player); break;
            case "cancel": PlayerActionManager.instance.Cancel(player); break;
            case "skip": PlayerActionManager.instance.SkipAction(player); break;
        }
    }

    void ReadyUp(int player) {
        // The flag is set before the check so that this player counts as ready.
        GameSession.instance.playersReadyForNextSession[player] = true;
        PostMatchManager.instance.ReadyUpPlayer(player);
        // When the last player readies up, PostMatchManager is told first and then every phone
        // gets allReady.
        if (GameSession.instance.CheckPlayersReady()) {
            PostMatchManager.instance.PlayersReady();
            AirConsole.instance.Broadcast(Msg("allReady"));
        }
    }

    void OnEndSession() {
        // postMatch is set before the messages go out, so upgrades sent back right away are
        // accepted.
        postMatch = true;
        for (int i = 0; i < GameSession.instance.players.Length; i++) {
            if (GameSession.instance.players[i] != null) {
                SendPostMatch(i);
            }
        }
    }

    void OnPlayerDeath(Creature creature, bool permadeath) {
        // Only a death that is not permanent, with revives left, prompts the player's phone to
        // offer a revive.
        if (!permadeath && creature.GetComponent<Player>().revives > 0) {
            AirConsole.instance.Message(GetAirConsoleDeviceIdFromIrisIndex(creature.playerIndex), Msg("revive"));
        }
    }

    void SendPlayers() {
        for (int i = 0; i < GameSession.instance.players.Length; i++) {
            if (GameSession.instance.players[i] != null) {
                // Each player's phone gets its player number and the data of that player's current
                // gun.
                AirConsole.instance.Message(GetAirConsoleDeviceIdFromIrisIndex(i), Msg("game", "player", i, "gun", GameSession.instance.players[i].creature.creatureGun.currentGunItem.gun.GetAirconsoleData()));
            }
        }
    }

    void SendPostMatch(int player) {
        AirConsole.instance.Message(GetAirConsoleDeviceIdFromIrisIndex(player), Msg("postMatch", "statPoints", GameSession.instance.players[player].statPoints));
    }

    void SendActionState(int player) {
        // Only the acting player's phone gets the current action state, as text.
        AirConsole.instance.Message(GetAirConsoleDeviceIdFromIrisIndex(player), Msg("state", "state", PlayerActionManager.instance.currentActionState.ToString()));
    }

    /// <summary>
    /// Fields alternate between name and value: Msg("turn", "player", 2) gives {"action": "turn",
    /// "player": 2}.
    /// </summary>
    static JObject Msg(string action, params object[] fields) {
        JObject message = new JObject { { "action", action } };
        for (int i = 0; i < fields.Length; i += 2) {
            // An odd number of fields makes fields[i + 1] run past the end and throw.
            message.Add((string)fields[i], JToken.FromObject(fields[i + 1]));
        }
        return message;
    }
}
