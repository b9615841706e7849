using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Kills a leaving player's creature, hands the turn on when needed, then announces that the game
/// continues without them.
/// </summary>
public class InGameDisconnectManager : MonoBehaviour
{
    public static InGameDisconnectManager instance;

    // player numbers dropped from the current game
    public List<int> disconnectedPlayersList;

    public delegate void ConnectionHandler(ControllerConnection connection);
    /// <summary>
    /// Raised only after the drop has finished, including any turn hand-over.
    /// </summary>
    public event ConnectionHandler ContinueAndDropPlayerEvent;
    void RaiseContinueAndDropPlayerEvent(ControllerConnection connection) {
        if (ContinueAndDropPlayerEvent != null) {
            ContinueAndDropPlayerEvent(connection);
        }
    }

    bool subscribedToEvents;

    void Awake() {
        // persists from the first Initialization scene; a reloaded Initialization keeps the first one
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        disconnectedPlayersList = new List<int>();
    }

    // listen for players leaving while this game session lasts
    public void InitializeSession() {
        // Repeated calls within one session are no-ops, so the handler is never added twice.
        if (subscribedToEvents) { return; }
        PlayerConnectionManager.instance.PlayerLeaveSuccess += OnPlayerLeaveSuccess;
        // Unsubscribing when the session ends resets the flag, so the next session can subscribe
        // afresh.
        GameSession.instance.DestroySession += UnsubscribeToEvents;
        subscribedToEvents = true;
    }

    void UnsubscribeToEvents() {
        if (!subscribedToEvents) { return; }
        PlayerConnectionManager.instance.PlayerLeaveSuccess -= OnPlayerLeaveSuccess;
        GameSession.instance.DestroySession -= UnsubscribeToEvents;
        subscribedToEvents = false;
    }

    /// <summary>
    /// Entries are added on every leave and removed only here.
    /// </summary>
    public void Clear() {
        disconnectedPlayersList.Clear();
    }

    void OnPlayerLeaveSuccess(ControllerConnection oldConnection) {
        // Indexed by player number. The slot is null for a player who joined after the game
        // started.
        Player player = GameSession.instance.players[oldConnection.playerNumber];
        if (player == null) { return; }     // signed in after the game started: nothing to drop

        // Recorded before the coroutine starts, so the number is listed while the drop is still in
        // progress.
        disconnectedPlayersList.Add(oldConnection.playerNumber);
        StartCoroutine(DropPlayer(oldConnection, player.creature));
    }

    // the player's creature dies for good; if it was its turn, the game goes on with the next creature
    IEnumerator DropPlayer(ControllerConnection oldConnection, Creature creature) {
        creature.Die(new DamageData(0, null, creature, creature.color, false), true);

        // Only the active creature's turn needs handing on. Otherwise the event fires right after
        // the death.
        if (GameSession.instance.turnCreature == creature) {
            // a path or aim left unconfirmed is dropped with the player
            PlayerActionManager.instance.Cancel(oldConnection.playerNumber);
            // an action under way ends the turn itself
            while (creature.isMoving || creature.isActing) {
                yield return null;
            }
            // Checked again because the finished action may already have advanced the turn.
            // Advancing twice would skip a creature.
            if (GameSession.instance.turnCreature == creature) {
                GameSession.instance.AdvanceTurn();
            }
        }

        RaiseContinueAndDropPlayerEvent(oldConnection);
    }
}
