/*
 * Holds player state in two forms. `PlayerData` is the runtime state. `PlayerSave` is a
 * serializable snapshot that writes its fields under fixed keys through ISerializable.
 * `PlayerSave(PlayerData)` copies weapon upgrades, special values, max life and credits into a
 * snapshot, and `getSavedData` copies the same four back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime;
using System;
using System.Runtime.Serialization;


[System.Serializable]
public class PlayerSave : ISerializable{
	//SaveData
	public List<PlayerWeapon> weaponUpdates;
	public int[] specialValue;
	public int[] normalMaterial;
	public int[] specialMaterial;
	public int maxLife;
	public int credits;

	public PlayerSave(){

	}

	public PlayerSave(PlayerData data)
	{
		// Assigns references, so the list and the array are then shared by both objects rather
		// than duplicated.
		weaponUpdates = data.weaponUpdates;
		specialValue = data.specialValue;
		maxLife = data.maxLife;
		credits = data.credits;
	}
	
	/// <summary>
	/// Reads by the same keys that `GetObjectData` writes; a key renamed on only one side makes
	/// `GetValue` throw when reading.
	/// </summary>
	protected PlayerSave (SerializationInfo info, StreamingContext context) {
		weaponUpdates = (List<PlayerWeapon>)info.GetValue ("weaponUpdates", typeof(List<PlayerWeapon>));
		specialValue = (int[])info.GetValue ("specialValue", typeof(int[]));
		normalMaterial = (int[])info.GetValue ("normalMaterial", typeof(int[]));
		specialMaterial = (int[])info.GetValue ("specialMaterial", typeof(int[]));
		maxLife = info.GetInt32 ("maxLife");
		credits = info.GetInt32 ("credits");
	}
	public virtual void GetObjectData (SerializationInfo info, StreamingContext context) {
		info.AddValue ("weaponUpdates", weaponUpdates);
		info.AddValue ("specialValue", specialValue);
		info.AddValue ("normalMaterial" , normalMaterial);
		info.AddValue ("specialMaterial", specialMaterial);
		info.AddValue ("maxLife", maxLife);
		info.AddValue ("credits", credits);
	}


}

[System.Serializable]
public class PlayerData {
    public bool dead = false;

	//SaveData
	public List<PlayerWeapon> weaponUpdates = PlayerWeapon.getAllWeapons();
	public int[] specialValue = new int[2];
	public int[] normalMaterial;
	public int[] specialMaterial;

	public int maxLife = 10;
	public int id = 0;
	
	public Vector3 position = Vector3.zero;
	public Vector2 savedPoint = Vector2.zero;
	
	public int selectedWeapon = 0;
	
	public int weapon1;
	public int ammo1;
	
	public int weapon2;
	public int ammo2;
	
	public int life = 10;
	public int special = 0;

	public int score;
	public int credits;

	public int tempCredits;
	
	public PlayerData(){
		
	}

	/// <summary>
	/// Returns the first entry with a matching id, or a default struct with zero and null fields
	/// when there is none.
	/// </summary>
	public PlayerWeapon getWeaponUpgrades(int id)
	{
		foreach(PlayerWeapon t in weaponUpdates)
		{
			if(t.id == id)
			{
				return t;
			}
		}
		return new PlayerWeapon();
	}

	public void getSavedData(PlayerSave ps)
	{
		weaponUpdates = ps.weaponUpdates;
		specialValue = ps.specialValue;
		maxLife = ps.maxLife;
		credits = ps.credits;
	}
}
