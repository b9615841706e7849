/*
 * PlayerStats holds a Stat array sized NUM_STATS. Player wraps a creature with stat points and
 * revives, and setting either one notifies the creature. SetModels uses the player number to pick
 * one head, one ring, an x-ray color and a named material set, and registers the chosen head
 * renderer with the creature.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerStats
{
  public Stat[] stats;

  public PlayerStats()
  {
    stats = new Stat[Stat.NUM_STATS];
  }

}



public class Player : MonoBehaviour
{
  public List<GameObject> heads;
  public List<Renderer> headRenderers;
  public List<CreatureRing> playerRings;
  public string materialIDName;
  /// <summary>
  /// Every assignment raises RaiseStatPointChange, even when the value is unchanged, unless no
  /// creature is attached; revives below works the same way.
  /// </summary>
  public int statPoints
  {
    get
    {
      return _statPoints;
    }
    set
    {
      _statPoints = value;
      if (creature != null) { creature.RaiseStatPointChange(); }
    }
  }
  private int _statPoints = 0;
  public int revives {
    get
    {
      return _revives;
    }
    set
    {
      _revives = value;
      if (creature != null) { creature.RaiseReviveChange(); }
    }
  }
  private int _revives = 0;

  public Renderer bodyRenderer;
  public Color[] playerColors;

  public Creature creature;
  int playerNumber = -1;

  public void Awake()
  {
    creature = GetComponent<Creature>();
    // Each player instance gets its own random IdleOffset between 0 and 1.
    creature.creatureAnimator.animator.SetFloat("IdleOffset", UnityEngine.Random.Range(0f, 1f));
  }

  void Start()
  {
  }

  /// <summary>
  /// playerNum indexes heads, headRenderers, playerRings, playerColors and materialIDNames in
  /// parallel, so each list needs an entry at that index. For example, playerNum 1 turns on
  /// heads[1] and rings[1] and turns the rest off.
  /// </summary>
  public void SetModels(int playerNum)
  {
    playerNumber = playerNum;
    for (int i = 0; i < heads.Count; i++)
    {
      if (i == playerNum)
      {
        heads[i].SetActive(true);
        creature.bodyRenderers.Add(headRenderers[i]);
        if (creature.shObject != null)
        {
          creature.shObject.renderers.Add(headRenderers[i]);
        }
      }
      else
      {
        heads[i].SetActive(false);
      }
    }

    for (int i = 0; i < playerRings.Count; i++)
    {
      if (i == playerNum)
      {
        // The creature's ring is replaced by this player's ring, so later Enable and Disable calls
        // go to it.
        creature.creatureRing = playerRings[playerNum];
        playerRings[i].gameObject.SetActive(true);
      }
      else
      {
        playerRings[i].gameObject.SetActive(false);
      }
    }

    if (creature.shObject != null)
    {
      bodyRenderer.material.SetColor("_XRayColor", playerColors[playerNum]);
      headRenderers[playerNum].material.SetColor("_XRayColor", playerColors[playerNum]);
    }

    materialIDName = PlayerMaterialManager.instance.materialIDNames[playerNum];

    MaterialSet materialSet = null;
    // The loop does not stop at a match, so the last set with that name wins; if no name matches,
    // null is passed on.
    for (int i = 0; i < PlayerMaterialManager.instance.materialSets.Length; i++)
    {
      if (PlayerMaterialManager.instance.materialSets[i].setName == materialIDName)
      {
        materialSet = PlayerMaterialManager.instance.materialSets[i];
      }
    }
    GetComponent<MaterialAssigner>().AssignMaterials(materialSet);

    if (creature != null && creature.creatureUI != null && creature.creatureUI.healthTextSizer != null)
    {
      creature.creatureUI.healthTextSizer.gameObject.SetActive(false);
    }
    creature.UpdateSphericalHarmonics();
  }
}
