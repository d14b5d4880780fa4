/*
 * Static enemy helpers that all read shared state from GameManager.gManager: player proximity and
 * death checks over savedPlayers, spawning bullets, ground followers and throwables through
 * BulletManager, moving a Transform so a pivot point lands on a target or on a camera screenRect
 * edge, camera-rect tests, weapon ammo lookup and credit banking. Each move helper comes in three
 * forms: a full step, a step scaled by t clamped to 0..1, and a step capped at length m.
 */
using UnityEngine;

public static class EnemFunc {
	//returns true or false if theres a player near enough
	public static bool DetectPlayer(Vector3 pos, float dr)
	{
		// While GameManager is loading this reports no player. Otherwise only horizontal distance
		// is checked, dr is inclusive, and height is ignored.
		if (GameManager.gManager.loading) {
			return false;		}
		
		bool res = false;

		for (int i = 0; i < GameManager.gManager.savedPlayers.Length; i++) {
			if(Mathf.Abs(GameManager.gManager.savedPlayers[i].position.x - pos.x)<=dr)
			{
				res = true;
			}
		}

		return res;
	}

	public static bool DetectPlayerXY(Vector3 pos, float dr)
	{
		bool res = false;
		
		for (int i = 0; i < GameManager.gManager.savedPlayers.Length; i++) {
			// Uses 2D distance with z dropped and, unlike DetectPlayer, has no loading check.
			if(Vector2.Distance(GameManager.gManager.savedPlayers[i].position,pos)<=dr)
			{
				res = true;
			}
		}
		
		return res;
	}

	public static bool arePlayersDead()
	{
		// Returns false at the first living player, so an empty array counts as all dead.
		for (int i = 0; i < GameManager.gManager.savedPlayers.Length; i++) {
			if(!GameManager.gManager.savedPlayers[i].dead)
			{
				return false;
			}
		}
		
		return true;
	}

	public static Vector2 GetNearestPlayerDistance(Vector3 pos)
	{
		// The search is seeded with player 0, so at least one saved player is required. x is the
		// absolute horizontal gap and y is the signed height of the player above pos. The nearest
		// player is chosen by x alone, and strict > keeps the earlier index on ties.
		Vector2 dist = new Vector2(Mathf.Abs (GameManager.gManager.savedPlayers[0].position.x - pos.x),GameManager.gManager.savedPlayers[0].position.y - pos.y);
		
		for (int i = 0; i < GameManager.gManager.savedPlayers.Length; i++) {
			float d = Mathf.Abs(GameManager.gManager.savedPlayers[i].position.x - pos.x);
			float h = GameManager.gManager.savedPlayers[i].position.y - pos.y;
			if(dist.x > d)
			{
				dist = new Vector2(d,h);
				
			}
		}
		
		return dist;
	}

	public static PlayerData GetNearestPlayer(Vector3 pos)
	{
		// Same nearest-by-x search as GetNearestPlayerDistance, but it returns the PlayerData;
		// ties keep the lower index.
		float dist = Mathf.Abs (GameManager.gManager.savedPlayers [0].position.x - pos.x);
		
		PlayerData pl = GameManager.gManager.savedPlayers[0];
		
		for (int i = 0; i < GameManager.gManager.savedPlayers.Length; i++) {
			float d = Mathf.Abs(GameManager.gManager.savedPlayers[i].position.x - pos.x);
			if(dist > d)
			{
				pl = GameManager.gManager.savedPlayers[i];
				dist = d;
			}
		}
		
		return pl;
	}
	
	public static GameObject FireProjectile (int id, Vector3 position, bool flipped, float velocity, float angle){
		// The object is returned even without a Bullet component; only a Bullet gets flip, speed
		// and Begin.
		GameObject bullet = BulletManager.bManager.getBullet (id, position, angle, flipped);  
		Bullet b = bullet.GetComponent<Bullet>();
		
		if(b!=null)
		{
			b.setFlip(flipped);
			b.velocity = velocity;
			b.Begin ();
		}
		
		return bullet;
	}
	
