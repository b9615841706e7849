/*
 * Turns player inputs into actions for the creature whose turn it is, using a small state machine
 * held in _currentActionState. Move enters Path state. Ability enters Direction or Location state
 * once an ability is armed and not cooling down. DPadDirection then edits the path, the aim or the
 * target tile, and Confirm or Cancel brings the state back to None. Each step also drives
 * CreatureMover, GameCamera and TileOutlineManager, then raises the matching event so listeners
 * can react. The single instance is published in Awake, and GameCamera reads selectedPosition
 * through it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerActionManager : MonoBehaviour
{
	/// <summary>
	/// Fired when PlayerActionManager is destroyed
	/// </summary>
	public event ActionHandler DestroyManager;
	
	/// <summary>
	/// Fired when a player moves
	/// </summary>
	public event IntHandler PlayerMove;

	/// <summary>
	/// Fired when a player uses an ability
	/// </summary>
	public event AbilityHandler PlayerAbility;

	/// <summary>
	/// Fired when a player chooses a direction
	/// </summary>
	public event DirectionHandler PlayerDPad;
	
	/// <summary>
	/// Fired when a player confirms
	/// </summary>
	public event IntHandler PlayerConfirm;

	/// <summary>
	/// Fired when a player cancels
	/// </summary>
	public event IntHandler PlayerCancel;
	
	/// <summary>
	/// Fired when a player skips
	/// </summary>
	public event IntHandler PlayerSkip;
	
	/// <summary>
	/// Assigned in Awake. GameCamera reads selectedPosition through this reference in Location
	/// mode.
	/// </summary>
	public static PlayerActionManager instance;
	
	public List<GameObject> tileOutlines;
	public GameObject tileOutlinePrefab;
	
	/// <summary>
	/// Stays None until Move or Ability succeeds. Confirm and Cancel reset it to None. Outside code
	/// can only read it, through currentActionState.
	/// </summary>
	private ActionState _currentActionState;
	
	public delegate void ActionHandler();
	public delegate void IntHandler(int i);
	public delegate void DirectionHandler(Direction dir);
	public delegate void AbilityHandler(int playerIndex, string abilityID);
	
	public ActionState currentActionState
	{
		get
		{
			return _currentActionState;
		}
	}
	
	/// <summary>
	/// Reset to None at the start of every Ability call. Confirm in Direction state does nothing
	/// while it is still None.
	/// </summary>
	private Direction _selectedDirection;
	
	/// <summary>
	/// The direction that abilities use to be activated
	/// </summary>
	public Direction selectedDirection
	{
		get
		{
			return _selectedDirection;
		}
	}
	
	/// <summary>
	/// Starts on the turn creature's own tile when an ability is armed, and moves one tile per
	/// D-pad press in Location state.
	/// </summary>
	private Vector2Int _selectedPosition;
	
	/// <summary>
	/// The position abilities use to be activated
	/// </summary>
	public Vector2Int selectedPosition
	{
		get
		{
			return _selectedPosition;
		}
	}
	
	/// <summary>
	/// None means idle, Path means building a movement route, Direction means aiming an ability and
	/// Location means picking a target tile.
	/// </summary>
	public enum ActionState{ None, Path, Direction, Location };
	
	#region EVENT RAISING
	
	/// <summary>
	/// Each Raise helper checks for null first, so firing an event with no subscribers does
	/// nothing.
	/// </summary>
	private void RaiseDestroyManager()
	{
		if(DestroyManager != null)
			DestroyManager();
	}

	private void RaisePlayerMove(int playerIndex)
	{
		if(PlayerMove != null)
			PlayerMove(playerIndex);
	}
	
	private void RaisePlayerAbility(int playerIndex, string abilityID)
	{
		if(PlayerAbility != null)
			PlayerAbility(playerIndex, abilityID);
	}
	
	private void RaisePlayerDPad(Direction dir)
	{
		if(PlayerDPad != null)
			PlayerDPad(dir);
	}
	
	private void RaisePlayerConfirm(int playerIndex)
	{
		if(PlayerConfirm != null)
			PlayerConfirm(playerIndex);
	}
	
	private void RaisePlayerCancel(int playerIndex)
	{
		if(PlayerCancel != null)
			PlayerCancel(playerIndex);
	}
	
	private void RaisePlayerSkip(int playerIndex)
	{
		if(PlayerSkip != null)
			PlayerSkip(playerIndex);
	}
	
	#endregion
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		// The AirConsole manager is hooked up to these actions only when running on the AirConsole
		// platform.
		if(PlatformManager.IsUsingPlatform(PlatformManager.Platform.AirConsole))
		{
			AirConsoleManager.instance.SubscribeToPlayerActions();
		}
	}

	/// <summary>
	/// Lets subscribers know the manager is going away, so they can detach their handlers.
	/// </summary>
	void OnDestroy()
	{
		RaiseDestroyManager();
	}
	
	/// <summary>
	/// If the turn creature cannot move, nothing happens: the state is unchanged and no event is
	/// raised.
	/// </summary>
	public void Move(int playerIndex)
	{
		if(GameSession.instance.turnCreature.canMove)
		{
			_currentActionState = ActionState.Path;
			
			CreatureMover.instance.StartMoving(GameSession.instance.turnCreature);
			GameCamera.instance.SwitchCameraMode(GameCamera.CameraMode.Path, 0);
			
			RaisePlayerMove(playerIndex);
		}
	}
	
	/// <summary>
	/// "GunAbility" and "ItemAbility" are placeholder IDs, replaced by the ability of the equipped
	/// gun or item. Damage abilities receive a parameter pair of [color, float multiplier], read by
	/// DamageEffect in that order. For weapon abilities the multiplier is also scaled by the gun,
	/// so a stat multiplier of 1.2 with a gun damageMultiplier of 1.5 gives 1.8. Among buffs, only
	/// "AttackBuffAbility" gets parameters, [GunPower, multiplier]. Every other ability gets an
	/// empty array.
	/// </summary>
	public void Ability(int playerIndex, string abilityID)
	{
		AirConsoleManager.instance.AirConsoleDebugLog("ABILITY on PLAYERACTIONMANAGER: " + abilityID, AirConsoleManager.DebugType.Log);

		Creature turnCreature = GameSession.instance.turnCreature;
		if(turnCreature.canUseAbilities)
		{
			// Cleared so an aim left over from an earlier ability cannot be confirmed by mistake.
			_selectedDirection = Direction.None;
			
			Ability ability = AbilityManager.instance.GetAbilityByID(abilityID);
			object[] abilityParameters = new object[0];
			if (abilityID == "GunAbility")
			{
				ability = AbilityManager.instance.GetAbilityByID(turnCreature.creatureGun.currentGunItem.gun.abilityID);
			} else if (abilityID == "ItemAbility")
			{
				AbilityItem abilityItem = turnCreature.creatureItem.item;
				if (abilityItem == null)
				{
					AirConsoleManager.instance.AirConsoleDebugLog("abilityItem = null (turnCreature.creatureItem.item)", AirConsoleManager.DebugType.Error);
					return;
				}
				ability = AbilityManager.instance.GetAbilityByID(turnCreature.creatureItem.item.abilityID);
				if (ability == null)
				{
					AirConsoleManager.instance.AirConsoleDebugLog("ability = null (GetAbilityByID(" + turnCreature.creatureItem.item.abilityID + "))", AirConsoleManager.DebugType.Error);
					return;
				}
			}
			if (ability is DamageAbility)
			{
				abilityParameters = new object[2];
				if (((DamageAbility)ability).useCreatureColor)
					abilityParameters[0] = turnCreature.color;
				else
					abilityParameters[0] = turnCreature.damageColor;
				abilityParameters[1] = ((DamageAbility)ability).CalculateStatMultiplier(turnCreature);
				if (ability.weaponAbility)
				{
					abilityParameters[1] = ((float)abilityParameters[1]) * turnCreature.creatureGun.currentGunItem.gun.damageMultiplier;
				}
			}
			else if (ability is BuffAbility)
			{
				if (abilityID == "AttackBuffAbility")
				{
					abilityParameters = new object[2];
					abilityParameters[0] = StatType.GunPower;
					abilityParameters[1] = ((BuffAbility)ability).CalculateStatMultiplier(turnCreature);
				}
			}
			
			// The ability is made active even while it is cooling down. In that case the state,
			// camera and outlines stay as they were, but the event below still fires.
			turnCreature.SetActiveAbility(ability, abilityParameters);
			
			if (!GameSession.instance.turnCreature.IsCoolingDown(ability))
			{
				_selectedPosition = turnCreature.currentTile.position;
				if(ability.useLocation)
				{
					_currentActionState = ActionState.Location;
					GameCamera.instance.SwitchCameraMode(GameCamera.CameraMode.Location, 0);
				}
				else
				{
					_currentActionState = ActionState.Direction;
					GameCamera.instance.SwitchCameraMode(GameCamera.CameraMode.Direction, 0);
				}
				// Self-only abilities are pre-aimed at Center, so Confirm in Direction state works
				// without any D-pad input.
				if(ability.selfOnly)
					_selectedDirection = Direction.Center;
				
				RefreshTileOutlines();
			}
			
			// Passes the resolved ability ID, not the "GunAbility" or "ItemAbility" placeholder
			// the caller sent.
			RaisePlayerAbility(playerIndex, ability.id);
		} else
		{
			AirConsoleManager.instance.AirConsoleDebugLog("creature can't use abilities! turnCreature.canUseAbilities = " + turnCreature.canUseAbilities, AirConsoleManager.DebugType.Error);
		}
	}

	/// <summary>
	/// In Location state it outlines every tile within Range plus the ability's extraRange around
	/// the creature, then highlights the tiles the ability would hit at the selected tile. In
	/// Direction state it highlights the tiles hit from the creature's tile in the chosen
	/// direction, out to the Range stat. In any other state the outlines are left untouched.
	/// </summary>
	public void RefreshTileOutlines()
	{
		Creature turnCreature = GameSession.instance.turnCreature;
		if(currentActionState == ActionState.Location)
		{
			TileOutlineManager.instance.ResetHighlightedTiles();
			TileOutlineManager.instance.OutlineRange(turnCreature.currentTile.position, turnCreature.GetStatValue(StatType.Range,true) + turnCreature.activeAbility.extraRange);
			
			TileOutlineManager.instance.HighlightTiles(turnCreature.activeAbility.GetAffectedTiles(_selectedPosition, _selectedDirection, 1));
		}
		else if(currentActionState == ActionState.Direction)
		{
			TileOutlineManager.instance.ResetHighlightedTiles();
			TileOutlineManager.instance.HighlightTiles(turnCreature.activeAbility.GetAffectedTiles(_selectedPosition, _selectedDirection, turnCreature.GetStatValue(StatType.Range, true)));
		}
	}
	
	/// <summary>
	/// In Path state, Center clears the route and any other direction adds a step. In Direction
	/// state any direction, Center included, becomes the aim. In Location state the cursor moves
	/// one tile, but only onto a tile that is not a wall or door, is discovered, lies in the
	/// creature's room group and is within Range plus extraRange by Manhattan distance. For
	/// example, with Range 3, extraRange 1 and the creature at (5,5), a move to (8,6) is distance 4
	/// and is accepted, while (9,6) is distance 5 and the position stays where it was.
	/// </summary>
	public void DPadDirection(Direction direction)
	{
		if(currentActionState == ActionState.Path)
		{
			if(direction == Direction.Center)
				CreatureMover.instance.ResetPath();
			else
				CreatureMover.instance.AddMove(direction);
		}
		else if(currentActionState == ActionState.Direction)
		{
			_selectedDirection = direction;
		}
		else if(currentActionState == ActionState.Location)
		{
			Creature turnCreature = GameSession.instance.turnCreature;
			Vector2Int newPosition = selectedPosition + Tile.DirectionToOffset(direction);
			
			Tile newTile = GameSession.instance.currentBoard[newPosition.x, newPosition.y];
			
			if (newTile.type != TileType.Wall && newTile.type != TileType.Door &&
				GameSession.instance.currentBoard.TileIsDiscovered(newTile) &&
				newTile.sourceRoom.roomGroup == turnCreature.currentTile.sourceRoom.roomGroup &&
				Vector2Int.DistanceMan(newPosition, turnCreature.currentTile.position) <= 
				turnCreature.GetStatValue(StatType.Range, true) + turnCreature.activeAbility.extraRange)
			{
				_selectedPosition = newPosition;
			}
		}
		
		// Outlines are refreshed and the event is raised on every press, even when a Location move
		// was rejected.
		RefreshTileOutlines();
		RaisePlayerDPad(direction);
	}
	
	public void Confirm(int playerIndex)
	{
		AirConsoleManager.instance.AirConsoleDebugLog("CONFIRM on PLAYERACTIONMANAGER", AirConsoleManager.DebugType.Log);

		Creature turnCreature = GameSession.instance.turnCreature;

		// confirmation
		if(currentActionState == ActionState.Path)
		{
			// If ConfirmMoving returns false, the method returns early: the state stays Path and
			// no confirm event is raised.
			if (CreatureMover.instance.ConfirmMoving())
			{
				_currentActionState = ActionState.None;
			} else
			{
				return;
			}
		}
		else if(currentActionState == ActionState.Direction || currentActionState == ActionState.Location)
		{
			if(currentActionState == ActionState.Direction && 
				_selectedDirection == Direction.None)
				return;
			// If the ability cannot be activated, the code below still clears the state and raises
			// the confirm event.
			if (turnCreature.CanActivateAbility(turnCreature.activeAbility))
			{
				turnCreature.StartCoroutine(turnCreature.ActivateAbility(selectedPosition, selectedDirection));
				// An item ability uses up its item: it is unequipped as soon as the activation
				// coroutine has started.
				if (turnCreature.activeAbility.itemAbility)
				{
					// unequip item
					turnCreature.RaiseUnequipItem(turnCreature.creatureItem.item);
					turnCreature.creatureItem.UnequipItem();
				}
			}
		} else
		{
			// From None state, Confirm only logs this message, then still raises the confirm
			// event.
			AirConsoleManager.instance.AirConsoleDebugLog("INVALID currentActionState: " + _currentActionState.ToString(), AirConsoleManager.DebugType.Log);
		}
		_currentActionState = ActionState.None;
		RaisePlayerConfirm(playerIndex);
	}
	
	public void Cancel(int playerIndex)
	{
		if (GameSession.instance != null && GameSession.instance.turnCreature != null)
		{
		}

		// Only a route being planned needs to be cancelled in the mover. In the other states,
		// clearing the state is enough.
		if(currentActionState == ActionState.Path)
			CreatureMover.instance.CancelMoving();
		
		GameCamera.instance.SwitchCameraMode(GameCamera.CameraMode.Creature, 0);
		
		_currentActionState = ActionState.None;
		
		RaisePlayerCancel(playerIndex);
	}

	/// <summary>
	/// Ends the creature's current action without changing _currentActionState.
	/// </summary>
	public void SkipAction(int playerIndex)
	{
		GameSession.instance.turnCreature.EndAction();
		RaisePlayerSkip(playerIndex);
	}
}
