using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// This class provides a temporary UI interface that will be substituted by true visual UI when it is ready. Currently includes
/// playermovement and combat abilities, as well as a button for ending the last round of battle.
/// </summary>
public class DebugUIManager : MonoBehaviour
{
    // A static reference to the DebugUIManager instance.
    public static DebugUIManager instance;

    // Whether the directional pad buttons are being displayed.
    public bool dPadActive;
    /// <summary>
    /// Guards OpenUpgradeWindow and HideUpgradeWindow so each only acts on a real change of state.
    /// </summary>
    public bool upgradeWindowActive;

    public GameObject dPad;

    /// <summary>
    /// ShowDPad toggles each list as a group.
    /// </summary>
    public List<UnityEngine.UI.Button> cornerButtons, cardinalButtons;
    public UnityEngine.UI.Button centerButton;

    public List<AbilityButtonPair> abilityButtonPairs;

    public UnityEngine.UI.Text actionsRemainingText;
    public UnityEngine.UI.Text bccText;

    /// <summary>
    /// Index i is the window for player i; the last entry is always shown while the upgrade screen
    /// is open.
    /// </summary>
    public List<GameObject> upgradeWindows;

    /// <summary>
    /// Indexed by player index.
    /// </summary>
    public List<UnityEngine.UI.Text> statPointTexts;

    public List<StatPointValueTextGroup> statPointValueTextGroups;

    public List<PlayerItemSelectors> playerItemSelectors;

    public GameObject itemDoneButton;

    public List<GameObject> gunAbilities;

    public GameObject gameOverText;
    public GameObject gameOverButton;

    /// <summary>
    /// Points chosen but not yet applied, as [player].stats[(int)StatType]. Rebuilt by
    /// InitializeStats each time the upgrade window opens, and moved onto the creature by
    /// ConfirmStats.
    /// </summary>
    public PlayerStats[] playerUpgradeStats;

    /// <summary>
    /// Indexed by player index.
    /// </summary>
    public GameObject[] playerReviveButtons;

    // Whether this class is subscribed to PlayerActionManager events.
    bool playerActionSubscribed = false;
    // Whether this class is subscribed to GameSession events.
    bool sessionActionSubscribed = false;
    // Whether this class is subscribed to ItemCacheManger events.
    bool itemCacheSubscribed = false;

    // Subscribes this class to events from PlayerActionManager.
    public void SubscribeToPlayerActions()
    {
        // The flags keep each handler from being added twice and let the unsubscribe methods run
        // more than once.
        if (playerActionSubscribed)
        {
            return;
        }

        PlayerActionManager.instance.DestroyManager += new PlayerActionManager.ActionHandler(OnPlayerActionDestroy);
        PlayerActionManager.instance.PlayerAbility += new PlayerActionManager.AbilityHandler(OnPlayerAbility);
        PlayerActionManager.instance.PlayerMove += new PlayerActionManager.IntHandler(OnPlayerMove);
        PlayerActionManager.instance.PlayerConfirm += OnConfirm;
        PlayerActionManager.instance.PlayerCancel += OnCancel;

        // Player handlers are attached only once the session is active. The flag is set now, so a
        // second call will not start another wait.
        StartCoroutine(SubscribeToPlayers());

        playerActionSubscribed = true;
    }

    public IEnumerator SubscribeToPlayers()
    {
        while (!GameSession.instance.sessionActive) { yield return null; }

        // Only players present at this moment get the death and revive handlers.
        for (int i = 0; i < GameSession.instance.players.Length; i++)
        {
            Player player = GameSession.instance.players[i];
            if (player != null)
            {
                player.creature.CreatureDeath += OnPlayerDeath;
                player.creature.ReviveEvent += OnPlayerRevive;
            }
        }
    }

    // Unsubscribes this class to events from PlayerActionManager.
    public void UnsubscribeToPlayerActions()
    {
        if (!playerActionSubscribed)
        {
            return;
        }

        // A new delegate still removes the one added earlier, because delegates compare by target
        // and method.
        PlayerActionManager.instance.DestroyManager -= new PlayerActionManager.ActionHandler(OnPlayerActionDestroy);
        PlayerActionManager.instance.PlayerAbility -= new PlayerActionManager.AbilityHandler(OnPlayerAbility);
        PlayerActionManager.instance.PlayerMove -= new PlayerActionManager.IntHandler(OnPlayerMove);
        PlayerActionManager.instance.PlayerConfirm -= OnConfirm;
        PlayerActionManager.instance.PlayerCancel -= OnCancel;

        // The session may already be gone during teardown.
        if (GameSession.instance != null)
        {
            foreach (Player player in GameSession.instance.players)
            {
                if (player != null)
                {
                    player.creature.CreatureDeath -= OnPlayerDeath;
                    player.creature.ReviveEvent -= OnPlayerRevive;
                }
            }
        }

        playerActionSubscribed = false;
    }

