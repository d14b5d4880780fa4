/*
 * Runs a two-layer scrolling boss: a front body made of repeated sections and a mirrored
 * background body that slides behind it, each carrying a turret cluster. Begin builds and lays out
 * the sections and starts the intro. After that, Update steps an intro state machine, then an
 * attack loop driven by the att field. In Idle, setAttack picks the next attack after a random
 * wait, and endAttack returns to Idle. The goRight, state and deltaTime fields are shared by every
 * phase, so each phase resets them on entry or exit.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class Gakhen_Smekyar : BasicEntity {
	private enum Attack {Enter, Idle, Laser, Missile, MissileRotating, MissileDown, Shoots,AlertStomp, Stomp, StopStomp, Charge, ChargeSide}//not in use MissileRotating, MissileDown
	public float alertTime;

	[Header("Required objects")]
	public Animator anim;
	public GameObject graphics;
	public BoxCollider2D[] boxHit;
	public BoxCollider2D boxWalk;
	public GameObject frontBoxLimit;
	public GameObject backBoxLimit;
	public ScrollChunk scrollChunk;
	public GameObject shooter;
	public TurretCluster clusterFront;
	public TurretCluster clusterBack;
	public MovingEntity mov;
	public AudioClip clip;
	public float clipVolume;
	private AudioSource aSource;
	public DieZone dieZone;

	[Header("Front part")]
	public GameObject[] frontSections;
	public GameObject frontEnd;
	public Transform headPoint;
	public Transform tailPoint;
	public Transform backPoint;
	public ParticleSystem frontParticleSystem;


	[Header("Background part")]
	public GameObject backgroundPart;
	public GameObject[] backgroundSections;
	public GameObject backgroundEnd;
	public Transform backHeadPoint;
	public Transform backTailPoint;
	public int backgrountPointA;
	public int backgrountPointB;
	public int backgrountPointC;
	public ParticleSystem backParticleSystem;

	[Header("Fields")]
	public int jumpAlertId;
	public int numberOfSections;
	public float velocity;
	public float shootsVelocity;
	public float missilesVelocity;
	public float fixWait;
	public float randomWait;
	private float finalWait;
	private float deltaTime;
	private bool begin;

	/// <summary>
	/// Extra horizontal travel, in world units, covered during one play of the stomp animation;
	/// setMultiplier raises it.
	/// </summary>
	private float stompDistance =7;
	/// <summary>
	/// Seconds that must build up in deltaCharge before setAttack may pick the charge; deltaCharge
	/// keeps counting during every other attack.
	/// </summary>
	public float chargeWait = 140;
	private bool goRight = true;
	private bool pointBEntered;
	/// <summary>
	/// Holds the intro step from -4 to -1 until the boss goes Idle; during a charge it counts the
	/// screen edges the body has reached.
	/// </summary>
	private int state;
	private ProCamera2D cam;
	private Rect r;
	private int missiles;
	public GameObject[] missilesTarget;
	private float deltaCharge;
	private float deltaDie;
	/// <summary>
	/// Countdown to the next death explosion; it starts at 0, so the first explosion comes on the
	/// first dying frame.
	/// </summary>
	private float expDieTime;
	private bool endExpl;
	private GameObject effect;
	private Attack att;

	private ProCamera2DShake shake;

	// Use this for initialization
	void Start () {
		graphics.SetActive (false);
		foreach(BoxCollider2D b in boxHit)
			b.enabled = false;

		var emisionCompTop = frontParticleSystem.emission;
		emisionCompTop.enabled = false;

		var emisionCompBot = backParticleSystem.emission;
		emisionCompBot.enabled = false;
		// Scaling is applied in Start, so life, wait times and animation speed are already set
		// before Begin lays out the body.
		setMultiplier (GameManager.gManager.multiplicador);
	}

	// Update is called once per frame
	void Update () {
		if (GameManager.gManager.paused)return;

		// Nothing moves until Begin has run; that sets cam, aSource and the section arrays that
		// later steps read.
		if (!begin)return;
		if (dead) {
			actDie ();
			return;
		}



		setPartsV ();
		deltaCharge += Time.deltaTime;

		// Cached each frame so moveFront, the stomp and setProjTarget all work from the same
		// camera rectangle.
		r = cam.screenRect;

		if (att == Attack.Enter) {
			intro ();
			return;
		} 

		// Passing false keeps the background at normal speed; only the intro moves it at three
		// times the speed.
		detectMovement (false);
		GameManager.gManager.ShakeCamera ();
		switch (att) {
		case Attack.Idle:
			deltaTime += Time.deltaTime;
			// With fixWait 2 and randomWait 1, the pause before the next attack falls between 2
			// and 3 seconds, drawn again after every attack.
			if (deltaTime >= finalWait) {
				deltaTime = 0;
				finalWait = fixWait + Random.Range (0, randomWait);
				setAttack ();
			}
			break;

		case Attack.Stomp:
			float p;
			// dx keeps the body's offset from its backPoint, so the back edge sits at the camera
			// edge and then slides inward.
			float dx = Mathf.Abs (transform.position.x - backPoint.transform.position.x);
			if (goRight) {
				// Position follows the animation's progress; with stompDistance 7 and
				// normalizedTime 0.5, the body sits 3.5 units in from the left edge plus dx.
				p = r.xMin + dx +stompDistance*anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
			} else {
				p = r.xMax - dx -stompDistance*anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
			}
			transform.position = new Vector3(p, transform.position.y, transform.position.z);

			break;
		case Attack.Charge:
			// setAttack sets deltaTime to 0 when the charge starts, and each screen-edge pass
			// resets it, so this branch runs once per pass.
			if (deltaTime == 0) {
				scrollChunk.setVel (0);
				mov.setRunning = true;
				mov.runRight = !goRight;
			}
			// Ramps at twice the frame rate and is capped at 6, so the charge speeds up to at most
			// six times velocity after 3 seconds.
			deltaTime += Time.deltaTime*2;
			deltaTime = Mathf.Clamp (deltaTime, 0, 6);
			// Because deltaTime runs at double rate, the warning shows only for the first
			// alertTime/2 seconds of each pass.
			if (deltaTime < alertTime) {
				if (effect == null || !effect.activeInHierarchy) {
					if (!goRight) {
						// The alert is placed at the leading top corner of the walk box and
						// parented to it, so it rides along with the charging body.
						effect = EffectManager.eManager.ActivateEffect (jumpAlertId, (Vector3)((Vector2)boxWalk.gameObject.transform.position + boxWalk.offset + new Vector2 (-boxWalk.size.x / 2, boxWalk.size.y - 0.5f)), 0f);
						effect.transform.parent = boxWalk.gameObject.transform;
					} else {
						effect = EffectManager.eManager.ActivateEffect (jumpAlertId, (Vector3)((Vector2)boxWalk.gameObject.transform.position + boxWalk.offset + new Vector2 (boxWalk.size.x / 2, boxWalk.size.y - 0.5f)), 0f);
						effect.transform.parent = boxWalk.gameObject.transform;
					}
					if (!flipped) {
						effect.transform.localRotation = Quaternion.Euler (0, 180, 0);
					}
				}
			}


			// detectMovement has already given velocity the sign of goRight, which is why both
			// directions below add along Vector3.right.
			float v = velocity*deltaTime;
			if (goRight) {
				transform.position += Vector3.right * v * Time.deltaTime;
				if (EnemFunc.onCameraRight (tailPoint.transform.position)) {
					goRight = false;
					// Both screen edges must be reached: on the first, state becomes 1 and the
					// boss turns around; on the second, state becomes 2 and the background layer
					// takes over.
					state ++;
					if (state < 2) {
						scrollChunk.setVel (-1);
						anim.SetInteger ("Action", 5);
						anim.SetTrigger ("BeginAction");
						deltaTime = 0;
						Flip ();
						// Snaps the front body and background just outside the camera edge it just
						// left, so the return pass starts off screen.
						EnemFunc.moveObjectToCamX (transform, headPoint.position.x, true);
						EnemFunc.moveObjectToCamX (backgroundPart.transform, backTailPoint.position.x, true);
					} else {
						EnemFunc.moveObjectToCamX (transform, tailPoint.position.x, true);
						EnemFunc.moveObjectToCamX (backgroundPart.transform, backHeadPoint.position.x, true);
						// The front body is left off screen while the background body runs across
						// behind it with the back turret cluster firing.
						att = Attack.ChargeSide;
						deltaTime = 0;
						clusterFront.enabled = false;
						clusterBack.enabled = true;
						var emisionCompTop = frontParticleSystem.emission;
						emisionCompTop.enabled = false;
						var emisionCompBot = backParticleSystem.emission;
						emisionCompBot.enabled = true;
						aSource.volume = 0.6f;
					}
				}
			} else {
				transform.position += Vector3.right * v * Time.deltaTime;
				if (EnemFunc.onCameraLeft (tailPoint.transform.position)) {
					goRight = true;
					state ++;
					if (state < 2) {
						scrollChunk.setVel (1);
						anim.SetInteger ("Action", 7);
						anim.SetTrigger ("BeginAction");
						deltaTime = 0;
						Flip ();
						EnemFunc.moveObjectToCamX (transform, headPoint.position.x, false);
						EnemFunc.moveObjectToCamX (backgroundPart.transform, backTailPoint.position.x, false);
					} else {
						EnemFunc.moveObjectToCamX (transform, tailPoint.position.x, false);
						EnemFunc.moveObjectToCamX (backgroundPart.transform, backHeadPoint.position.x, false);
						att = Attack.ChargeSide;
						deltaTime = 0;
						clusterFront.enabled = false;
						clusterBack.enabled = true;
						var emisionCompTop = frontParticleSystem.emission;
						emisionCompTop.enabled = false;
						var emisionCompBot = backParticleSystem.emission;
						emisionCompBot.enabled = true;
						aSource.volume = 0.6f;
					}
				}
			}
			break;
		case Attack.ChargeSide:
			// The background runs at three times the base speed, whatever the sign of velocity;
			// the direction comes from goRight.
			v = Mathf.Abs(velocity) *3;
			if (goRight) {
				backgroundPart.transform.position += Vector3.right * v * Time.deltaTime;
				if (EnemFunc.onCameraRight (backTailPoint.transform.position)) {
					goRight = false;
					scrollChunk.setVel (-1);
					// Resets the charge counters and puts both bodies back in place before
					// endAttack, so the next Idle starts from a known layout.
					state = 0;
					deltaTime = 0;
					EnemFunc.moveObjectToCamX (transform, headPoint.position.x, true);
					EnemFunc.moveObjectToCamX (backgroundPart.transform, backTailPoint.position.x, true);
					endAttack ();
					clusterBack.enabled = false;
					aSource.volume = 1;
				}
			} else {
				backgroundPart.transform.position += Vector3.left * v * Time.deltaTime;
				if (EnemFunc.onCameraLeft (backTailPoint.transform.position)) {
					goRight = true;
					scrollChunk.setVel (1);
					state = 0;
					deltaTime = 0;
					EnemFunc.moveObjectToCamX (transform, headPoint.position.x, false);
					EnemFunc.moveObjectToCamX (backgroundPart.transform, backTailPoint.position.x, false);
					endAttack ();
					clusterBack.enabled = false;
					aSource.volume = 1;
				}
			}
			break;

		}

	}

	/// <summary>
	/// Must be called from outside before anything moves. Sections are built before they are laid
	/// out, because setPartsPos reads the enlarged arrays.
	/// </summary>
	public void Begin(){
		aSource = AudioManager.aManager.playSoundLooped (clip);
		instantiateParts ();
		setPartsPos ();
		finalWait = fixWait + Random.Range (0, randomWait);
		// -4 is the first intro step that intro handles.
		state = -4;
		cam = GameManager.gManager.camara;
		// The background is detached so it can scroll on its own during the intro.
		backgroundPart.transform.SetParent (null);
		backgroundPart.GetComponent<Animator> ().enabled = true;

		var shapeTop = frontParticleSystem.shape;
		// The emitter is sized to half the front body's length and centred on it, so particles
		// cover the whole body.
		shapeTop.radius = Mathf.Abs(frontSections [0].transform.position.x - tailPoint.transform.position.x) / 2;
		frontParticleSystem.transform.position = new Vector3 ((frontSections [0].transform.position.x + tailPoint.transform.position.x) / 2 +0.5f, frontParticleSystem.transform.position.y, frontParticleSystem.transform.position.z);

		var shapeBot = backParticleSystem.shape;
		// The background span is scaled by its absolute x scale, because that layer is sized in
		// its own local scale.
		shapeBot.radius = Mathf.Abs (backHeadPoint.transform.position.x - backTailPoint.transform.position.x) / 2 * Mathf.Abs (backgroundPart.transform.localScale.x);
		backParticleSystem.transform.position = new Vector3 ((backHeadPoint.transform.position.x + backTailPoint.transform.position.x) / 2 , backParticleSystem.transform.position.y, backParticleSystem.transform.position.z);


		var emisionBot = backParticleSystem.emission;
		emisionBot.enabled = true;
		backParticleSystem.gameObject.SetActive (true);
		begin = true;
		GameManager.gManager.setShake (new Vector2 (0, 0.2f), 0.5f, 10, 0.2f, 0.3f);
	}

	public void intro(){
		// In step -1 the boss pauses for half a second, so the screen does not shake during that
		// pause.
		if (state != -1) {
			GameManager.gManager.ShakeCamera ();
		}
		switch (state) {
		case -4:
			moveBackground (true);
			// First the background must bring section A into view, then carry it out again, before
			// the front body appears.
			if (EnemFunc.inCamera (backgroundSections [backgrountPointA].transform.position)) {
				state++;
			}


			break;
		case -3:
			moveBackground (true);
			if (!EnemFunc.inCamera (backgroundSections [backgrountPointA].transform.position)) {
				state++;
				graphics.SetActive (true);
				foreach(BoxCollider2D b in boxHit)
					b.enabled = true;

				// Fits the walk box exactly between the front and back limit objects, with its
				// offset cleared, so it covers the whole body.
				boxWalk.size = new Vector2(Mathf.Abs(frontBoxLimit.transform.position.x - backBoxLimit.transform.position.x),boxWalk.size.y);
				boxWalk.transform.position = new Vector2((frontBoxLimit.transform.position.x +backBoxLimit.transform.position.x)/2,boxWalk.transform.position.y);
				boxWalk.offset = new Vector2(0,boxWalk.offset.y);
				var emisionCompTop = frontParticleSystem.emission;
				emisionCompTop.enabled = true;
				frontParticleSystem.gameObject.SetActive (true);
			}
			break;
		case -2:
			moveBackground (true);
			// The front body enters at 3.6 times its base speed until its back point is on screen.
			transform.position += new Vector3 (velocity * 3.6f * Time.deltaTime, 0, 0);
			if (EnemFunc.inCamera (backPoint.transform.position)) {
				state++;
				var emisionCompTop = frontParticleSystem.emission;
				emisionCompTop.enabled = false;
				aSource.volume = 0.6f;
			}
			break;
		case -1:
			deltaTime += Time.deltaTime;
			// After half a second the scroll starts and the boss goes Idle, with the audio back at
			// full volume.
			if (deltaTime > 0.5f) {
				deltaTime = 0;
				state ++;
				scrollChunk.Begin ();
				att = Attack.Idle;
				var emisionCompTop = frontParticleSystem.emission;
				emisionCompTop.enabled = true;
				aSource.volume = 1;
			}
			break;
		}
	}

	/// <summary>
	/// Keeps each background section at the height of section 0 or 1 by parity, so animated bobbing
	/// carries over to the cloned sections.
	/// </summary>
	public void setPartsV(){
		for (int i = 2; i < backgroundSections.Length; i++) {
			backgroundSections [i].transform.position = new Vector3 (backgroundSections [i].transform.position.x, backgroundSections [(i) % 2].transform.position.y, backgroundSections [i].transform.position.z);
		}
	}

	public void setPartsPos(){
		// x is the gap from section 0 to section 1, and y is the gap from section 1 to section 2;
		// the pattern repeats every two sections.
		float x = Mathf.Abs (frontSections [0].transform.position.x - frontSections [1].transform.position.x);
		float y = Mathf.Abs (frontSections [1].transform.position.x - frontSections [2].transform.position.x);
		for (int i = 2; i < frontSections.Length; i++) {
			// Front sections extend to the left of section 0: i=3 goes to -(x+y)-x, and i=4 goes
			// to -2(x+y). Odd sections take the height of section 1, and even sections take the
			// height of section 0.
			frontSections [i].transform.position = new Vector3 (frontSections [0].transform.position.x - (x + y) * (i / 2) - i % 2 * x, 
				frontSections [i % 2].transform.position.y, frontSections [0].transform.position.z);
		}
		float e = Mathf.Abs (frontSections [2].transform.position.x - frontEnd.transform.position.x);
		// The end piece keeps its original gap e behind the last section, numberOfSections-1.
		int itot = (numberOfSections -1);
		frontEnd.transform.position = new Vector3 (frontSections [0].transform.position.x - (x + y) * (itot / 2) - itot % 2 * x - e, 
			frontSections [0].transform.position.y, frontSections [0].transform.position.z);

		x = Mathf.Abs (backgroundSections [0].transform.position.x - backgroundSections [1].transform.position.x);
		y = Mathf.Abs (backgroundSections [1].transform.position.x - backgroundSections [2].transform.position.x);
		for (int i = 2; i < backgroundSections.Length; i++) {
			// Background sections extend to the right with the same spacing rule, mirroring the
			// front body.
			backgroundSections [i].transform.position = new Vector3 (backgroundSections [0].transform.position.x + (x + y) * (i / 2) + i % 2 * x, 
				backgroundSections [i % 2].transform.position.y, backgroundSections [0].transform.position.z);
		}
		e = Mathf.Abs (backgroundSections [2].transform.position.x - backgroundEnd.transform.position.x);
		backgroundEnd.transform.position = new Vector3 (backgroundSections [0].transform.position.x + (x + y) * (itot / 2) + itot % 2 * x + e, 
			backgroundSections [0].transform.position.y, backgroundSections [0].transform.position.z);
	}

	public void instantiateParts(){
		// m is the difficulty factor, also used in setMultiplier; for example, multiplicador 10
		// gives 0.35.
		float m = 0.035f * GameManager.gManager.multiplicador;
		GameObject[] newSections = new GameObject[numberOfSections];
		System.Collections.Generic.List<Turret> turrets = new System.Collections.Generic.List<Turret> ();
		newSections[0] = frontSections[0];
		newSections[1] = frontSections[1];
		// The first three sections are reused; only sections 3 and above are cloned, so
		// numberOfSections must be at least 3.
		newSections[2] = frontSections[2];
		turrets.Add (clusterFront.turrets [0]);

		for (int i = 3; i < numberOfSections; ++i) {
			// Odd indices clone section 1 and even indices clone section 0.
			newSections[i] = Instantiate(frontSections[i % 2]);
			newSections [i].transform.SetParent (transform);
			newSections [i].transform.localScale = Vector2.one;
			// The child turrets of sections 5, 9 and so on join the cluster, while those of
			// sections 3, 7 and so on are removed; the even clones keep their child but are not
			// added.
			if (i % 4 == 1) {
				turrets.Add (newSections [i].transform.GetChild (0).GetComponent<Turret> ());
			} else if (i % 4 == 3) {
				Destroy (newSections [i].transform.GetChild (0).gameObject);
			}
		}
		clusterFront.turrets = turrets.ToArray ();
		clusterFront.setMult (GameManager.gManager.multiplicador);
		// With m 0.35, waitTime falls by 0.35/1.1, about 32 percent.
		clusterFront.waitTime -= clusterFront.waitTime/1.1f*m;
		if (GameManager.gManager.multiplicador > 25){
			clusterFront.type = TurretCluster.Type.Random;
		}
		// From here on, frontSections holds the full chain that setPartsPos and Begin index.
		frontSections = newSections;


		newSections = new GameObject[numberOfSections];
		turrets = new System.Collections.Generic.List<Turret> ();
		newSections[0] = backgroundSections[0];
		newSections[1] = backgroundSections[1];
		newSections[2] = backgroundSections[2];
		turrets.Add (clusterBack.turrets [0]);

		for (int i = 3; i < numberOfSections; ++i) {
			newSections[i] = Instantiate(backgroundSections[i % 2]);
			newSections [i].transform.SetParent (backgroundPart.transform);
			newSections [i].transform.localScale = Vector2.one;
			if (i % 4 == 1) {
				turrets.Add (newSections [i].transform.GetChild (0).GetComponent<Turret> ());
			} else if (i % 4 == 3) {
				Destroy (newSections [i].transform.GetChild (0).gameObject);
			}
		}
		clusterBack.turrets = turrets.ToArray ();
		clusterBack.setMult (GameManager.gManager.multiplicador);
		clusterBack.waitTime -= clusterBack.waitTime/1.1f*m;
		if (GameManager.gManager.multiplicador > 25){
			clusterBack.type = TurretCluster.Type.Random;
		}
		backgroundSections = newSections;
	}

	/// <summary>
	/// Keeps the front body at the trailing camera edge and lets the background follow while its
	/// tail is still on screen.
	/// </summary>
	void detectMovement(bool b){
		if (att != Attack.Stomp && att != Attack.Charge && att != Attack.ChargeSide) {
			moveFront ();
		}
		// Forces the sign of velocity to match goRight, because the movement code adds velocity
		// without checking the direction.
		if(goRight && velocity<0){
			velocity *= -1;
		}
		if(!goRight && velocity>0){
			velocity *= -1;
		}
		if (att != Attack.Charge && att != Attack.ChargeSide) {


			if (goRight) {
				// Once the background tail has passed the trailing edge, the background is
				// parented back to the front body's parent and its emission stops.
				if (!EnemFunc.onCameraLeft (backTailPoint.transform.position)) {
					backgroundPart.transform.SetParent (null);
					moveBackground (b);
					var emisionCompBot = backParticleSystem.emission;
					emisionCompBot.enabled = true;
				} else {
					backgroundPart.transform.SetParent (transform.parent);
					var emisionCompBot = backParticleSystem.emission;
					emisionCompBot.enabled = false;
				}
			} else {
				if (!EnemFunc.onCameraRight (backTailPoint.transform.position)) {
					backgroundPart.transform.SetParent (null);
					moveBackground (b);
					var emisionCompBot = backParticleSystem.emission;
					emisionCompBot.enabled = true;
				} else {
					backgroundPart.transform.SetParent (transform.parent);
					var emisionCompBot = backParticleSystem.emission;
					emisionCompBot.enabled = false;
				}
			}
		}

	}

	void moveFront(){
		if (goRight) {
			// Slides the body until its back point meets the camera edge; the tolerance is 0.01 on
			// the left and 0.5 on the right.
			if (Mathf.Abs (backPoint.transform.position.x - r.xMin) > 0.01f) {
				EnemFunc.moveObjectToCamX_M (transform, backPoint.transform.position.x, false,velocity*2.4f*Time.deltaTime);
			}
		}
		if (!goRight){
			if (Mathf.Abs (backPoint.transform.position.x - r.xMax) > 0.5f) {
				EnemFunc.moveObjectToCamX_M (transform, backPoint.transform.position.x, true, Mathf.Abs(velocity)*2.4f*Time.deltaTime);
			}

		}

	}

	void moveBackground(bool b){
		// The background moves against the sign of velocity, three times as fast during the intro.
		backgroundPart.transform.position += new Vector3 (-velocity*Time.deltaTime*(b?3:1), 0, 0);
	}

	Attack setAttack(){
		int a;
		// The charge, number 4, is chosen only when chargeWait seconds have built up and the
		// background tail is off screen; otherwise one of the other four actions is picked at
		// random.
		if (isTailInBackground () || deltaCharge < chargeWait) {
			a = Random.Range (0, 4);
		} else {
			deltaCharge = 0;
			a = 4;
		}
		switch (a) {
		case 0:
			// A player below the shooter gets animator action 0, and any other player gets action
			// 1.
			if (EnemFunc.GetNearestPlayer (transform.position).position.y < shooter.transform.position.y) {
				anim.SetInteger ("Action", 0);
				anim.SetTrigger ("BeginAction");
			} else {
				anim.SetInteger ("Action", 1);
				anim.SetTrigger ("BeginAction");
			}
			att = Attack.Laser;
			break;
		case 1:
			anim.SetInteger ("Action", 2);
			anim.SetTrigger ("BeginAction");
			att = Attack.Missile;
			setProjTarget ();
			break;
		case 2:
			// A player above the shooter gets the missile action; otherwise the boss fires shoots.
			if (EnemFunc.GetNearestPlayer (transform.position).position.y > shooter.transform.position.y) {
				anim.SetInteger ("Action", 2);
				anim.SetTrigger ("BeginAction");
				att = Attack.Missile;
			} else {
				anim.SetInteger ("Action", 3);
				anim.SetTrigger ("BeginAction");
				att = Attack.Shoots;
			}
			break;
		case 3:
			anim.SetInteger ("Action", 4);
			anim.SetTrigger ("BeginAction");
			att = Attack.AlertStomp;
			break;
		case 4:
			anim.SetInteger ("Action", 5);
			anim.SetTrigger ("BeginAction");
			// The charge turns on the front cluster and the walk box; endAttack turns the walk box
			// off again.
			clusterFront.enabled =true;
			deltaTime = 0;
			boxWalk.enabled = true;
			att = Attack.Charge;
			state = 0;
			break;
		}
		return Attack.Idle;
	}

	/// <summary>
	/// Returns false only when the background tail has passed the camera edge behind the direction
	/// of travel.
	/// </summary>
	bool isTailInBackground(){
		if (goRight && EnemFunc.onCameraLeft (backTailPoint.transform.position)) {
			return false;
		}
		if (!goRight && EnemFunc.onCameraRight (backTailPoint.transform.position)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only the mode is switched here; the Stomp case in Update then drives the position from the
	/// animation.
	/// </summary>
	void startStomp(){
		att = Attack.Stomp;
	}

	void stopStomp(){
		GameManager.gManager.forceShake (new Vector2 (0, 2f));
		att = Attack.StopStomp;
	}

	/// <summary>
	/// Also resets the missile counter, so the next volley recomputes its targets.
	/// </summary>
	void endAttack(){
		att = Attack.Idle;
		missiles = 0;
		boxWalk.enabled = false;
		var emisionCompTop = frontParticleSystem.emission;
		emisionCompTop.enabled = true;
	}

	void shootProjectile(int i){
		EnemFunc.FireProjectile (i, shooter.transform.position, !goRight, shootsVelocity, 0f);
	}

	void shootPurpleBullet(int id){
		// Targets are set again at the start of each volley, and each shot takes the next
		// missilesTarget in order.
		if (missiles == 0) {
			setProjTarget ();
		}
		ToTargetBullet tg = (EnemFunc.FireProjectile (id, shooter.transform.position, !goRight, 5, 0f)).GetComponent<ToTargetBullet> ();
		tg.target = missilesTarget [missiles].transform;
		missiles++;
	}

	void setProjTarget(){
		// Spreads five targets over the screen width minus the shooter's offset, starting from the
		// far edge. For example, width 18 and offset 6 give spacing 2, so the targets sit at 1, 3,
		// 5, 7 and 9 units in from the edge.
		float width = (r.width - Mathf.Abs(transform.position.x - shooter.transform.position.x))/6;
		if (goRight) {
			for (int i = 0; i < 5; ++i) {
				missilesTarget [i].transform.position = new Vector3(r.xMax - (width*(i+0.5f)),missilesTarget [i].transform.position.y,missilesTarget [i].transform.position.z);
			}
		} else {
			for (int i = 0; i < 5; ++i) {
				missilesTarget [i].transform.position = new Vector3(r.xMin + (width*(i+0.5f)),missilesTarget [i].transform.position.y,missilesTarget [i].transform.position.z);
			}
		}
	}

	public void doScrollRepeat(){
		setProjTarget ();
	}

	public override void Flip(){
		base.Flip ();
		// Both bodies are mirrored, and every turret copies the base flipped flag so its aim
		// matches.
		transform.localScale = new Vector3 (transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
		backgroundPart.transform.localScale = new Vector3 (backgroundPart.transform.localScale.x * -1, backgroundPart.transform.localScale.y, backgroundPart.transform.localScale.z);
		foreach (Turret t in clusterFront.turrets) {
			t.flipped = flipped;
		}
		foreach (Turret t in clusterBack.turrets) {
			t.flipped = flipped;
		}
	}

	public override void Die(){
		// The boss cannot die while the background tail is on screen; the hit is ignored and life
		// stays as it is.
		if (isTailInBackground ()) 
			return;
		base.Die ();
		Destroy (dieZone);
		foreach(BoxCollider2D b in boxHit)
			b.enabled = false;

		boxWalk.enabled = false;

		// Stops the scroll and player movement, then fades to white over 3 seconds.
		GameManager.gManager.cancelMovement = true;
		aSource.Stop ();
		var emisionCompTop = frontParticleSystem.emission;
		emisionCompTop.enabled = false;

		var emisionCompBot = backParticleSystem.emission;
		emisionCompBot.enabled = false;

		scrollChunk.setVel (0);

		anim.SetTrigger ("Die");
		ProCamera2DTransitionsFX transition = GameManager.gManager.fx;
		transition.Clear ();
		transition.DurationEnter = 3;
		transition.BackgroundColorEnter = new Color (1, 1, 1, 1);
		transition.DelayEnter = 0;
		transition.DurationExit = 3;
		transition.BackgroundColorExit = new Color (1, 1, 1, 1);
		transition.DelayExit = 0;
		transition.CreateMaterials ();
		transition.TransitionExit ();

		if (goRight) {
			// Clamps tail and head to within 0.2 units of the screen, so actDie places the
			// explosions on screen.
			tailPoint.transform.position = new Vector3 (Mathf.Max (GameManager.gManager.camara.screenRect.xMin - 0.2f, tailPoint.transform.position.x), tailPoint.transform.position.y);
			headPoint.transform.position = new Vector3 (Mathf.Min (GameManager.gManager.camara.screenRect.xMax + 0.2f, headPoint.transform.position.x), headPoint.transform.position.y);
		} else {
			tailPoint.transform.position = new Vector3 (Mathf.Min (GameManager.gManager.camara.screenRect.xMax + 0.2f, tailPoint.transform.position.x), tailPoint.transform.position.y);
			headPoint.transform.position = new Vector3 (Mathf.Max (GameManager.gManager.camara.screenRect.xMin - 0.2f, headPoint.transform.position.x), headPoint.transform.position.y);
		}


		MusicChanger mc = GetComponent<MusicChanger> ();
		if (mc != null) {
			mc.startMusicChange();
		}
	}

	private void actDie(){
		deltaDie += Time.deltaTime;

		// For 5 seconds it spawns an explosion every 0.03 to 0.33 seconds, at random points
		// between tail and head.
		if (deltaDie < 5) {
			expDieTime -= Time.deltaTime;
			if (expDieTime < 0) {
				expDieTime = 0.03f+Random.Range(0, 0.3f);
				EffectManager.eManager.ActivateEffect (1, new Vector3(Random.Range(tailPoint.transform.position.x,headPoint.transform.position.x), Random.Range(headPoint.transform.position.y+0.5f, headPoint.transform.position.y-1.5f)));
			}
		}


		// After 6 seconds it fades back in, shows the score and destroys both bodies; endExpl
		// guards against running this twice.
		if (deltaDie > 6 && !endExpl) {
			
			endExpl = true;
			GameManager.gManager.fx.TransitionEnter ();
			GameManager.gManager.isShowScore = true;
			GameManager.gManager.setPlayerY (0.4f);
			Destroy (backgroundPart);
			Destroy (gameObject);
		}

	}


	public void setMultiplier(int i){
		
		float m = 0.035f * i;
		// With multiplier 10, m is 0.35, so the animation speed and shot speed scale by about 1.03
		// and life by 0.975.
		anim.speed = 0.8f+m/3*2;
		life = (int)((0.8f+m/2) * life);
		shootsVelocity = (0.8f+m/3*2) * shootsVelocity;
		// The score depends on life after scaling.
		score = life * 50 * i;
		stompDistance += m*2;
		// Both waits shrink by m/2; for example, m 0.35 cuts them by 17.5 percent.
		fixWait -= fixWait/2*m;
		randomWait -= randomWait/2*m;
	}

	void OnDestroy(){
		// The looped audio source belongs to the audio manager, so it is stopped here when the
		// boss is destroyed.
		if (aSource != null && aSource.isPlaying) {
			aSource.Stop();
		}
	}
}
