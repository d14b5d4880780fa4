using UnityEngine;

public class PlayerEvents : MonoBehaviour {

	public BasicPlayer player;
	public GameObject[] projectiles;
	public Transform shooter;
	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Called by animation events; num is the bullet index in BulletManager.
	/// </summary>
	void FireProjectile(int num){
		//Spawn a projectile in place rotated by the angle in the animation curve
		float angle = shooter.eulerAngles.z;
		
		//Angle fix for left side shooter.
		if(player.getFlip())
		{
			// Mirrors the angle about the vertical so a flipped player shoots to the left, e.g. 30
			// becomes 150.
			angle = 180f-angle;
		}
		
		GameObject go = BulletManager.bManager.getBullet(num, shooter.position, angle,false);
		go.SendMessage("setPlayerId",player.PlayerId);
		player.useAmmo();
		
	}
	void FireBoomerang(int num){
		//Spawn a projectile in place rotated by the angle in the animation curve
		float angle = shooter.eulerAngles.z;
		
		//Angle fix for left side shooter.
		if(player.getFlip())
		{
			angle = 180f-angle;
		}
		
		GameObject go = BulletManager.bManager.getBullet(num, shooter.position, angle,false);
		Boomerang boomerang = go.GetComponent<Boomerang>();
		boomerang.setPlayerId(player.PlayerId);
		boomerang.setReturnTarget(player.transform);

		// Only near-horizontal throws, within 10 degrees, pick their arc from grounded state;
		// other angles keep the direction Boomerang.Begin chose.
		if(Mathf.Abs(Mathf.DeltaAngle(0, shooter.localEulerAngles.z)) < 10)
		{
			if(player.isGrounded())
			{
				boomerang.setMovementUp(true);
			}
			else
			{
				boomerang.setMovementUp(false);
			}
		}

		// Applied after setMovementUp so a flipped player gets the mirrored arc.
		if(player.flipped)
		{
			boomerang.invert();
		}
	
		player.useAmmo();
		
	}

	/// <summary>
	/// Gives up silently with no special charges left; no ammo is used here.
	/// </summary>
	void throwGranade(int num){
		//Spawn a projectile in place rotated by the angle in the animation curve
		if(player.special <=0)
			return;
		
		float angle = shooter.eulerAngles.z;

		if(player.getFlip())
		{
			angle = 180f-angle;
		}

		GameObject go = BulletManager.bManager.getBullet(num, shooter.position, angle,false);
		go.SendMessage("setPlayerId",player.PlayerId);
	}

	public void throwAmmo()
	{
		// Box prefabs are indexed from weapon 2, so currentWeapon must be at least 2 here. The
		// player falls back to weapon 1 afterwards.
		GameObject go = Instantiate(player.boxes[player.currentWeapon - 2], shooter.transform.position,Quaternion.identity);
		PickupableWeapon pw = go.transform.GetChild(0).GetComponent<PickupableWeapon>();
		pw.ammo = player.ammo;
		pw.maxAmmo = false;
		player.throwAmmo();
		player.currentWeapon = 1;

		// Throw speed is 3 along the shooter angle, with x mirrored when flipped.
		Vector2 dir = Quaternion.Euler(0,0,shooter.eulerAngles.z) * Vector2.right * 3;

		Rigidbody2D rigid = go.GetComponent<Rigidbody2D>();
		if(player.flipped)
		{
			rigid.velocity = new Vector2(-dir.x,dir.y);
		}
		else
		{
			rigid.velocity = new Vector2(dir.x,dir.y);
		}
	}

	void useAmmo()
	{
		player.useAmmo();
	}
	
	void useMultipleAmmo(int i)
	{
		player.useMultipleAmmo(i);
	}

	void useSpecial()
	{
		player.useSpecial();
	}
	
	void setMoveTrue()
	{
		player.setMoveTrue();
	}
	
	void playWeaponSound(int i)
	{
		player.playWeaponSound(i);
	}

	void endCombo()
	{
		player.endCombo();
	}

	void endShoot()
	{
		player.EndShoot();
	}        
}