    // Subscribes this class to events from GameSession.
    public void SubscribeToSessionActions()
    {
        if (sessionActionSubscribed)
        {
            return;
        }

        GameSession.instance.EndSession += OnEndSession;
        GameSession.instance.StartSession += OnStartSession;
        GameSession.instance.EndGame += OnGameOver;

        sessionActionSubscribed = true;
    }

    // Unsubscribes this class from events from GameSession.
    public void UnsubscribeToSessionActions()
    {
        if (!sessionActionSubscribed)
        {
            return;
        }

        if (GameSession.instance != null)
        {
            GameSession.instance.EndSession -= OnEndSession;
            GameSession.instance.StartSession -= OnStartSession;
            GameSession.instance.EndGame -= OnGameOver;
        }

        sessionActionSubscribed = false;
    }

    // Subscribes this class to events from ItemCacheManger.
    public void SubscribeToItemCacheActions()
    {
        if (itemCacheSubscribed)
        {
            return;
        }

        ItemCacheManager.instance.ItemCacheOpen += OnOpenItemCache;
        ItemCacheManager.instance.ItemCacheClose += OnCloseItemCache;
        ItemCacheManager.instance.PlayerSelectedItem += OnSelectItem;

        itemCacheSubscribed = true;
    }

    // Unsubscribes this class to events from ItemCacheManger.
    public void UnsubscribeToItemCacheActions()
    {
        if (!itemCacheSubscribed)
        {
            return;
        }

        if (GameSession.instance != null)
        {
            ItemCacheManager.instance.ItemCacheOpen -= OnOpenItemCache;
            ItemCacheManager.instance.ItemCacheClose -= OnCloseItemCache;
            ItemCacheManager.instance.PlayerSelectedItem -= OnSelectItem;
        }

        itemCacheSubscribed = false;
    }

    // Called when the player action manager is destroyed.
    void OnPlayerActionDestroy()
    {
        UnsubscribeToPlayerActions();
        UnsubscribeToSessionActions();
        UnsubscribeToItemCacheActions();
    }

    #region Context Menu Interactions

    [ContextMenu("Hey Alex, Click here to end the current game session. Love, Sam.")]
    public void ContextEndSession()
    {
        // Reachable from the component's context menu in the editor.
        GameSession.instance.RaiseEndSession();
    }

