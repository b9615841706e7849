/*
 * Fetches and shows four AirConsole high-score boards for the current difficulty: world and
 * friends boards for both floors and kills. Initialize collects the uids of connected players.
 * Once RequestHighScores has been called twice, it starts HighScoreCall, which sends one request
 * at a time and waits on requestReady. PopulateListing fills whichever list and loading text are
 * current, then sets requestReady so the next request can go out. After all four boards are
 * loaded, the post-match screen starts cycling through them.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using Iris.Subroutines;
using UnityEngine.Networking;

public class LeaderboardManager : MonoBehaviour
{
    public static LeaderboardManager instance;

    /// <summary>
    /// Formatted into the level version as "version-" plus the value, so 0.1 gives "version-0.1".
    /// </summary>
    public float versionNumber = 0.1f;
    //Containers for the leaderboards
    public GameObject[] leaderboards;
    //Containers for the different leaderboard elements
    public LeaderboardElement[] globalFloorsList;
	public LoadingText globalFloorsLoading;
    public LeaderboardElement[] friendsFloorsList;
	public LoadingText friendsFloorsLoading;
	public LeaderboardElement[] globalKillsList;
	public LoadingText globalKillsLoading;
	public LeaderboardElement[] friendsKillsList;
	public LoadingText friendsKillsLoading;
	//Used when grabbing elements to populate the list
	[HideInInspector]
	public LeaderboardElement[] currentList;
    /// <summary>
    /// currentList and currentLoadingText name the board that the next PopulateListing call fills,
    /// and HighScoreCall and TestRequest set them before each request.
    /// </summary>
    [HideInInspector]
    public LoadingText currentLoadingText;
    //Used when no image is found
    public Sprite ac_defaultSprite;
    //Color used to highlight player
    public Color playerHighlightColor;
    //Images that hold the difficulty
    public Image[] difficultyImages;
    public Sprite[] difficultySprites;
    public Sprite[] countrySprites;
    /// <summary>
    /// HighScoreCall clears this before each request and PopulateListing sets it again, which is
    /// how the four requests are run one at a time.
    /// </summary>
    private bool requestReady = true;
    [HideInInspector]
    public List<string> uids;
    private int requestIndex = 0;
	private List<string> locale;
    private bool testRequest;
    /// <summary>
    /// Counts RequestHighScores calls since the last full pass, and is reset to 0 once all four
    /// boards have loaded.
    /// </summary>
    private int requests = 0;

    /// <summary>
    /// The player's own score entry, used to pick which row to highlight.
    /// </summary>
    private JToken playersScore;

    private Dictionary<string, Sprite> countryFlags;
	
    private void Awake()
	{
		instance = this;

        countryFlags = new Dictionary<string, Sprite>();
        // Flags are keyed by sprite name and looked up by lowercased country code, so a sprite
        // needs a name such as "us" to be found. A duplicate name is logged and the first sprite
        // is kept.
        for (int i = 0; i < countrySprites.Length; i++)
        {
            if(!countryFlags.ContainsKey(countrySprites[i].name)) {
                countryFlags.Add(countrySprites[i].name, countrySprites[i]);
            }
            else 
            {
                print("DUP! " + countrySprites[i].name); 
            }
        }
    }

    void OnEnable()
    {
        //Presetting all elements off and invisible so the leaderboard starts with all elements hidden
        TurnListElementsOff();
    }

    /// <summary>
    /// Rebuilds uids from scratch, only under AirConsole. A slot is included only if it has both a
    /// player and a connection and is not in the disconnected list.
    /// </summary>
    public void Initialize()
    {
        uids = new List<string>();
		
		if(PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole))
		{
			for (int i = 0; i < GameSession.instance.players.Length; i++)
			{
				if(GameSession.instance.players[i] != null && PlayerConnectionManager.instance.playerConnections[i] != null)
				{
					if(!InGameDisconnectManager.instance.disconnectedPlayersList.Contains(i))
					{	
						string uid = AirConsoleManager.instance.GetUidFromIrisIndex(i);
						// Uids equal to this sentinel value are left out.
						if(uid != "poop")
						{
							uids.Add(uid);
						}
					}
				}
			}						
		}
    }

    /// <summary>
    /// Submits fixed test scores for the collected uids.
    /// </summary>
    public void TestSubmit()
    {
		 if(PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole))
		 {
			 AirConsoleManager.instance.EndGameHighScores(12345, 67890, uids);
		 }		
    }

    /// <summary>
    /// Builds one fake high-score entry, repeats it three times and passes the array to
    /// PopulateListing as the world floors board. testRequest is set so that ranks are read in
    /// their array form and icons use the default sprite.
    /// </summary>
    public void TestRequest()
    {
        print("HIT IT");
        GameSession.instance.gameOver = true;
        testRequest = true;

        PostMatchManager.instance.ShowEndGame();

        JObject test = new JObject();
        test.Add("action", "storeHighScore");
        test.Add("level_name", "normal_floors");
        test.Add("level_version", "version_0.1");
        test.Add("location_country_name", "United States");
        test.Add("score", 12345);
        JArray uids = new JArray();
        uids.Add(0);
        uids.Add(1);
        uids.Add(2);
        uids.Add(3);
        test.Add("uid", uids);
        JArray nicknames = new JArray();
        nicknames.Add("Player01");
        nicknames.Add("Player02");
        nicknames.Add("Player03");
        nicknames.Add("Player04");
        test.Add("nicknames", nicknames);
        JArray ranks = new JArray();
        JObject worldRank = new JObject();
        worldRank.Add("world", 1);
        ranks.Add(worldRank);
        test.Add("ranks", ranks);
        test.Add("location_country_code", "us");

        JArray testingArray = new JArray();

        testingArray.Add(test);
        testingArray.Add(test);
        testingArray.Add(test);

        currentList = globalFloorsList;
        currentLoadingText = globalFloorsLoading;
        locale = new List<string>();
        locale.Add("world");
        PopulateListing(testingArray);
    }

    /// <summary>
    /// HighScoreCall starts only on the call that finds requests at 1. Starting from 0, the first
    /// call just raises the count to 1, and the second raises it to 2 and starts the coroutine. Any
    /// further calls only count up until the pass resets the count.
    /// </summary>
    public void RequestHighScores(JToken _playersScore)
    {
        playersScore = _playersScore;
        if (requests == 1)
        {
            requests++;
            StartCoroutine(HighScoreCall());
        }
        else
        {
            requests++;
        }
    }

    /// <summary>
    /// Expects a JArray; an empty one shows the no-scores message and leaves the loading text
    /// visible. Only the first currentList.Length entries are shown, so with 5 rows and 7 entries
    /// the last 2 are ignored. Setting requestReady releases the wait in HighScoreCall.
    /// </summary>
    public void PopulateListing(JToken data)
    {
        JArray dataArray = (JArray)data;
        if (dataArray.Count == 0)
        {
            NoHighScoreData();
            requestReady = true;
            return;
        }
        currentLoadingText.gameObject.SetActive(false);
        for (int i = 0; i < currentList.Length; i++)
        {
            if (i < dataArray.Count)
            {
                PopulateElement(i, dataArray);
            }
        }
        requestReady = true;
    }

    void PopulateElement(int index, JArray dataArray)
    {
        // Global boards show the country, the world rank and a flag, using the default sprite when
        // the code has no flag. Test data stores ranks as an array, while real data stores them as
        // an object.
        if(currentList == globalFloorsList || currentList == globalKillsList)
        {
            currentList[index].location.text = dataArray[index]["location_country_name"].ToString();
            if(testRequest)
            {
                currentList[index].rank.text = dataArray[index]["ranks"][0]["world"].ToString();
            }
            else
            {
                currentList[index].rank.text = dataArray[index]["ranks"]["world"].ToString();
            }
            Sprite flag;
            currentList[index].icon.sprite = countryFlags.TryGetValue(dataArray[index]["location_country_code"].ToString().ToLower(), out flag) ? flag : ac_defaultSprite;
        }
        else
        {
            // Friends boards hide the location, show the friends rank and load the first uid's
            // profile picture into the icon through a coroutine.
            currentList[index].location.gameObject.SetActive(false);
            currentList[index].rank.text = dataArray[index]["ranks"]["friends"].ToString();
            if(testRequest)
            {
                currentList[index].icon.sprite = ac_defaultSprite;
            }
            else
            {
                StartCoroutine(AirConsoleManager.instance.GetProfilePicFromUserId(dataArray[index]["uids"][0].ToString(), currentList[index].icon));
            }
        }

        // Highlighting is tried only under AirConsole, and only for the entry that equals the
        // stored playersScore token. TurnListElementsOff clears it again.
        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole) && dataArray[index] == playersScore)
        {
            currentList[index].background.color = playerHighlightColor;
        }

        // Nicknames are joined with ", " between them, so ["A", "B"] gives "A, B".
        JArray nickArray = (JArray)dataArray[index]["nicknames"];
        currentList[index].username.text = string.Empty;
        for (int i = 0; i < nickArray.Count; i++)
        {
            currentList[index].username.text += nickArray[i];
            if(i + 1 < nickArray.Count)
            {
                currentList[index].username.text += ", ";
            }
        }
        currentList[index].score.text = dataArray[index]["score"].ToString();
        currentList[index].gameObject.SetActive(true);
    }

    /// <summary>
    /// Loads the four boards one at a time in a fixed order: world floors, friends floors, world
    /// kills, friends kills. Each step sends a request, points currentList and currentLoadingText
    /// at the matching board, and waits until PopulateListing sets requestReady. This way each
    /// response fills the board for its own request.
    /// </summary>
    IEnumerator HighScoreCall()
    {
        string currentDifficulty = GameOptions.instance.difficultySettings[GameOptions.instance.currentDifficultySetting];
        // Every difficulty image gets the sprite for the current setting, unless there is no
        // sprite at that index.
        for (int i = 0; i < difficultyImages.Length; i++)
        {
            if(GameOptions.instance.currentDifficultySetting < difficultySprites.Length)
            {
                difficultyImages[i].sprite = difficultySprites[GameOptions.instance.currentDifficultySetting];
            }
        }

        locale = new List<string>();
        locale.Add("world");
        AirConsoleManager.instance.RequestHighScores(currentDifficulty + "_floors", "version-" + versionNumber.ToString(), uids, locale, 5, 4);
        currentList = globalFloorsList;
        currentLoadingText = globalFloorsLoading;
        requestReady = false;
        requestIndex++;
        while (!requestReady)
        {
            yield return null;
        }

        locale = new List<string>();
        locale.Add("friends");		
        AirConsoleManager.instance.RequestHighScores(currentDifficulty + "_floors", "version-" + versionNumber.ToString(), uids, locale, 5, 4);
        currentList = friendsFloorsList;
        currentLoadingText = friendsFloorsLoading;
        requestReady = false;
        requestIndex++;
        while (!requestReady)
        {
            yield return null;
        }
        locale = new List<string>();
        locale.Add("world");		
        AirConsoleManager.instance.RequestHighScores(currentDifficulty + "_kills", "version-" + versionNumber.ToString(), uids, locale, 5, 4);
        currentList = globalKillsList;
        currentLoadingText = globalKillsLoading;
        requestReady = false;
        requestIndex++;
        while (!requestReady)
        {
            yield return null;
        }

        locale = new List<string>();
        locale.Add("friends");
        AirConsoleManager.instance.RequestHighScores(currentDifficulty + "_kills", "version-" + versionNumber.ToString(), uids, locale, 5, 4);
        currentList = friendsKillsList;
        currentLoadingText = friendsKillsLoading;
        requestReady = false;
        requestIndex++;
        while (!requestReady)
        {
            yield return null;
        }

        // Resetting requests lets the next pair of RequestHighScores calls start another pass.
        requests = 0;
        StartCoroutine(PostMatchManager.instance.CycleLeaderboards());
    }

    /// <summary>
    /// Waits 0.3 s for each active element in currentList and changes nothing itself.
    /// </summary>
    private IEnumerator FadeInListing()
    {
        foreach (LeaderboardElement element in currentList)
        {
            if (element.gameObject.activeSelf)
            {
                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    /// <summary>
    /// MoveTowards at 2 per second lands on exactly 1, so the loop ends; from alpha 0 it takes
    /// about 0.5 s.
    /// </summary>
    private IEnumerator FadeInElement(CanvasGroup canvasGroup)
    {
        //Fading in each listing element
        while (canvasGroup.alpha != 1)
        {
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1, Time.deltaTime * 2);
            yield return null;
        }
    }

    /// <summary>
    /// Stops the loading animation and shows a fixed message in its place.
    /// </summary>
    private void NoHighScoreData()
    {
        currentLoadingText.animate = false;
        currentLoadingText.loadingText.text = "NO HIGHSCORES FOUND";
    }

    /// <summary>
    /// For all four boards, shows the loading text and hides each row, with its highlight set to
    /// transparent.
    /// </summary>
    void TurnListElementsOff()
    {
        globalFloorsLoading.gameObject.SetActive(true);
        for (int i = 0; i < globalFloorsList.Length; i++)
        {
            globalFloorsList[i].gameObject.SetActive(false);
            globalFloorsList[i].background.color = new Color(1, 1, 1, 0);
        }

        friendsFloorsLoading.gameObject.SetActive(true);
        for (int i = 0; i < friendsFloorsList.Length; i++)
        {
            friendsFloorsList[i].gameObject.SetActive(false);
            friendsFloorsList[i].background.color = new Color(1, 1, 1, 0);
        }

        globalKillsLoading.gameObject.SetActive(true);
        for (int i = 0; i < globalKillsList.Length; i++)
        {
            globalKillsList[i].gameObject.SetActive(false);
            globalKillsList[i].background.color = new Color(1, 1, 1, 0);
        }

		friendsKillsLoading.gameObject.SetActive(true);
        for (int i = 0; i < friendsKillsList.Length; i++)
        {
            friendsKillsList[i].gameObject.SetActive(false);
            friendsKillsList[i].background.color = new Color(1, 1, 1, 0);
        }		
    }
}
