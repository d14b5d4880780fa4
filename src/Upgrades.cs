/*
 * Data for weapon upgrades. Each weapon has an id, a starting maximum, upgradeable ammo and
 * upgrade requirements listing material ids and quantities; a separate list holds craft materials.
 * Upgrades keeps both lists. getFilledList adds an entry for every PlayerWeapon.Weapon value and
 * every unordered pair of values after the first, skips ids already present, then sorts by id.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Weapon
{
	public string name = "New weapon";
	public int id;
	public int initialMaxValue;
	public List<UpdateRequirements> req;
    public int upgradeableAmmo;


	public Weapon()
	{
		req = new List<UpdateRequirements>();
	}
}

[System.Serializable]
public class UpdateRequirements
{
	public List<int> materialId;
	public List<int> materialQuantity; 

	public UpdateRequirements()
	{
		materialId = new List<int>();
		materialQuantity = new List<int>();
	}
}

[System.Serializable]
public class CraftMaterial
{
	public Texture2D materialIcon;
	public string name = "New material";

	public override string ToString()
	{
		return name;
	}
}

public class Upgrades : ScriptableObject
{
	public List<Weapon> weapons;
	public List<CraftMaterial> materials;

    /// <summary>
    /// Names are returned in list order, so each index in the result matches a position in
    /// materials.
    /// </summary>
    public string[] getMaterialsList()
    {
        string[] returnString = new string[materials.Count];

        for(int i=0;i<materials.Count;i++)
        {
            returnString[i] = materials[i].name;
        }
        return returnString;
    }

    /// <summary>
    /// Linear search that returns the first weapon with a matching id, or null if none matches.
    /// </summary>
    public Weapon getWeapon(int id)
    {
        foreach(Weapon w in weapons)
        {
            if (w.id == id)
                return w;
        }
        return null;
    }

    public void getFilledList()
    {
        System.Array vals = System.Enum.GetValues(typeof(PlayerWeapon.Weapon));
        for(int i=0;i<vals.Length;i++)
        {
            Weapon w = new Weapon();
            w.id = i;
            // A single weapon takes its enum position as id and uses the enum value's text as its
            // name.
            w.name = (PlayerWeapon.Weapon)vals.GetValue(i) + string.Empty;

            bool add = true;
            // Entries whose id already exists are kept unchanged, so edited weapons survive a
            // refill and only missing ids are added.
            for(int j=0;j<weapons.Count;j++)
            {
                if(weapons[j].id == w.id)
                {
                    add = false;
                    break;
                }
            }
            if (add)
                weapons.Add(w);
        }

        // Pairs start at position 1, so the first enum value never combines. j starts at i, so a
        // weapon pairs with itself and each pair appears once. The id is i*10 + j, so positions 2
        // and 3 give 23.
        for (int i = 1; i < vals.Length; i++)
        {
            for (int j = i; j < vals.Length; j++)
            {
                Weapon w = new Weapon();
                w.id = i * 10 + j;
                w.name = (PlayerWeapon.Weapon)vals.GetValue(i) + " + " + (PlayerWeapon.Weapon)vals.GetValue(j);

                bool add = true;
                for (int z = 0; z < weapons.Count; z++)
                {
                    if (weapons[z].id == w.id)
                    {
                        add = false;
                        break;
                    }
                }
                if (add)
                    weapons.Add(w);
            }
        }

        // With three enum values the sorted ids read 0, 1, 2, then the pairs 11, 12, 22.
        weapons.Sort(delegate (Weapon t1, Weapon t2)
        {
            return t1.id.CompareTo(t2.id);
        });
    }
    
        
}
