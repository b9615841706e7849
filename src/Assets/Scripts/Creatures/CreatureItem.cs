/*
 * Holds one ability item: equipping destroys the previous item's GameObject, then parents the new
 * one at this transform's origin.
 */
using UnityEngine;

public class CreatureItem : MonoBehaviour
{
  public AbilityItem item;

  public void UnequipItem()
  {
    if (item == null) { return; }
    Destroy(item.gameObject);
    item = null;
  }

  public void EquipItem(AbilityItem newItem)
  {
    UnequipItem();
    item = newItem;
    item.transform.parent = this.transform;
    item.transform.localPosition = Vector3.zero;
  }

}
