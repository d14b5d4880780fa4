/*
 * Fires the projectile listed in `bullets` for the shop's selected weapon from `shooter`, scaled
 * to `size`; a negative entry fires nothing.
 */
using UnityEngine;

public class Preview : MonoBehaviour {

	public int[] bullets;
	public float size;
	public Shop shop;
	public GameObject shooter;
	
	public void instantiateBullet()
	{
		if(bullets[shop.getSelectedWeapon]>=0)
		{
			GameObject go = EnemFunc.FireProjectile(bullets[shop.getSelectedWeapon],shooter.transform.position,false, 5f, 0f);
			go.transform.localScale = new Vector3( size, size, go.transform.localScale.z);
		}
	}
}
