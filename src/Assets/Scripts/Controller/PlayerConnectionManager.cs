/*
 * Persistent singleton that holds one connection slot per player number. SignInPlayer fills a slot
 * and raises PlayerJoinSuccess with reconnected set to false. SignOutPlayer clears the slot and
 * raises PlayerLeaveSuccess with the old connection. PlayerInitialJoin sets initialJoin and raises
 * InitialJoin. The slot array exists only after Awake, so every lookup must come after it.
 */
using UnityEngine;

public class PlayerConnectionManager : MonoBehaviour
{
    public static PlayerConnectionManager instance;

    /// <summary>
    /// Read once in Awake to size the slot array. Player numbers must be from 0 to maxPlayers - 1,
    /// or the array index throws.
    /// </summary>
    public int maxPlayers = 4;
    // indexed by player number; null where no player is signed in
    public ControllerConnection[] playerConnections;
    public bool initialJoin;

    public delegate void ActionHandler();
    public delegate void ConnectionHandler(ControllerConnection connection);
    public delegate void ConnectionBoolHandler(ControllerConnection connection, bool reconnected);

    public event ConnectionBoolHandler PlayerJoinSuccess;
    void RaisePlayerJoinSuccess(ControllerConnection connection, bool reconnected) {
        if (PlayerJoinSuccess != null) {
            PlayerJoinSuccess(connection, reconnected);
        }
    }
    public event ConnectionHandler PlayerLeaveSuccess;
    void RaisePlayerLeaveSuccess(ControllerConnection connection) {
        if (PlayerLeaveSuccess != null) {
            PlayerLeaveSuccess(connection);
        }
    }
    public event ActionHandler InitialJoin;
    void RaiseInitialJoin() {
        if (InitialJoin != null) {
            InitialJoin();
        }
    }

    void Awake() {
        // persists from the first Initialization scene; a reloaded Initialization keeps the first one
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        playerConnections = new ControllerConnection[maxPlayers];
    }

    public ControllerConnection GetConnectionFromPlayerNumber(int playerNumber) {
        return playerConnections[playerNumber];
    }

    public void SignInPlayer(int playerNumber, string controllerID) {
        // The controller ID becomes the connection's identity. Signing in over a filled slot
        // replaces it without raising a leave event.
        ControllerConnection connection = new ControllerConnection(controllerID);
        connection.playerNumber = playerNumber;
        connection.connected = true;
        connection.signedIn = true;
        // The slot is filled before the event, so listeners can already find this player by
        // number.
        playerConnections[playerNumber] = connection;
        RaisePlayerJoinSuccess(connection, false);
    }

    public void SignOutPlayer(int playerNumber) {
        ControllerConnection connection = playerConnections[playerNumber];
        // The slot must hold a connection; an empty slot throws before any event is raised.
        connection.connected = false;
        connection.signedIn = false;
        playerConnections[playerNumber] = null;
        // Listeners get the connection with connected and signedIn already false and its slot
        // already empty.
        RaisePlayerLeaveSuccess(connection);
    }

    public void PlayerInitialJoin() {
        // The flag stays set, and the event is raised again on every call.
        initialJoin = true;
        RaiseInitialJoin();
    }
}
