/*
 * Builds a gun's stats in one of two ways: as a fixed starter gun per type, or as a random gun
 * scaled by level. It can then flatten those stats into strings for AirConsole. SetBlankGun and
 * GenerateGun each fill every field, including the buffs array sized by Stat.NUM_STATS, so one of
 * them must run before GetAirconsoleData reads buffs. Damage comes from a level in 0 to 4 mapped
 * onto a per-type range, and damageMultiplier is mapped from that damage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Gun : MonoBehaviour {
	public enum GunType {
		Pistol,
		Sniper,
		Shotgun,
		GrenadeLauncher
	}
	public string gunName;
	public GunType gunType;
	public string abilityID;
	public int[] buffs;
	public int damage;
	public CreatureColor gunColor;
	public float damageMultiplier;
	public int cooldown;

	/// <summary>
	/// Starter gun: no buffs, and a fixed name, ability ID and color per type. Only the Grenade
	/// Launcher gets a cooldown of 1.
	/// </summary>
	public void SetBlankGun(GunType newGunType, int level = 0) {
		gunType = newGunType;
		buffs = new int[Stat.NUM_STATS];
		for (int i = 0; i < buffs.Length; i++) {
			buffs [i] = 0;
		}
		cooldown = 0;
		if (gunType == GunType.Pistol) {
			gunName = "Pistol";
			abilityID = "PistolAbility";
			float raw_damage = Map.map (level, 0, 4, 35, 70);
			damage = Mathf.RoundToInt (raw_damage);
			damageMultiplier = Map.map (raw_damage, 35, 70, 1f, 2f);
			gunColor = CreatureColor.Red;
		} else if (gunType == GunType.Shotgun) {
			gunName = "Shotgun";
			abilityID = "ShotgunAbility";
			float raw_damage = Map.map (level, 0, 4, 30, 65);
			damage = Mathf.RoundToInt (raw_damage);
			damageMultiplier = Map.map (raw_damage, 30, 60, 1f, 2f);
			gunColor = CreatureColor.Green;
		} else if (gunType == GunType.Sniper) {
			gunName = "Sniper";
			abilityID = "SniperAbility";
			float raw_damage = Map.map (level, 0, 4, 25, 55);
			damage = Mathf.RoundToInt (raw_damage);
			damageMultiplier = Map.map (raw_damage, 25, 50, 1f, 2f);
			gunColor = CreatureColor.Blue;
		} else if (gunType == GunType.GrenadeLauncher) {
			gunName = "Grenade Launcher";
			abilityID = "GrenadeLauncherAbility";
			float raw_damage = Map.map (level, 0, 4, 30, 65);
			damage = Mathf.RoundToInt (raw_damage);
			damageMultiplier = Map.map (raw_damage, 30, 60, 1f, 2f);
			cooldown = 1;
			gunColor = CreatureColor.Yellow;
		}
	}

	public void GenerateGun(float level, GunType newGunType) {
		gunType = newGunType;
		// Color is one of the first four CreatureColor values, since Random.Range with ints
		// excludes its upper bound.
		gunColor = (CreatureColor)UnityEngine.Random.Range (0, 4);
		gunName = gunType.ToString ();
		float random_percent = UnityEngine.Random.value;
		buffs = new int[Stat.NUM_STATS];
		for (int i = 0; i < buffs.Length; i++) {
			buffs [i] = 0;
		}
		//how many total stat values will be given, based off of the level and percent
		float num_stat_raw = Map.map (level, 0, 4, 0.9f, 1.5f);
		// The same random_percent later scales damage with its output range reversed (1.5 down to
		// 0.7), so stat count and damage come from one roll.
		num_stat_raw *= Map.map (random_percent, 0f, 1f, 0f, 1.75f);
		int num_stats = Mathf.RoundToInt (num_stat_raw);

		List<Stat> stat_list = new List<Stat> ();
		int max_num_buff_types = 3;
		// Each pass hands out one point. Up to three stat types are opened, picked from the first
		// four StatType values, and a repeat pick adds to the existing entry, so fewer than three
		// types may result. Once three exist, each point goes to one of them at random, so five
		// points could end as 3, 1, 1.
		for (int i = 0; i < num_stats; i++) {
			Stat stat_to_value_up = null;
			//if the list is full then value up the random member (a bonus to get 5 or more points)
			if (stat_list.Count >= max_num_buff_types) {
				stat_to_value_up = stat_list [UnityEngine.Random.Range (0, stat_list.Count)];
			} else {
				StatType random_type = (StatType)UnityEngine.Random.Range (0, 4);
				Stat member_with_match = stat_list.Find (s => s.type == random_type);
				if (member_with_match == null) {
					stat_to_value_up = new Stat (random_type, 0);
					stat_list.Add(stat_to_value_up);
				} else {
					//we have a match, just increment it
					stat_to_value_up = member_with_match;
				}
			}
			//add to the chosen stat, which will be added to the list
			stat_to_value_up.value++;
		}
		//produce stat list
		for (int i = 0; i < stat_list.Count; i++) {
			// Buffs are stored by stat type index, and types never picked stay 0.
			buffs [(int)stat_list [i].type] = stat_list [i].value;
		}
		cooldown = 0;

		float final_damage = 0f;
		if (gunType == GunType.Pistol) {
			abilityID = "PistolAbility";
			final_damage = Map.map (level, 0, 4, 35, 70);
			final_damage *= Map.map (random_percent, 0f, 1f, 1.5f, 0.7f);
			damage = Mathf.RoundToInt (final_damage);
			// The multiplier is mapped from the rounded damage, not from the raw value as in
			// SetBlankGun.
			damageMultiplier = Map.map (damage, 35, 70, 1f, 2f);
			gunName = "Pistol";
		} else if (gunType == GunType.Shotgun) {
			abilityID = "ShotgunAbility";
			final_damage = Map.map (level, 0, 4, 30, 65);
			final_damage *= Map.map (random_percent, 0f, 1f, 1.5f, 0.7f);
			damage = Mathf.RoundToInt (final_damage);
			damageMultiplier = Map.map (damage, 30, 60, 1f, 2f);
			gunName = "Shotgun";
		} else if (gunType == GunType.Sniper) {
			abilityID = "SniperAbility";
			final_damage = Map.map (level, 0, 4, 25, 55);
			final_damage *= Map.map (random_percent, 0f, 1f, 1.5f, 0.7f);
			damage = Mathf.RoundToInt (final_damage);
			damageMultiplier = Map.map (damage, 25, 50, 1f, 2f);
			gunName = "Sniper";
		} else if (gunType == GunType.GrenadeLauncher) {
			abilityID = "GrenadeLauncherAbility";
			final_damage = Map.map (level, 0, 4, 30, 65);
			final_damage *= Map.map (random_percent, 0f, 1f, 1.5f, 0.7f);
			damage = Mathf.RoundToInt (final_damage);
			damageMultiplier = Map.map (damage, 30, 60, 1f, 2f);
			cooldown = 1;
			gunName = "Grenade Launcher";
		}
	}

	//serialize the gun data to send to AirConsole
	public string[] GetAirconsoleData() {
		// Layout is type index, name, color index, damage, then one buff per stat, so 10 entries
		// with NUM_STATS at 6.
		string[] data = new string[4 + Stat.NUM_STATS];
		data [0] = ((int)gunType).ToString ();
		data [1] = gunName.ToString ();
		data [2] = ((int)gunColor).ToString ();
		data [3] = damage.ToString ();
		for (int i = 0; i < Stat.NUM_STATS; i++) {
			data [i + 4] = buffs [i].ToString ();
		}
		return data;
	}
}
