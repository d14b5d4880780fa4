/*
 * Describes a weapon entry as a pair of `Weapon` values with upgrade counters. `getAllWeapons`
 * builds single weapons `(w, None)` with ids 0 to 4, then each unordered pair `i<=j` of the
 * non-None values with id `i*10+j`. With five enum values that makes 15 entries: 0 to 4, then 11
 * to 14, 22 to 24, 33, 34 and 44. `fillList` adds only the pairs missing from a given list and
 * sorts by id, while `getWeaponUpgrades` looks entries up by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public struct PlayerWeapon{
	public string name;
	public int id;
	public int weaponValue1;
	public int weaponValue2;
	public int weaponValue3;
	public int ammoUpgrade;

	public Weapon w1, w2;
	public enum Weapon{
		None = 0,
		AlberiumSword = 1,
		RhinoBlaster = 2,
		ZillionCannon = 3,
		ProtonRay = 4
	}
	
	public static List<PlayerWeapon> getAllWeapons()
	{
		List<PlayerWeapon> pwl = new List<PlayerWeapon>();

		// `Enum.GetValues` returns the values in value order, so index i here is the enum value i.
		Array values = Enum.GetValues(typeof(Weapon));

		for(int i = 0; i < values.Length; i++)
		{
			PlayerWeapon pw = new PlayerWeapon();
			pw.id = i;
			pw.w1 = (Weapon)values.GetValue(i);
			pw.w2 = (Weapon)values.GetValue(0);
			pw.name = pw.id + ": " + pw.w1 + " + " + pw.w2;
			pwl.Add(pw);
		}

		for(int i = 1; i < values.Length; i++)
		{
			for(int j = i; j < values.Length; j++)
			{
				PlayerWeapon pw = new PlayerWeapon();
				// Ids stay unique only while the enum has at most ten values, so j never reaches
				// 10.
				pw.id = i * 10 +j;
				pw.w1 = (Weapon)values.GetValue(i);
				pw.w2 = (Weapon)values.GetValue(j);
				pw.name = pw.id + ": " +pw.w1 + " + " + pw.w2;
				pwl.Add(pw);
			}
		}

		return pwl;
	}

	public static void fillList(ref List<PlayerWeapon> weps)
	{
		Array values = Enum.GetValues(typeof(Weapon));

		for(int i = 0; i < values.Length; i++)
		{
			PlayerWeapon pw = new PlayerWeapon();
			pw.id = i;
			pw.w1 = (Weapon)values.GetValue(i);
			pw.w2 = (Weapon)values.GetValue(0);
			bool add = true;
			for (int j = 0; j < weps.Count; j++)
			{
				// Matches on the weapon pair rather than the id, so existing entries keep their
				// ids and upgrade values.
				if (weps[j].w1 == pw.w1 && weps[j].w2 == pw.w2)
				{
					add = false;
					break;
				}
			}
			if (add)
			{
				pw.id = i;
				pw.name = pw.id + ": " + pw.w1 + " + " + pw.w2;
				weps.Add(pw);
			}
		}
		
		for(int i = 1; i < values.Length; i++)
		{
			for(int j = i; j < values.Length; j++)
			{
				PlayerWeapon pw = new PlayerWeapon();
				pw.w1 = (Weapon)values.GetValue(i);
				pw.w2 = (Weapon)values.GetValue(j);
				bool add = true;
				for (int k = 0; k < weps.Count; k++)
				{
					if (weps[k].w1 == pw.w1 && weps[k].w2 == pw.w2)
					{
						add = false;
						break;
					}
				}
				
				if (add){
					pw.id = i * 10 + j;
					pw.name = pw.id + ": " + pw.w1 + " + " + pw.w2;
					weps.Add(pw);
				}
			}
		}

		// Sorting by id puts added entries in place, for example 0 to 4 followed by 11, 12 and so
		// on.
		weps.Sort(delegate(PlayerWeapon t1, PlayerWeapon t2) {return t1.id.CompareTo(t2.id);});

	}

	public static PlayerWeapon getWeaponUpgrades(List<PlayerWeapon> pwl, int id)
	{
		foreach(PlayerWeapon t in pwl)
		{
			if(t.id == id)
			{
				return t;
			}
		}
		return new PlayerWeapon();
	}
    
}
