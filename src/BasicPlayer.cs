using UnityEngine;
using Rewired;

/// <summary>
/// The player character. Reads its Rewired player (same id as PlayerId), moves, jumps and faces the
/// way it moves; its weapons, ammo, special and life live in its saved player
/// (GameManager.savedPlayers[PlayerId]), which it keeps up to date for the HUD and the enemies.
/// Shots, grenades and ammo boxes come out through the animation events in PlayerEvents.
/// </summary>
public class BasicPlayer : MonoBehaviour {

	public int PlayerId;
	public Animator anim;
	public Rigidbody2D rigid;
	public BoxCollider2D box;
	public LayerMask ground;

	public float speed = 5f;
	public float jumpVelocity = 8f;

	/// <summary>
	/// Weapon box prefabs, indexed from weapon 2.
	/// </summary>
	public GameObject[] boxes;
	public AudioClip[] weaponSounds;
	public GameObject respawnPrefab;

	[HideInInspector]
	public bool flipped;
	/// <summary>
	/// Weapon in use: the selected slot's weapon, the i*10+j combo of both, or 1 (AlberiumSword)
	/// when the selection is empty.
	/// </summary>
	[HideInInspector]
	public int currentWeapon = 1;

	Player rePlayer;
	bool canMove = true;
	bool shooting;
	bool running;
	Respawn respawn;

	PlayerData data {
		get {
			PlayerData[] saved = GameManager.gManager.savedPlayers;
			return PlayerId < saved.Length ? saved [PlayerId] : null;
		}
	}

	public int special {
		get { return data.special; }
	}

	/// <summary>
	/// Ammo of the weapon in use; with both weapons, the lower of the two.
	/// </summary>
	public int ammo {
		get {
			PlayerData d = data;
			if (d.selectedWeapon == 0)
				return d.ammo1;
			if (d.selectedWeapon == 1)
				return d.ammo2;
			return Mathf.Min (d.ammo1, d.ammo2);
		}
	}

	void Start () {
		if (rigid == null)
			rigid = GetComponent<Rigidbody2D> ();
		if (box == null)
			box = GetComponent<BoxCollider2D> ();
		rePlayer = ReInput.players.GetPlayer (PlayerId);
		GameManager.gManager.assignPlayer (this, PlayerId);
		if (data != null)
			data.id = PlayerId;
	}

	void Update () {
		PlayerData d = data;
		if (d == null)
			return;
		bool grounded = isGrounded ();
		if (grounded)
			d.savedPoint = transform.position;
		d.position = transform.position;
		d.dead = d.life < 0;
		currentWeapon = weaponInUse (d);

		GameManager gm = GameManager.gManager;
		if (d.dead || gm.cancelMovement || gm.loading || gm.paused) {
			rigid.velocity = new Vector2 (0f, rigid.velocity.y);
			anim.SetFloat ("Horizontal", 0f);
			return;
		}

		float h = canMove ? rePlayer.GetAxis ("Horizontal") : 0f;
		rigid.velocity = new Vector2 (h * speed, rigid.velocity.y);
		if (h > 0f)
			setFlip (false);
		else if (h < 0f)
			setFlip (true);
		anim.SetFloat ("Horizontal", Mathf.Abs (h));
		anim.SetBool ("Grounded", grounded);

		if (rePlayer.GetButtonDown ("Jump") && grounded && canMove) {
			rigid.velocity = new Vector2 (rigid.velocity.x, jumpVelocity);
			anim.SetTrigger ("Jump");
		}

		if (rePlayer.GetButton ("Weapon1") && rePlayer.GetButton ("Weapon2"))
			d.selectedWeapon = 2;
		else if (rePlayer.GetButtonDown ("Weapon1"))
			d.selectedWeapon = 0;
		else if (rePlayer.GetButtonDown ("Weapon2"))
			d.selectedWeapon = 1;
		currentWeapon = weaponInUse (d);

		if (shooting)
			return;
		if (rePlayer.GetButtonDown ("Shoot")) {
			shooting = true;
			// The sword's combo holds the player still until setMoveTrue or endCombo.
			canMove = currentWeapon != 1;
			anim.SetInteger ("Weapon", currentWeapon);
			anim.SetTrigger ("Shoot");
		} else if (rePlayer.GetButtonDown ("Granade") && special > 0) {
			shooting = true;
			anim.SetTrigger ("Granade");
		} else if (rePlayer.GetButtonDown ("Box") && currentWeapon >= 2 && currentWeapon < 10) {
			shooting = true;
			anim.SetTrigger ("Box");
		}
	}

	int weaponInUse (PlayerData d) {
		if (d.selectedWeapon == 0)
			return d.weapon1 > 0 ? d.weapon1 : 1;
		if (d.selectedWeapon == 1)
			return d.weapon2 > 0 ? d.weapon2 : 1;
		if (d.weapon1 > 0 && d.weapon2 > 0)
			return Mathf.Min (d.weapon1, d.weapon2) * 10 + Mathf.Max (d.weapon1, d.weapon2);
		return 1;
	}

