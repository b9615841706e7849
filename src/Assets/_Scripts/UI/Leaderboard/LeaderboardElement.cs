/*
 * Holds UI references for one leaderboard row: rank, icon, username, score, location, background
 * and fade group.
 */
using UnityEngine;
using UnityEngine.UI;


public class LeaderboardElement : MonoBehaviour {
    public Text rank;
    public Image icon;
    public Text username;
    public Text score;
    public Text location;
    public CanvasGroup canvasGroup;
    public Image background;
}
