/*
 * Moves the camera pivot each frame toward a target picked by cameraMode: the turn creature, the
 * centre of the tile outlines, the selected tile or the end of the planned path.
 * PlayerActionManager changes the mode through SwitchCameraMode. Motion is smoothed in two stages.
 * An intermediate point moves at a capped speed toward the target, and the pivot eases toward that
 * point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameCamera : MonoBehaviour
{
	public static GameCamera instance;
	
	public Camera cam;
	public Transform pivot;
	public CreatureMover creatureMover;
	
	public DebugUIManager uiManager;
	
	public enum CameraMode{ Creature, Direction, Location, Path };
	public CameraMode cameraMode;
	
	/// <summary>
	/// Kept from the previous frame whenever a mode finds nothing to follow, such as no outlines or
	/// an empty path, so the camera holds still.
	/// </summary>
	private Vector3 targetPosition;
	
	private Vector3 almostPosition;
	private float lerpSpeed = 12f;
	
	/// <summary>
	/// Stopping every coroutine first cancels any switch still waiting out its delay, so the last
	/// call wins. The mode is set inside the coroutine after its first yield, so cameraMode still
	/// holds the old value when this call returns, even with a delay of 0.
	/// </summary>
	public void SwitchCameraMode(CameraMode newCameraMode, float delay)
	{
		StopAllCoroutines();
		StartCoroutine(SwitchCameraModeCoroutine(newCameraMode, delay));
	}
	
	public IEnumerator SwitchCameraModeCoroutine(CameraMode newCameraMode, float delay)
	{
		yield return new WaitForSeconds(delay);
		cameraMode = newCameraMode;
	}
	
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Sets all three positions together, so the camera jumps there with no glide afterwards.
	/// </summary>
	public void SnapTo(Vector3 position)
	{
		pivot.position = position;
		targetPosition = position;
		almostPosition = position;
	}

	void Update()
	{
		// Nothing moves until a session exists, the game is still running and there is a creature
		// whose turn it is.
		if (GameSession.instance == null || GameSession.instance.gameOver || GameSession.instance.turnCreature == null)
			return;
		if (cameraMode == CameraMode.Creature)
		{
			targetPosition = GameSession.instance.turnCreature.transform.position;
			targetPosition.y = 0;
		}
		else if (cameraMode == CameraMode.Direction)
		{
			// Averages the creature's position with every outline's position. With two outlines,
			// the three positions are summed and divided by 3.
			if(TileOutlineManager.instance.tileOutlines.Count > 0) {
				targetPosition = GameSession.instance.turnCreature.transform.position;
				for(int i = 0; i < TileOutlineManager.instance.tileOutlines.Count; i++)
				{
					targetPosition += TileOutlineManager.instance.tileOutlines[i].transform.position;
				}
				targetPosition = targetPosition / (TileOutlineManager.instance.tileOutlines.Count + 1);
			}
		}
		else if (cameraMode == CameraMode.Location)
		{
			// Grid x and y of the selected tile become world x and z, at height 0.
			targetPosition = new Vector3(PlayerActionManager.instance.selectedPosition.x, 0, PlayerActionManager.instance.selectedPosition.y);
		}
		else if (cameraMode == CameraMode.Path)
		{
			if(creatureMover.tileList.Count > 0)
			{
				// Follows the last tile added to the route.
				targetPosition = creatureMover.tileList[creatureMover.tileList.Count-1].GetWorldPosition();
			}
		}
		// The intermediate point moves at most 30 units per second. The pivot then covers 12 ×
		// deltaTime of the remaining gap, which is 0.2 of the gap per frame at 60 frames per
		// second.
		almostPosition = Vector3.MoveTowards(almostPosition, targetPosition,30 * Time.deltaTime);
		pivot.position = Vector3.Lerp(pivot.position, almostPosition, lerpSpeed * Time.deltaTime);
	}
}
