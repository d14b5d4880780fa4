/*
 * Checks the weapon id scheme and the two routines that complete saved or configured weapon lists.
 * Ids 0 to 4 are the singles. Each pair of singles 1 to 4 is one combo whose tens and units digits
 * name its two weapons, e.g. 23 = RhinoBlaster + ZillionCannon. That gives 5 + 10 = 15 entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WeaponListTests
{
	[Fact]
	public void AllWeaponsAreTheSinglesThenTheCombosOnce()
	{
		List<PlayerWeapon> all = PlayerWeapon.getAllWeapons();
		List<int> ids = all.ConvertAll(w => w.id);
		Assert.Equal(new List<int> { 0, 1, 2, 3, 4, 11, 12, 13, 14, 22, 23, 24, 33, 34, 44 }, ids);
		PlayerWeapon combo = all.Find(w => w.id == 23);
		Assert.Equal(PlayerWeapon.Weapon.RhinoBlaster, combo.w1);
		Assert.Equal(PlayerWeapon.Weapon.ZillionCannon, combo.w2);
	}

	[Fact]
	public void FillListAddsOnlyMissingPairsAndSortsById()
	{
		List<PlayerWeapon> saved = new List<PlayerWeapon>();
		PlayerWeapon kept = new PlayerWeapon { id = 23, w1 = PlayerWeapon.Weapon.RhinoBlaster, w2 = PlayerWeapon.Weapon.ZillionCannon, ammoUpgrade = 3 };
		saved.Add(kept);
		saved.Add(new PlayerWeapon { id = 2, w1 = PlayerWeapon.Weapon.RhinoBlaster, w2 = PlayerWeapon.Weapon.None, weaponValue1 = 5 });

		// Existing entries keep their upgrade values, only the missing ids are added, and the list
		// ends sorted.
		PlayerWeapon.fillList(ref saved);

		Assert.Equal(15, saved.Count);
		Assert.Equal(3, PlayerWeapon.getWeaponUpgrades(saved, 23).ammoUpgrade);
		Assert.Equal(5, PlayerWeapon.getWeaponUpgrades(saved, 2).weaponValue1);
		for (int i = 1; i < saved.Count; i++) Assert.True(saved[i - 1].id < saved[i].id);
	}

	[Fact]
	public void UpgradesFilledListKeepsEntriesAndAddsTheRestSorted()
	{
		Upgrades up = ScriptableObject.CreateInstance<Upgrades>();
		up.weapons = new List<Weapon> { new Weapon { id = 24, initialMaxValue = 40 } };
		// It is called twice to show that a second fill adds nothing. The count stays 15, and the
		// given entry for 24 keeps its value and name, while the added entries are named after
		// their weapons.
		up.getFilledList();
		up.getFilledList();

		Assert.Equal(15, up.weapons.Count);
		Assert.Equal(40, up.getWeapon(24).initialMaxValue);
		Assert.Equal("New weapon", up.getWeapon(24).name);
		Assert.Equal("RhinoBlaster + ZillionCannon", up.getWeapon(23).name);
		Assert.Equal("ZillionCannon", up.getWeapon(3).name);
		// There is no id 5, so the lookup returns null.
		Assert.Null(up.getWeapon(5));
		for (int i = 1; i < up.weapons.Count; i++) Assert.True(up.weapons[i - 1].id < up.weapons[i].id);
	}
}
