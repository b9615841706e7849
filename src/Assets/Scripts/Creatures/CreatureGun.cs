/*
 * Manages the gun a creature holds. Equipping can first unequip the old gun, then reparents the
 * new gun item under this object, copies the gun's color to the creature's damage color and turns
 * each positive gun buff into an active effect on the creature. Those effects are kept in
 * activeEffects so that unequipping can remove exactly them before destroying the item. The
 * visible model is handled apart from the item, and a vizOnly call swaps only the model, leaving
 * item and buffs untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatureGun : MonoBehaviour
{
  public GunItem currentGunItem;
  public Creature creature;
  public List<ActiveEffect> activeEffects;
  public Transform gunParent;
  public GunObject currentGunModel;

  /// <summary>
  /// With vizOnly false and no gun held, this returns before the model is touched; with vizOnly
  /// true only the model is destroyed.
  /// </summary>
  public void UnequipGun(bool vizOnly = false) {
    if (!vizOnly) {
      if (currentGunItem == null) { return; }

      if (activeEffects == null) { activeEffects = new List<ActiveEffect>(); }
      for (int i = 0; i < activeEffects.Count; i++)
      {
        creature.RemoveActiveEffect(activeEffects[i]);
      }
      activeEffects.Clear();
      Destroy(currentGunItem.gameObject);
      currentGunItem = null;
    }

    UnequipGunModel();
  }

  public void EquipGun(GunItem gunItem, bool unequipOld = true, bool vizOnly = false)
  {
    if (unequipOld) { UnequipGun(vizOnly); }

    if (!vizOnly)
    {
      currentGunItem = gunItem;
      currentGunItem.transform.parent = this.transform;
      currentGunItem.transform.localPosition = Vector3.zero;

      creature.damageColor = currentGunItem.gun.gunColor;
      if (activeEffects == null) { activeEffects = new List<ActiveEffect>(); } activeEffects.Clear();
      // Buffs are read by position, so index i becomes StatType i; for example buffs[2] = 5 adds a
      // BuffEffect of 5 on StatType value 2, and entries of zero or below add nothing.
      for (int i = 0; i < currentGunItem.gun.buffs.Length; i++)
      {
        if (currentGunItem.gun.buffs[i] > 0)
        {
          ActiveEffect eff = new ActiveEffect(EffectManager.instance.GetEffectByID("BuffEffect"), creature, creature, (StatType)i, (float)currentGunItem.gun.buffs[i]);
          activeEffects.Add(eff);
          creature.AddActiveEffect(eff);
        }
      }
    }

    EquipGunModel(gunItem.gun);

  }

  private void EquipGunModel(Gun gun)
  {
    // A gunType outside the prefab array shows no model instead of indexing out of range.
    if ((int)gun.gunType >= 0 && (int)gun.gunType < GunManager.instance.gunPrefabs.Length)
    {
      currentGunModel = Instantiate<GunObject>(GunManager.instance.gunPrefabs[(int)gun.gunType]);
      currentGunModel.SetGunColor((int)gun.gunColor);
      currentGunModel.transform.SetParent(gunParent);
      currentGunModel.transform.localPosition = Vector3.zero;
      currentGunModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
  }

  private void UnequipGunModel()
  {
    if (currentGunModel != null)
    {
      Destroy(currentGunModel.gameObject);
    }
  }
}
