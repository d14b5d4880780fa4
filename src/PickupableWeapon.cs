using UnityEngine;

/// <summary>
/// Sits on the child of a weapon box prefab. A player touching it takes weapon with ammo, or with
/// the weapon's whole ammo for the player's upgrade level when maxAmmo, and the box goes. For its
/// first pickDelay seconds it gives nothing, so a thrown box leaves its thrower first.
/// </summary>
public class PickupableWeapon : MonoBehaviour {

	public int weapon = 2;
	public int ammo;
	public bool maxAmmo = true;
	public float pickDelay = 0.5f;
	float spawnTime;

	void Start () {
		spawnTime = Time.time;
	}

	void OnTriggerStay2D (Collider2D col) {
		BasicPlayer player = col.GetComponent<BasicPlayer> ();
		if (player == null || Time.time - spawnTime < pickDelay)
			return;
		int a = ammo;
		if (maxAmmo) {
			PlayerData d = GameManager.gManager.savedPlayers [player.PlayerId];
			a = EnemFunc.getWeaponMaxAmmo (weapon, d.getWeaponUpgrades (weapon).ammoUpgrade);
		}
		player.takeWeapon (weapon, a);
		Destroy (transform.parent.gameObject);
	}
}