    #endregion

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization.
    void Start()
    {
        // Both act only if their flag is already set, e.g. from the inspector.
        HideDPad();
        HideUpgradeWindow();

        // If the current platform is Debug...
        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.Debug))
        {
            // Subscribe to needed events.
            SubscribeToPlayerActions();
            SubscribeToSessionActions();
            SubscribeToItemCacheActions();
        }
        // ...otherwise...
        else
        {
            // ...deactive this UI.
            gameObject.SetActive(false);
        }
    }

    // Called when destroying this object.
    void OnDestroy()
    {
        UnsubscribeToPlayerActions();
        UnsubscribeToSessionActions();
        UnsubscribeToItemCacheActions();
    }

    public void ShowPlayerReviveButton(bool show, int playerIndex)
    {
        playerReviveButtons[playerIndex].SetActive(show);
    }

    // Opens the item cache prompt.
    public void OpenItemPrompt(ItemCache itemCache)
    {
        // Each player's selector lists the cache items in order. Slots past the item count are
        // cleared; items past the slot count are not shown.
        itemDoneButton.SetActive(true);

        for (int i = 0; i < playerItemSelectors.Count; i++)
        {
            playerItemSelectors[i].parentObject.SetActive(true);

            for (int j = 0; j < playerItemSelectors[i].itemUIs.Count; j++)
            {
                if (itemCache.items.Count > j)
                {
                    playerItemSelectors[i].itemUIs[j].FillBox(itemCache.items[j]);
                }
                else
                {
                    playerItemSelectors[i].itemUIs[j].ClearBox();
                }
            }
        }
    }

    // Closes the item cache prompt.
    public void CloseItemPrompt()
    {
        itemDoneButton.SetActive(false);

        for (int i = 0; i < playerItemSelectors.Count; i++)
        {
            playerItemSelectors[i].parentObject.SetActive(false);
        }
    }

    public void SelectItem(DebugItemUI itemUI)
    {
        ItemCacheManager.instance.SelectItem(itemUI.itemIndex, itemUI.playerIndex);
    }

    public void HighlightItems(int itemIndex, int playerIndex)
    {
        for (int i = 0; i < playerItemSelectors.Count; i++)
        {
            if (i == playerIndex)
            {
                // The chosen slot goes white for the choosing player and gray for the others, and
                // it is disabled for everyone.
                playerItemSelectors[i].itemUIs[itemIndex].selectedImage.color = Color.white;
            }
            else
            {
                playerItemSelectors[i].itemUIs[itemIndex].selectedImage.color = Color.gray;
            }
            playerItemSelectors[i].itemUIs[itemIndex].itemButton.interactable = false;
        }
    }

    public string ItemToDescription(Item item)
    {
        if (item is GunItem)
        {
            GunItem gunItem = (GunItem)item;

            string description = string.Empty;

            // Buffs are indexed by StatType and only positive ones are listed; damage 3 with buffs
            // {0, 2} reads "3 DMG   +2 GUN".
            description += gunItem.gun.damage.ToString() + " DMG";

            for(int i = 0; i < gunItem.gun.buffs.Length; i++)
            {
                if(gunItem.gun.buffs[i] > 0)
                {
                    description += "   +" + gunItem.gun.buffs[i].ToString() + " " + ShortenStatType((StatType)i);
                }
            }

            return description;
        }
        else
        {
            return item.itemDescription;
        }
    }

    public string ItemToName(Item item)
    {
        if (item is GunItem)
        {
            GunItem gunItem = (GunItem)item;

            return gunItem.gun.gunName;
        }
        else
        {
            return item.itemName;
        }
    }

    /// <summary>
    /// Defense and any value outside the enum give an empty string.
    /// </summary>
    public string ShortenStatType(StatType statType)
    {
        switch (statType)
        {
            case StatType.HP:
                return "HP";

            case StatType.GunPower:
                return "GUN";

            case StatType.AbilityPower:
                return "ABL";

            case StatType.Range:
                return "RNG";

            case StatType.Speed:
                return "SPD";

            case StatType.Actions:
                return "TRN";

            default:
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Replaces all buttons on the DPad with the passed in parameters.
    /// </summary>
    void ShowDPad(PlayerActionManager.ActionState newActionState, bool useCorners = true, bool useCenter = true, bool useCardinal = true)
    {
        // If the DPad is NOT already active...
        if (!this.dPadActive)
        {
            // ...the DPad is now active...
            this.dPadActive = true;

            UnityEngine.UI.Button dPadButton;

            // ...go through each corner button...
            for (int i = 0; i < cornerButtons.Count; i++)
            {
                // ...store a reference to the button...
                dPadButton = cornerButtons[i];

                // ...make the button interactible...
                dPadButton.interactable = useCorners;
            }

            // ...go through each cardinal button...
            for (int i = 0; i < cardinalButtons.Count; i++)
            {
                // ...store a reference to the button...
                dPadButton = cardinalButtons[i];

                // ...make the button interactible...
                dPadButton.interactable = useCardinal;
            }

            // ...make the button interactible...
            this.centerButton.interactable = useCenter;

            // ...make the dPad visible.
            this.dPad.SetActive(true);
        }
    }

    /// <summary>
    /// Removes the DPad from view.
    /// </summary>
    void HideDPad()
    {
        // If the DPad is active...
        if (this.dPadActive)
        {
            // ...the DPad is no longer active...
            this.dPadActive = false;

            // ...enable all action buttons...
            EnableActionButtons();

            // ..hide the dPad.
            this.dPad.SetActive(false);
        }
    }

    void OpenUpgradeWindow()
    {
        if (!upgradeWindowActive)
        {
            this.upgradeWindowActive = true;

            // Pending points are cleared before any window shows them.
            InitializeStats();

            for (int i = 0; i < upgradeWindows.Count; i++)
            {
                int playerIndex = i;
                // Windows open only for connected player numbers. Each connected one needs a
                // creature with that playerIndex on the "Players" team, or the points lookup
                // fails.
                if (PlayerConnectionManager.instance.GetConnectionFromPlayerNumber(playerIndex) != null)
                {
                    upgradeWindows[i].SetActive(true);

                    statPointTexts[i].text = "Points Left: " + GameSession.instance.GetCreatureTeam("Players").Find(p => p.playerIndex == playerIndex).GetComponent<Player>().statPoints;
                }
                else
                {
                    upgradeWindows[i].SetActive(false);
                }
            }

            // The shared last window is turned on after the loop, which may have turned it off.
            upgradeWindows[upgradeWindows.Count - 1].SetActive(true);
        }
    }

    void HideUpgradeWindow()
    {
        if (upgradeWindowActive)
        {
            this.upgradeWindowActive = false;

            for (int i = 0; i < upgradeWindows.Count; i++)
            {
                upgradeWindows[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opens the DPad with buttons displaying directions relative to the ability with the passed in abilityID.
    /// </summary>
    void OpenDPadFor(string id)
    {
        // If the passed in populate with ID is blank...
        if (id == string.Empty)
        {
            // Exit function
            return;
        }
        // If the action state to populate with is for the players Move...
        else if (id == "Move")
        {
            // Show DPad allowing for player movement.
            ShowDPad(PlayerActionManager.ActionState.Path, false, true, true);
        }
        // ...otherwise...
        else
        {
            // Check if active gun

            if (id == "GunAbility")
            {
                // "GunAbility" and "ItemAbility" are resolved to the turn creature's current gun
                // or item ability ID.
                id = GameSession.instance.turnCreature.creatureGun.currentGunItem.gun.abilityID;
            }

            if (id == "ItemAbility")
            {
                AbilityItem item = GameSession.instance.turnCreature.creatureItem.item;

                // With no item, no DPad opens.
                if (item == null)
                {
                    return;
                }


                id = GameSession.instance.turnCreature.GetComponent<CreatureItem>().item.abilityID;
            }

            // Get the ability
            Ability ability = AbilityManager.instance.GetAbilityByID(id);

            // If the ability is NOT cooling down...
            if (!GameSession.instance.turnCreature.IsCoolingDown(ability))
            {
                // ...if the ability uses a location...
                if (ability.useLocation)
                {
                    // Populated DPad with the ability effects.
                    ShowDPad(PlayerActionManager.ActionState.Location, false, false, true);
                }
                // ...otherwise if effect is for the caster...
                else if (ability.selfOnly)
                {
                    // Populated DPad with the ability effects.
                    ShowDPad(PlayerActionManager.ActionState.Direction, false, false, false);
                }
                // ...otherwise...
                else
                {
                    // Populated DPad with the ability effects.
                    ShowDPad(PlayerActionManager.ActionState.Direction, GameSession.instance.turnCreature.activeAbility.useCorners, GameSession.instance.turnCreature.activeAbility.useCenter, true);
                }
            }
        }
    }

    // A function called when the player taps the ui button to perform moving.
    public void PressMove()
    {
        PlayerActionManager.instance.Move(GameSession.instance.turnCreature.playerIndex);
    }

    // A function called when the player taps on a dPad direction button.
    public void PressDPad(int directionIndex)
    {
        // Button indexes must follow the Direction enum order.
        Direction direction = (Direction)directionIndex;

        // Raise the dPadDirection event with the passed in direction.
        PlayerActionManager.instance.DPadDirection(direction);
    }

    // A function called when the player presses an ability button.
    public void PressAbility(string abilityID)
    {
        PlayerActionManager.instance.Ability(GameSession.instance.turnCreature.playerIndex, abilityID);
    }

    // A function called when the player presses the confirm button.
    public void PressConfirm()
    {
        PlayerActionManager.instance.Confirm(GameSession.instance.turnCreature.playerIndex);
    }

    // A function called when the player presses the cancel button.
    public void PressCancel()
    {
        PlayerActionManager.instance.Cancel(GameSession.instance.turnCreature.playerIndex);
    }

    public void PressSkip()
    {
        PlayerActionManager.instance.SkipAction(GameSession.instance.turnCreature.playerIndex);
    }

    // Add upgrade to be applied to the next session
    public void UpgradeStat(string statInfo)
    {
        int playerIndex = 0;
        StatType statType = StatType.HP;

        // Expects "<StatType>_<player>", e.g. "Speed_2" adds a Speed point for player 2. The
        // string needs an underscore. An unknown stat falls back to HP, and an unknown player to
        // 0; Actions and Defense are not parsed.
        string[] parts = statInfo.Split('_');

        if (parts[0] == StatType.HP.ToString())
        {
            statType = StatType.HP;
        }
        else if (parts[0] == StatType.Speed.ToString())
        {
            statType = StatType.Speed;
        }
        else if (parts[0] == StatType.Range.ToString())
        {
            statType = StatType.Range;
        }
        else if (parts[0] == StatType.GunPower.ToString())
        {
            statType = StatType.GunPower;
        }
        else if (parts[0] == StatType.AbilityPower.ToString())
        {
            statType = StatType.AbilityPower;
        }

        if (parts[1] == "0")
        {
            playerIndex = 0;
        }
        else if (parts[1] == "1")
        {
            playerIndex = 1;
        }
        else if (parts[1] == "2")
        {
            playerIndex = 2;
        }
        else if (parts[1] == "3")
        {
            playerIndex = 3;
        }

        // The text refreshes even when the point is refused.
        UpgradePlayer(playerIndex, statType);

        statPointTexts[playerIndex].text = "Points Left: " + GetAvailableStatPoints(playerIndex);

        UpdateStatTextGroups(playerIndex);
    }

    public void ConfirmStats(int playerIndex)
    {
        Creature playerCreature = GameSession.instance.GetCreatureTeam("Players").Find(p => p.playerIndex == playerIndex);

        if (playerCreature == null)
        {
            return;
        }
        else
        {
            Player player = playerCreature.GetComponent<Player>();

            int pointsSpent = 0;

            // Pending points are added to the creature's stats and counted in the same pass.
            for (int i = 0; i < playerUpgradeStats[playerIndex].stats.Length; i++)
            {
                playerCreature.stats[i].value += playerUpgradeStats[playerIndex].stats[i].value;
                pointsSpent += playerUpgradeStats[playerIndex].stats[i].value;
            }

            playerCreature.numStatsIncreased += pointsSpent;

            // This must run before ResetStats, while the pending points still count. With 5 points
            // and 2 pending, statPoints becomes 3.
            int availablePoints = GetAvailableStatPoints(playerIndex);

            player.statPoints = availablePoints;

            ResetStats(playerIndex);
        }
    }

    public bool UpgradePlayer(int playerIndex, StatType statType)
    {
        Creature playerCreature = GameSession.instance.GetCreatureTeam("Players").Find(p => p.playerIndex == playerIndex);

        if (playerCreature == null)
        {
            return false;
        }
        else
        {
            Player player = playerCreature.GetComponent<Player>();

            int pointsSpent = 0;

            for (int i = 0; i < playerUpgradeStats[playerIndex].stats.Length; i++)
            {
                pointsSpent += playerUpgradeStats[playerIndex].stats[i].value;
            }

            // One point per call, refused once pending reaches the owned points: 3 owned and 3
            // pending returns false.
            if (pointsSpent >= player.statPoints)
            {
                return false;
            }
            else
            {
                playerUpgradeStats[playerIndex].stats[(int)statType].value++;
            }
        }

        return true;
    }

    public void ResetStats(int playerIndex)
    {
        Creature playerCreature = GameSession.instance.GetCreatureTeam("Players").Find(p => p.playerIndex == playerIndex);

        if (playerCreature == null)
        {
            return;
        }
        else
        {
            // Clears pending points only; the creature's stats are untouched.
            for (int i = 0; i < playerUpgradeStats[playerIndex].stats.Length; i++)
            {
                playerUpgradeStats[playerIndex].stats[i].value = 0;
            }

            UpdateStatTextGroups(playerIndex);
        }
    }

    public void StatsDone()
    {
        // The window hides before the session advances.
        HideUpgradeWindow();

        GameSession.instance.AdvanceSession();
    }

    public void PressPlayerRevive(int playerIndex)
    {
        GameSession.instance.players[playerIndex].creature.Revive(true);
    }

    public void ChangeQuality(int quality)
    {
        print("A");
        GameOptions.instance.SetQuality(quality);
    }

    public void InitializeStats()
    {
        // One slot per possible player, whether connected or not. Each stat starts at 0, with its
        // StatType taken from its index.
        playerUpgradeStats = new PlayerStats[PlayerConnectionManager.instance.maxPlayers];

        for (int i = 0; i < PlayerConnectionManager.instance.maxPlayers; i++)
        {
            playerUpgradeStats[i] = new PlayerStats();

            for (int j = 0; j < playerUpgradeStats[i].stats.Length; j++)
            {
                playerUpgradeStats[i].stats[j] = new Stat((StatType)j, 0);
            }

            // Text groups are refreshed only for connected players.
            if (PlayerConnectionManager.instance.GetConnectionFromPlayerNumber(i) != null)
            {
                UpdateStatTextGroups(i);
            }
        }
    }

    public void UpdateStatTextGroups(int playerNum)
    {
        StatPointValueTextGroup textGroup = statPointValueTextGroups[playerNum];

        for (int i = 0; i < textGroup.statPointValueText.Count; i++)
        {
            // statPointValueText, statTypeNames and statTypes are parallel lists. Each line shows
            // the current value plus pending points.
            textGroup.statPointValueText[i].text = textGroup.statTypeNames[i] + GetUpgradedStatValue(playerNum, textGroup.statTypes[i]);
        }
    }

    public int GetAvailableStatPoints(int playerIndex)
    {
        Creature playerCreature = GameSession.instance.GetCreatureTeam("Players").Find(p => p.playerIndex == playerIndex);

        if (playerCreature == null)
        {
            // -1 when no player creature has this index; UpgradeStat will then display it.
            return -1;
        }
        else
        {
            Player player = playerCreature.GetComponent<Player>();

            int pointsSpent = 0;

            for (int i = 0; i < playerUpgradeStats[playerIndex].stats.Length; i++)
            {
                pointsSpent += playerUpgradeStats[playerIndex].stats[i].value;
            }

            return player.statPoints - pointsSpent;
        }
    }

    public int GetUpgradedStatValue(int playerIndex, StatType statType)
    {
        Creature playerCreature = GameSession.instance.GetCreatureTeam("Players").Find(p => p.playerIndex == playerIndex);

        if (playerCreature == null)
        {
            // -1 when no player creature has this index.
            return -1;
        }
        else
        {
            return playerCreature.stats[(int)statType].value + playerUpgradeStats[playerIndex].stats[(int)statType].value;
        }
    }

    // Called when a player's creature dies.
    void OnPlayerDeath(Creature playerCreature, bool permadeath)
    {
        for (int i = 0; i < GameSession.instance.players.Length; i++)
        {
            Player player = GameSession.instance.players[i];
            if (player != null)
            {
                if (player.creature == playerCreature)
                {
                    // The button appears only while revives remain and the death is not permanent.
                    if (player.revives > 0 && !permadeath)
                    {
                        ShowPlayerReviveButton(true, i);
                        break;
                    }
                }
            }
        }
    }

    void OnPlayerRevive(Creature playerCreature)
    {
        for (int i = 0; i < GameSession.instance.players.Length; i++)
        {
            Player player = GameSession.instance.players[i];
            if (player != null)
            {
                if (player.creature == playerCreature)
                {
                    ShowPlayerReviveButton(false, i);
                    break;
                }
            }
        }
    }

    #region PlayerActionManager events

    // Called when the player actionmanager enters the player ability action state.
    void OnPlayerAbility(int playerIndex, string abilityID)
    {
        // Populate the DPad for the ability with the passed in ID.
        OpenDPadFor(abilityID);
    }

    // Called when the player actionmanager enters the player move action state.
    void OnPlayerMove(int playerIndex)
    {
        // Populate the DPad for moving.
        OpenDPadFor("Move");
    }

    // Called when the player actionmanager enters the confirm action state.
    void OnConfirm(int playerIndex)
    {
        // Check the player actionmanager's current action state.
        CheckActionState();
    }

    // Called when the player actionmanager enters the cancel action state.
    void OnCancel(int playerIndex)
    {
        // Check the player actionmanager's current action state.
        CheckActionState();
    }

    #endregion

    #region GameSession events

    // Called when a game session ends.
    void OnEndSession()
    {
        // The end of a session opens the stat upgrade screen; the next start closes it.
        OpenUpgradeWindow();
    }

    // Called when a game session starts.
    void OnStartSession()
    {
        HideUpgradeWindow();
    }

    #endregion

    #region ItemCacheManger events

    // Called when an item cache is opened.
    void OnOpenItemCache(ItemCache itemCache)
    {
        OpenItemPrompt(itemCache);
    }

    // Called when an item cache is closed.
    void OnCloseItemCache()
    {
        CloseItemPrompt();
    }

    // Called when a player selects an item.
    void OnSelectItem(int itemIndex, int playerIndex)
    {
        HighlightItems(itemIndex, playerIndex);
    }

    #endregion

    void OnGameOver()
    {
        gameOverText.SetActive(true);
        gameOverButton.SetActive(true);
    }

    /// <summary>
    /// Checks the player actionmanager's current action state, then performs actions based on it.
    /// </summary>
    void CheckActionState()
    {
        // If the current action state is idle...
        if (PlayerActionManager.instance.currentActionState == PlayerActionManager.ActionState.None)
        {
            // ...remove the dPad.
            HideDPad();
        }
    }

    // Toggles all action buttons to interactable.
    void EnableActionButtons()
    {
        if (GameSession.instance != null && GameSession.instance.turnCreature != null)
        {
            for (int i = 0; i < gunAbilities.Count; i++)
            {
                GameObject ability = gunAbilities[i];

                CreatureGun gun = GameSession.instance.turnCreature.creatureGun;

                if (gun == null)
                {
                    ability.SetActive(false);                
                }
                else
                {
                    // A gun ability object shows only when its GameObject name equals the current
                    // gun's ability ID.
                    ability.SetActive(ability.name == gun.currentGunItem.gun.abilityID);
                }

                
            }
        }

        // Go through each ability button...
        for (int i = 0; i < abilityButtonPairs.Count; i++)
        {
            AbilityButtonPair abilityButton = abilityButtonPairs[i];

            // Without a session or turn creature, every button is enabled.
            bool abilityOffCoolDown = true;

            // ...if the game session or turn creature is not null...
            if (GameSession.instance != null && GameSession.instance.turnCreature != null)
            {
                // ...get a reference to the ability from the ability id...
                Ability ability = AbilityManager.instance.GetAbilityByID(abilityButton.abilityID);

                // ...if the turn creature is cooling down the ability...
                if (GameSession.instance.turnCreature.IsCoolingDown(ability))
                {
                    // ...the ability is on cool down...
                    abilityOffCoolDown = false;
                }
            }

            // ...if the ability is off cool down...
            if (abilityOffCoolDown)
            {
                // ...make the button interactable...
                abilityButton.button.interactable = true;
            }
            // ...otherwise...
            else
            {
                // ...make the button non-interactable...
                abilityButton.button.interactable = false;
            }
        }
    }

    void DisableActionButtons()
    {
        // Go through each ability button...
        for (int i = 0; i < abilityButtonPairs.Count; i++)
        {
            // ...store a reference to the button...
            Button abilityButton = abilityButtonPairs[i].button;

            // ...make the button non-interactable...
            abilityButton.interactable = false;
        }
    }

    // Use this for update.
    void Update()
    {
        // If the current platform is NOT Debug...
        if (!PlatformManager.IsUsingPlatform(PlatformManager.Platform.Debug))
        {
            // ...exit function.
            return;
        }

        // If the game session does NOT exist...
        if (GameSession.instance == null)
        {
            // ...exit function.
            return;
        }

        // If the game session's turn creature is null...
        if (GameSession.instance.turnCreature == null)
        {
            // ...exit function.
            return;
        }

        // If the dpad is active or if the turnCreature is moving...
        if (this.dPadActive || GameSession.instance.turnCreature.isMoving || GameSession.instance.turnCreature.isActing || GameSession.instance.turnCreature.GetComponent<AI>())
        {
            // ...disable all ability buttons.
            DisableActionButtons();
        }
        // ...otherwise if the dpad is NOT active and the creature is NOT moving...
        else
        {
            // ...enable all ability buttons.
            EnableActionButtons();
        }

        if(Input.GetKeyDown(KeyCode.I))
        {
            // Debug key; needs at least one chest in ChestSpawner.
            OpenItemPrompt(ChestSpawner.instance.chests[0]);
        }

        actionsRemainingText.text = "Actions Remaining: " + GameSession.instance.turnCreature.actionsLeft.ToString();
        bccText.text = "BCC: " + GameSession.instance.turnCreature.currentBatteries;
    }
}