	public static void FireFollow (int id, Vector3 position, bool flipped, float velocity, float angle){
		GameObject bullet = BulletManager.bManager.getBullet (id, position, angle, flipped);  
		// Unlike FireProjectile, nothing is returned and Begin is not called.
		FollowGroundBullet b = bullet.GetComponent<FollowGroundBullet>();
		
		if(b!=null)
		{
			b.flipped = flipped;
			b.velocity = velocity;
		}
		
	}
	
	public static void LaunchThrowable (int id, Vector3 position, bool flipped, float velocity, float angle){
		GameObject bullet = BulletManager.bManager.getBullet (id, position, angle, flipped);  
		Throwable b = bullet.GetComponent<Throwable>();

		if(b!=null)
		{
			// The Throwable's flipped is set to the opposite of the flag passed in, and velocity
			// becomes its maxVelocity.
			if(!flipped)
			{
				b.flipped = true;
			}else
			{
				b.flipped = false;
			}
			
			b.maxVelocity = velocity;
			b.angle = angle;
		}
		
	}

	//MOVE OBJECT FUNCTIONS
	public static void moveObject(Transform tr, Vector3 pivot, Vector3 finalPos) {
		// Shifts tr by the vector from pivot to finalPos, so whatever sat at pivot ends up at
		// finalPos. Example: tr (5,0), pivot (4,0) and finalPos (10,0) give tr (11,0).
		Vector3 dist = finalPos - pivot;
		tr.position = tr.position + dist;
	}

	public static void moveObject(Transform tr, Vector3 pivot, Vector3 finalPos, float t) {
		Vector3 dist = finalPos - pivot;
		// t is clamped, so 0.5 moves half the way and values above 1 never overshoot.
		tr.position = tr.position + (dist * Mathf.Clamp(t,0,1));
	}

	public static void moveObject_M(Transform tr, Vector3 pivot, Vector3 finalPos, float m) {
		Vector3 dist = finalPos - pivot;
		// The step is capped at length m: for a gap of 10 and m of 3 it moves 3. A zero gap
		// normalizes to zero and moves nothing.
		tr.position = tr.position + (dist.normalized * Mathf.Min(dist.magnitude,m));
	}
	
	//X
	public static void moveObjectX(Transform tr, float pivot, float finalPos) {
		float dist = finalPos - pivot;
		tr.position = tr.position + new Vector3(dist , 0 , 0);
	}
	
	public static void moveObjectX(Transform tr, float pivot, float finalPos, float t) {
		float dist = finalPos - pivot;
		tr.position = tr.position + (new Vector3(dist , 0 , 0) * Mathf.Clamp(t,0,1));
	}

	public static void moveObjectX_M(Transform tr, float pivot, float finalPos, float m) {
		float dist = finalPos - pivot;
		// The normalized one-axis vector is just the sign of dist, so the step is that sign times
		// min(|dist|, m).
		tr.position = tr.position + (new Vector3(dist,0,0).normalized * Mathf.Min(Mathf.Abs(dist),m));
	}
	
	//Y
	public static void moveObjectY(Transform tr, float pivot, float finalPos) {
		float dist = finalPos - pivot;
		tr.position = tr.position + new Vector3(0, dist);
	}
	
	public static void moveObjectY(Transform tr, float pivot, float finalPos, float t) {
		float dist = finalPos - pivot;
		tr.position = tr.position + (new Vector3(0 , dist , 0) * Mathf.Clamp(t,0,1));
	}

	public static void moveObjectY_M(Transform tr, float pivot, float finalPos, float m) {
		float dist = finalPos - pivot;
		tr.position = tr.position + (new Vector3(0,dist,0).normalized * Mathf.Min(Mathf.Abs(dist),m));
	}


