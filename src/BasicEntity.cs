using UnityEngine;

public class BasicEntity : MonoBehaviour {

	//Life and Damage
	public int life;
	protected int damageType;
	protected int hitCount;

	//Audio
	public AudioClip damageSound;

	//Image
	public bool flipped;
	public int flipMultiplier = 1;

	//Dying
	public bool dead;
	[HideInInspector]
	public int score = 0;
	[HideInInspector]
	public int damageId = -1; //To decide who killed them

	//Shouting
	protected Vector3 damagePosition; // The position of damage
	public float shoutDistance; // The distance to cast the other enemies
	public float dieShoutDistance; // When enemy dies


	#region Alerting functions

	//Shout Functions
	public virtual void Shout(){
		RaycastHit2D[] hits;

		// A cast of only .01 works as a circle overlap test; targets without Activate are silently
		// ignored.
		hits = Physics2D.CircleCastAll(transform.position, shoutDistance, Vector2.up, .01f, LayerMask.GetMask("Enemy", "EnemyBoundaries"));

		foreach (RaycastHit2D hit in hits) {
			hit.collider.SendMessage("Activate", SendMessageOptions.DontRequireReceiver); 
		}
	}

	//When enemy die the other maybe afraid
	public virtual void DieShout(){
		RaycastHit2D[] hits;

		hits = Physics2D.CircleCastAll(transform.position, dieShoutDistance, Vector2.up, .01f, LayerMask.GetMask("Enemy", "EnemyBoundaries"));

		foreach (RaycastHit2D hit in hits) {
			hit.collider.SendMessage("Frighten", SendMessageOptions.DontRequireReceiver); 
		}
	}
	#endregion

	#region Damage Functions

	//After him get the damage.
	public virtual void Damage(int damage){
		if (damageSound != null) {
			playSound (damageSound);
		}

		life -= damage;

		// The dead flag makes Die run only once; later hits still lower life and play the sound.
		if (life <= 0 && !dead) {
			Die ();
		}
	}

	public virtual void DamageTypes(int ty){
		damageType = ty;
	}

	public virtual void AttackPos(Vector3 v){
		damagePosition = v;
	}
	public virtual void HitCount(int i){
		hitCount = i;
	}
	#endregion

	#region Clean-up
	//After his life is less or = than 0
	public virtual void Die(){
		dead = true;
		// Credits the score only when damageId is a valid index into savedPlayers and score is
		// positive, so -1 (no attacker recorded) is skipped.
		if(damageId > -1 && damageId<GameManager.gManager.savedPlayers.Length && score >0)//so all is good
			GameManager.gManager.savedPlayers[damageId].score += score;
	}
	#endregion

	#region Flipping
	//Function to change image when face the other side
	public virtual void Flip(){
		flipped = !flipped;
		// Starting at 1, this alternates between -1 and 1.
		flipMultiplier *= -1;
	}
	#endregion

	#region sound

	public virtual void playSound(AudioClip clip){

		AudioManager.aManager.playSoundOnce (clip);
	}

	public virtual AudioSource loopSound(AudioClip clip){
		return AudioManager.aManager.playSoundLooped (clip);
	}
	#endregion

	public void setDamageId(int i){//Sets the entity that damaged him
		// Passing -1 keeps the previous attacker, so the last real attacker gets the kill.
		if(i==-1)return;//so no change
		damageId = i;
	}
	
}