	void setFlip (bool flip) {
		if (running)
			return;
		flipped = flip;
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3 (flip ? -Mathf.Abs (s.x) : Mathf.Abs (s.x), s.y, s.z);
	}

	public bool getFlip () {
		return flipped;
	}

	public bool isGrounded () {
		if (rigid != null && rigid.velocity.y > 0.01f)
			return false;
		return Physics2D.BoxCast ((Vector2)transform.position + box.offset, box.size, 0, Vector2.down, 0.05f, ground);
	}

	/// <summary>
	/// Rides a running platform facing its way until unsetRunning.
	/// </summary>
	public void setRunning (bool right) {
		setFlip (!right);
		running = true;
		anim.SetBool ("Running", true);
	}

	public void unsetRunning () {
		running = false;
		anim.SetBool ("Running", false);
	}

	public void addCredits (int value) {
		data.tempCredits += value;
	}

	/// <summary>
	/// Spends one shot from the weapon in use; both slots when both are used. The sword costs
	/// nothing, and an emptied slot loses its weapon.
	/// </summary>
	public void useAmmo () {
		useMultipleAmmo (1);
	}

	public void useMultipleAmmo (int i) {
		PlayerData d = data;
		if (currentWeapon == 1)
			return;
		if (d.selectedWeapon != 1 && d.weapon1 > 0) {
			d.ammo1 = Mathf.Max (0, d.ammo1 - i);
			if (d.ammo1 == 0)
				d.weapon1 = 0;
		}
		if (d.selectedWeapon != 0 && d.weapon2 > 0) {
			d.ammo2 = Mathf.Max (0, d.ammo2 - i);
			if (d.ammo2 == 0)
				d.weapon2 = 0;
		}
		currentWeapon = weaponInUse (d);
	}

	/// <summary>
	/// The selected slot's weapon leaves in its box (PlayerEvents.throwAmmo).
	/// </summary>
	public void throwAmmo () {
		PlayerData d = data;
		if (d.selectedWeapon == 0) {
			d.weapon1 = 0;
			d.ammo1 = 0;
		} else if (d.selectedWeapon == 1) {
			d.weapon2 = 0;
			d.ammo2 = 0;
		}
	}

	/// <summary>
	/// A weapon box's weapon goes to the slot that holds it, else an empty slot, else the selected one.
	/// </summary>
	public void takeWeapon (int weapon, int weaponAmmo) {
		PlayerData d = data;
		bool first = d.weapon1 == weapon || (d.weapon2 != weapon && (d.weapon1 == 0 || (d.weapon2 != 0 && d.selectedWeapon != 1)));
		if (first) {
			d.weapon1 = weapon;
			d.ammo1 = weaponAmmo;
		} else {
			d.weapon2 = weapon;
			d.ammo2 = weaponAmmo;
		}
		currentWeapon = weaponInUse (d);
	}

	public void useSpecial () {
		if (data.special > 0)
			data.special--;
	}

	public void setMoveTrue () {
		canMove = true;
	}

	public void playWeaponSound (int i) {
		if (i >= 0 && i < weaponSounds.Length)
			AudioManager.aManager.playSoundOnce (weaponSounds [i]);
	}

	/// <summary>
	/// A melee combo holds the player still until it ends.
	/// </summary>
	public void endCombo () {
		canMove = true;
		shooting = false;
	}

	public void EndShoot () {
		shooting = false;
	}

	public void Damage (int damage) {
		PlayerData d = data;
		if (d == null || d.life < 0)
			return;
		d.life -= damage;
		anim.SetTrigger ("Damage");
		if (d.life < 0)
			setOut ();
	}

	/// <summary>
	/// Out: life -1 and dead, off the camera.
	/// </summary>
	void setOut () {
		PlayerData d = data;
		d.life = -1;
		d.dead = true;
		shooting = false;
		anim.SetTrigger ("Die");
		rigid.velocity = Vector2.zero;
		GameManager.gManager.camara.RemoveCameraTarget (transform);
	}

	/// <summary>
	/// A joining player starts out; the respawn prefab, when given, brings it in through
	/// Respawn.activatePlayer.
	/// </summary>
	public void setDead () {
		setOut ();
		if (respawnPrefab != null) {
			respawn = Instantiate (respawnPrefab, transform.position, Quaternion.identity).GetComponent<Respawn> ();
			respawn.player = this;
		}
	}

	public void reactivate () {
		PlayerData d = data;
		d.life = d.maxLife;
		d.dead = false;
		canMove = true;
		if (respawn != null) {
			// The marker follows the player to where it was moved while out.
			respawn.setPosition (transform.position);
			transform.position = respawn.init.transform.position;
		}
		gameObject.SetActive (true);
		anim.SetTrigger ("Respawn");
		if (GameManager.gManager.camara.GetCameraTarget (transform) == null)
			GameManager.gManager.camara.AddCameraTarget (transform, 1f, 1f, 0f, new Vector2 (0f, 0f));
	}
}