	//TO CAM. X. Y
	public static void moveObjectToCamX(Transform tr, float pivot, bool toRight) {

		// The target is the right or left edge of the camera screenRect, and moving pivot there
		// places it on that edge.
		float camX = toRight ? GameManager.gManager.camara.screenRect.xMax : GameManager.gManager.camara.screenRect.xMin;
		float dist = camX - pivot;

		tr.position = tr.position + new Vector3(dist , 0 , 0);
	}
	
	public static void moveObjectToCamX(Transform tr, float pivot, bool toRight, float t) {
		
		float camX = toRight ? GameManager.gManager.camara.screenRect.xMax : GameManager.gManager.camara.screenRect.xMin;
		float dist = camX - pivot;
		
		tr.position = tr.position + (new Vector3(dist , 0 , 0) * Mathf.Clamp(t,0,1));
	}

	public static void moveObjectToCamX_M(Transform tr, float pivot, bool toRight, float m) {
		
		float camX = toRight ? GameManager.gManager.camara.screenRect.xMax : GameManager.gManager.camara.screenRect.xMin;
		float dist = camX - pivot;

		tr.position = tr.position + (new Vector3(dist,0,0).normalized * Mathf.Min(Mathf.Abs(dist),m));
	}
	
	public static void moveObjectToCamY(Transform tr, float pivot, bool toUp) {

		float camY = toUp ? GameManager.gManager.camara.screenRect.yMax : GameManager.gManager.camara.screenRect.yMin;
		float dist = camY - pivot;
		
		tr.position = tr.position + new Vector3(0, dist);
	}
	
	public static void moveObjectToCamY(Transform tr, float pivot, bool toUp, float t) {
		
		float camY = toUp ? GameManager.gManager.camara.screenRect.yMax : GameManager.gManager.camara.screenRect.yMin;
		float dist = camY - pivot;
		
		tr.position = tr.position + (new Vector3(0 , dist , 0) * Mathf.Clamp(t,0,1));
	}

	public static void moveObjectToCamY_M(Transform tr, float pivot, bool toUp, float m) {

		float camY = toUp ? GameManager.gManager.camara.screenRect.yMax : GameManager.gManager.camara.screenRect.yMin;
		float dist = camY - pivot;

		tr.position = tr.position + (new Vector3(0,dist,0).normalized * Mathf.Min(Mathf.Abs(dist),m));
	}
	
	public static bool inCamera(Vector3 v){
		
		// Only x and y are tested against the camera rectangle.
		return GameManager.gManager.camara.screenRect.Contains(v);
	}
	
	public static bool onCameraLeft(Vector3 v){
		
		// The comparison is inclusive: a point exactly on the left edge counts as on the left.
		return v.x <= GameManager.gManager.camara.screenRect.xMin;
	}
	
	public static bool onCameraRight(Vector3 v){
		
		return v.x >= GameManager.gManager.camara.screenRect.xMax;
	}
	
	public static bool aboveCamera(Vector3 v){
		
		return v.y >= GameManager.gManager.camara.screenRect.yMax;
	}
	
	public static bool bellowCamera(Vector3 v){
		
		return v.y <= GameManager.gManager.camara.screenRect.yMin;
	}

	public static int getWeaponMaxAmmo(int id, int lv)
	{
		Weapon w = GameManager.gManager.UpgradesDatabase.getWeapon(id);
		// Example: initialMaxValue 50, upgradeableAmmo 10 and lv 2 give 70.
		return w.initialMaxValue + (w.upgradeableAmmo * lv);
	}

	public static void saveCredits()
	{
		foreach(PlayerData pd in GameManager.gManager.savedPlayers)
		{
			pd.credits += pd.tempCredits;
		}
	}

	public static bool awayFromCamera(Vector3 v) {

		// Planar distance from the camera transform, with z ignored; anything beyond 30 units
		// counts as away.
		float dist = Vector2.Distance(GameManager.gManager.camara.transform.position,v);
		
		return dist > 30;
	}

}
