/*
 * Controls a hovering tank enemy that closes in on a chosen player and fires when it is near and
 * on screen. While alive, it sets its looping hover sound's volume each frame from its distance to
 * the camera. Until sight, the global alert, damage, Activate or Frighten activates it, it does
 * nothing else. Once active, Update picks a target, starts a flip animation when the target is
 * behind it, and moves toward the target until it is within shootDistance and inside the camera.
 * It starts the shooting animation each time shootTimer reaches shootTime. The flipping and
 * shooting flags block movement and firing until Flip and endShooting clear them.
 */
using UnityEngine;

public class TankEnemy : BasicEntity
{
    public Animator anim;
    public Rigidbody2D rigid;
    public BoxCollider2D box;
    public float detectionDistance;
    /// <summary>
    /// Projectile ids chosen by the num argument of FireProjectile.
    /// </summary>
    public int[] projectilsId;
    public float projectileVelocity;
    
    public float velocityX;
    public Transform shooter;   

    //Shooting
    public float shootTime;
    public float shootDistance;
    bool shooting;
    float shootTimer;

    float timeCount;
    float timeCount2;
    /// <summary>
    /// Kept up to date by CameraEnter and CameraExit. The tank will not fire while it is off
    /// camera.
    /// </summary>
    bool inCamera;

	[SerializeField]
	SpriteRenderer spr;
    /// <summary>
    /// Set after each shot, so the next frame picks the nearest player again.
    /// </summary>
    bool selectPlayer;
    PlayerData playerSelected;
    /// <summary>
    /// True from the Flip trigger until Flip runs, which keeps the tank from moving and from
    /// triggering a second flip.
    /// </summary>
    bool flipping;

    public AudioClip[] sounds;
    AudioSource hoverSound;

	bool activated;

	/// <summary>
	/// The smaller screen dimension: the sound plays at full volume within this distance.
	/// </summary>
	float soundDistance;

		// Use this for initialization
		void Start ()
    {
        // sounds[4] is the hover loop, so sounds needs at least five clips.
        hoverSound = loopSound(sounds[4]);
		soundDistance = Mathf.Min(GameManager.gManager.camara.screenRect.size.x, GameManager.gManager.camara.screenRect.size.y);

		float dist = Vector2.Distance(GameManager.gManager.camara.screenRect.center, transform.position) - soundDistance;
		// Volume falls off over 2 units beyond soundDistance. Example: with soundDistance 10, a
		// distance of 11 gives 0.5, 12 or more gives 0, and 10 or less gives 1.
		hoverSound.volume = Mathf.Clamp(1 - dist / 2, 0, 1);
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (GameManager.gManager.paused)
        {
            return;
        }

        if (life > 0)
        {
			float dist = Vector2.Distance(GameManager.gManager.camara.transform.position, transform.position) - soundDistance;
			// Here the volume never drops below 0.1, and the distance is measured from the camera
			// transform instead of the screen centre.
			hoverSound.volume = Mathf.Clamp(1 - dist / 2, 0.1f, 1);
		}

		if (!activated)
		{
				if (EnemFunc.DetectPlayer(transform.position, detectionDistance) || GameManager.gManager.enemiesAlerted)
				{	
					activated = true;
					Shout();
				}
		}
		else
		{
				// The tank picks a new target after each shot, or when it has none or its target
				// is dead.
				if (selectPlayer || playerSelected == null || playerSelected.dead)
        {
                selectPlayer = false;
                playerSelected = EnemFunc.GetNearestPlayer(transform.position);
            }

            if (!shooting && !dead)
            {
                // Counts only while the tank is not shooting, so the reload time starts after
                // endShooting.
                shootTimer += Time.deltaTime;

                if (playerSelected != null)
                {
                    if (!flipped)
                    {
                        if (playerSelected.position.x > transform.position.x && !flipping)
                        {
                            flipping = true;
                            anim.SetTrigger("Flip");
                        }
                    }

                    if (flipped)
                    {
                        if (playerSelected.position.x < transform.position.x && !flipping)
                        {
                            flipping = true;
                            anim.SetTrigger("Flip");
                        }
                    }

                    // An unflipped tank moves toward negative x. It keeps moving while the target
                    // is outside shootDistance or the tank is off camera, and stops once both
                    // hold.
                    if (!flipping)
                    {
                        if (Mathf.Abs(playerSelected.position.x - transform.position.x) > shootDistance || !inCamera)
                        {
                            if (!flipped)
                            {
                                rigid.velocity = new Vector2(-velocityX, rigid.velocity.y);
                            }
                            else
                            {
                                rigid.velocity = new Vector2(velocityX, rigid.velocity.y);
                            }
                        }
                        else
                        {
                            rigid.velocity = new Vector2(0, rigid.velocity.y);
                        }
                    }
                    else
                    {
                        rigid.velocity = new Vector2(0, rigid.velocity.y);
                    }
                }
            }

            // Firing waits for any flip to finish. If the timer is full but the target is out of
            // range, the timer keeps its value and the tank fires as soon as it is back in range.
            if (shootTimer >= shootTime && !flipping)
            {
                if (Mathf.Abs(playerSelected.position.x - transform.position.x) <= shootDistance && inCamera)
                {
                    shooting = true;
                    shootTimer = 0;
                    anim.SetBool("Shooting", true);
                    selectPlayer = true;
                }
            }

            if (life <= 0)
            {
                // After death the fade starts once the death animation passes 90%.
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f)
                {
                    DestroyItself();
                }
            }
        }
    }

    public void DestroyItself()
    {
        timeCount += Time.deltaTime;

        if (timeCount > 1)
        {
            timeCount2 += Time.deltaTime;

            if (timeCount >= 1.03f)
            {
                timeCount = 1;
                spr.color = new Color(1, 1, 1, -spr.color.a);
            }

            if (timeCount2 >= 1.5f)
            {
                Destroy(gameObject);
            }
        }
    }

    void FireProjectile(int num)
    {
        // The angle is fixed at 180 degrees, and flipped sets the side.
        EnemFunc.FireProjectile(projectilsId[num], shooter.position, flipped, projectileVelocity, 180);
    }

    void endShooting()
    {
        shooting = false;
        anim.SetBool("Shooting", false);
        // A hit taken during the shot leaves the Damage trigger set; resetting it keeps the hit
        // animation from playing late.
        anim.ResetTrigger("Damage");
    }

    public override void Die()
    {
        base.Die();
        DieShout();

        anim.SetTrigger("Die");
        // The whole object moves to Ignore Raycast, while the other enemies move only their
        // collider's object.
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        if (hoverSound != null)
        {
            hoverSound.Stop();
        }
    }

    public override void Flip()
    {
        base.Flip();
        transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
        // Clears the flag set when the Flip trigger fired, so movement and shooting can go on.
        flipping = false;
    }

    public void playTankSound(int sound)
    {
        playSound(sounds[sound]);
    }

    /// <summary>
    /// Lets a caller pick the loop by its index in sounds; the returned source is not kept.
    /// </summary>
    void loopSound(int sound)
    {
        loopSound(sounds[sound]);
    }

    public void CameraEnter(bool changeLayer)
    {
        inCamera = true;
    }

    public void CameraExit()
    {
        inCamera = false;
    }

    public void setMultiplier(int i)
    {
        float percent = 0.035f * i;

        anim.speed = (0.7f + percent / 2);

        // Example: life 10 at i = 10 gives (int)(0.975 × 10) = 9, so the score is 9000.
        life = (int)((0.8f + percent / 2) * life);

        score = life * 100 * i;

        // shootTime and velocityX each lose a third of themselves times percent. Example:
        // shootTime 3 at i = 10 becomes 3 − 1 × 0.35 = 2.65.
        shootTime -= (shootTime / 3) * percent;
        velocityX -= (velocityX / 3) * percent;
        projectileVelocity = projectileVelocity * (0.8f + percent / 2); 
    }

    public override void Damage(int damage)
    {
        base.Damage(damage);
        anim.SetTrigger("Damage");
		// Being hit activates the tank, and the shout happens only the first time.
		if (!activated)
		{
			activated = true;
			Shout();
		} 
    }

    public void Activate()
    {
        activated = true;
    }


    public void Frighten()
    {
        activated = true;
        Shout();
    }

    void OnDestroy()
    {
        // Stops the hover loop even when the tank is removed without dying.
        if (hoverSound != null)
        {
            hoverSound.Stop();
        }
    }
}
