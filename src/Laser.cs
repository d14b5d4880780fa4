/*
 * Draws a LineRenderer beam from this object along its right axis, animating the material through
 * a sprite sheet by texture offsets, and box-casts along the beam each Update. A cut beam ends at
 * the first hit that passes its filter, moves the spark and laserLimit there, can push that body
 * and damages it at hitsPerSecond; with uncutted it keeps full length and damages everything in
 * the cast. slowMovement grows the far end gradually through a child object and can later pull the
 * origin in behind it. Two looping AudioSources play the firing and hitting clips, and OnDisable
 * hides the beam and spark and stops both.
 */
using UnityEngine;
public class Laser : MonoBehaviour
{
    public LayerMask collide;
    public string rayLayer;
    public float distance;
    public float Width;
    public Material laser;
    public Vector2 laserAnimation = new Vector2(1, 1);
    public GameObject spark;
    public GameObject laserLimit;
	
    public Vector2 offset;
    public float framerate;
    public int frameQuantity;
    public AudioClip soundFiring;
    public AudioClip soundHitting;
	public bool uncutted = false;
	public bool spring = false;
	public bool push =false;
	public float pushQuantity=0;

    //Dañar
    public bool damage = false;
    public int damageType = 0;
    public float totalDamage=0;
    public float hitsPerSecond = 0;

	public bool slowMovement = false; 
	public float slowVelocity = 0; 
	public float secondsToStop = 0;
	
	
	
    private float rHitsPerSecond;
    private float hitCont;
	
    private LineRenderer line;
    private int hitId =-1;
    private RaycastHit2D[] hits;
    private GameObject sparkC;
    private float currentFrameX = 0;
    private float currentFrameY = 0;
    private float animTime;
    private float timer = 0;
	private float timerHit = 0;
    private float offsetX;
    private float offsetY;
    private float currentOffsetX = 0;
    private float currentOffsetY = 0;
    private Vector2 startScale;
    private AudioSource audioS;
    private AudioSource audioS2;
    private float frameQuantityC = 1;
	
    private bool setFiring = false;
    private bool setHitting = false;
	
	private Rigidbody2D rigidB;
	private Transform hitTransform = null;
	
	private bool flipped=false;
	private GameObject slowEnd = null;
	private float contStop = 0;
	public GameObject discountTo;
	public string message;
	
	
	private Vector3 initialPos;
	
	public int playerID = -1;

    void Start()
    {
        // Seconds between damage ticks: hitsPerSecond 4 gives 0.25.
        rHitsPerSecond = 1 / hitsPerSecond;
        // A negative world x scale is matched with a 180 degree Y rotation, and Update keeps the
        // two in step as the scale changes.
        if (transform.lossyScale.x < 0)
        {
            flipped = true;
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, 180, transform.localEulerAngles.z);
        }
		if (slowMovement) {
			// An empty child at the origin that marks the moving far end of the beam in slow mode.
			slowEnd = new GameObject();
			slowEnd.transform.parent = transform;
			slowEnd.transform.localPosition = new Vector3 (0, 0, 0);
		}
        if (spark != null)
        {
            sparkC = Instantiate(spark, transform.position, Quaternion.identity);
            sparkC.transform.parent = transform;
            sparkC.transform.localEulerAngles = new Vector3(0, 0, 0);
            sparkC.SetActive(false);
        }

        initialPos = transform.position;

        line = gameObject.AddComponent<LineRenderer>();
        line.sortingLayerName = rayLayer;
        line.enabled = true;
        line.useWorldSpace = true;
        line.material = laser;
        // The scale shows one frame of the sheet: 4 columns and 2 rows give 0.25 by 0.5, plus
        // offset.
        line.material.SetTextureScale("_MainTex", new Vector2(1 / laserAnimation.x, 1 / laserAnimation.y)+offset);
        line.SetWidth(Width, Width);
        
        offsetX = 1 / laserAnimation.x;
        offsetY = 1 / laserAnimation.y;

        // A sheet with a single column or row gets a zero step, so that axis stays at the base
        // offset.
        if (offsetX == 1)
            offsetX = 0;
        if (offsetY == 1)
            offsetY = 0;

        animTime = 1 / framerate;

        startScale = new Vector2(1 / laserAnimation.x, 1 / laserAnimation.y);
		
		//sounds
		audioS = gameObject.AddComponent<AudioSource>();
		audioS.loop = true;
        audioS.clip = soundFiring;
		audioS.volume = 0.4f;

        audioS2 = gameObject.AddComponent<AudioSource>();
        audioS2.loop = true;
        audioS2.clip = soundHitting;
		audioS2.volume = 0.4f;


        //damages
        hitCont = rHitsPerSecond;

    }
    void Update()
    {
			if(!audioS.isPlaying)
				audioS.Play();
        timer += Time.deltaTime;
        timerHit += Time.deltaTime;
        
		//controlar el flip con el player
		if (transform.lossyScale.x < 0 && !flipped) {
			flipped = true;
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, 180, transform.localEulerAngles.z);
		}else{
			if(flipped){
				if (transform.lossyScale.x > 0) {
					flipped = false;
					transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x, 0, transform.localEulerAngles.z);
				}
			}
		}
		//controlar dinamica de laser si es slow
		if (slowMovement) {
			contStop+=Time.deltaTime;
			// The slow end grows by slowVelocity per second while it is held, the beam hits nothing
			// and it is still shorter than distance.
			if (slowEnd.transform.parent != null && Vector3.Distance (slowEnd.transform.localPosition, Vector3.zero) <= distance && hitId==-1) {
				// The end moves along local x by slowVelocity times the frame time; 5 at 60 frames
				// per second adds about 0.083 each frame. hitId here still holds the previous
				// frame's result.
				slowEnd.transform.localPosition = Vector2.right * (slowEnd.transform.localPosition.magnitude + slowVelocity * Time.deltaTime);
			}
			// After secondsToStop (0 turns this off) the end is detached and stays fixed in the
			// world while the origin moves toward it along its facing at slowVelocity; within 0.1
			// units both objects are destroyed.
			if(contStop>=secondsToStop && secondsToStop>0){
				if(slowEnd.transform.parent!=null){
					slowEnd.transform.parent=null;
				}
				float x = slowVelocity * Mathf.Cos (this.transform.eulerAngles.z * Mathf.Deg2Rad);
				float y = slowVelocity * Mathf.Sin (this.transform.eulerAngles.z * Mathf.Deg2Rad);
				transform.position = new Vector3(transform.position.x+x*Time.deltaTime,transform.position.y+y*Time.deltaTime,transform.position.z);
				if(Vector3.Distance(transform.position,slowEnd.transform.position)<=0.1f){
					Destroy(slowEnd);
					Destroy(gameObject);
				}
			}
			line.SetPosition (1, slowEnd.transform.position);
			if (laserLimit != null) {
				laserLimit.transform.position = slowEnd.transform.position;
			}
			// The texture is narrowed by the share of distance reached: an end 3 units out of 6
			// halves the x scale.
			float proportion=Mathf.Clamp(slowEnd.transform.localPosition.magnitude/distance,0,1);
			line.material.SetTextureScale("_MainTex", new Vector2(1 / laserAnimation.x*proportion, 1 / laserAnimation.y)+offset);
		}
        line.SetPosition(0, transform.position);
        if (timer >= animTime)
        {
		
            // Frames advance along a row, then to the next row, wrapping to the first row after
            // the last.
            currentFrameX++;
            if (currentFrameX >= laserAnimation.x)
            {
                currentFrameX = 0;
                currentFrameY++;
                if (currentFrameY >= laserAnimation.y)
                    currentFrameY = 0;
            }
            
            // frameQuantity limits how many frames play before going back to the first.
            frameQuantityC++;
            // With frameQuantity 3 the counter passes 3 on the third advance, so frames 0, 1 and 2
            // play before the return to 0.
            if (frameQuantityC > frameQuantity)
            {
                currentFrameX = 0;
                currentFrameY = 0;
                frameQuantityC = 1;
            }
            line.material.SetTextureOffset("_MainTex", new Vector2(offsetX * currentFrameX, offsetY * currentFrameY)+offset);
            timer = 0;
        }
        if (!uncutted)
        {
			if(slowMovement){
				// A thin box Width tall, rotated with the beam, is swept along it; in slow mode
				// the sweep only reaches the current end.
				hits = Physics2D.BoxCastAll(transform.position,new Vector2(0.01f,Width),transform.eulerAngles.z,transform.right,Vector3.Distance(slowEnd.transform.position,transform.position),collide);
			}else{
            	hits = Physics2D.BoxCastAll(transform.position,new Vector2(0.01f,Width),transform.eulerAngles.z ,transform.right, distance, collide);
			}
				hitId = -1;
			for (int i = 0; i < hits.Length; i++)
			{
				Vector2 dirHR = new Vector2 (Mathf.Cos (transform.eulerAngles.z * Mathf.Deg2Rad), Mathf.Sin (transform.eulerAngles.z * Mathf.Deg2Rad));
				// Ground whose normal points within 95 degrees of the beam direction, so not back
				// at it, is passed over, as is any collider with a PlatformEffector2D; the first
				// other entry in the array stops the beam.
				if (hits[i].collider.gameObject.layer == LayerMask.NameToLayer ("Ground") && Vector2.Angle (hits [i].normal, dirHR) < 95) {
				} else {
					if (hits [i].collider.gameObject.GetComponent<PlatformEffector2D> () == null) {
						hitId = i;
						break;
					}
				}
			}
			if (hitId != -1)
			{
				// The Rigidbody2D is looked up only when the hit object changes and is kept in
				// rigidB.
				if(hitTransform!=hits[hitId].transform){
					hitTransform=hits[hitId].transform;
					if(push){
						rigidB=hits[hitId].transform.GetComponent<Rigidbody2D>();
					}
				}
				// setFiring and setHitting record which state was entered last, so the texture
				// reset on the firing side runs once per change, and setHitting picks the hit
				// sound at the end of Update.
				if (!setHitting)
				{
					setFiring = false;
					setHitting = true;
				}
				line.SetPosition(1, hits[hitId].centroid);
				if (laserLimit != null)
				{
					laserLimit.transform.position = hits[hitId].centroid;
				}
				if (spark != null)
				{
					if(!sparkC.activeInHierarchy)
						sparkC.SetActive(true);
					sparkC.transform.position = hits[hitId].centroid;
				}
				if(!spring)
					line.material.SetTextureScale("_MainTex", new Vector2(startScale.x * hits[hitId].fraction, startScale.y)+offset);
				if (damage)
				{
					
					hitCont += Time.deltaTime;
					// totalDamage is truncated to int; with 0.25 s between ticks a held target is
					// damaged four times a second.
					if (hitCont >= rHitsPerSecond)
					{
						if(playerID!=-1)
							hits[hitId].transform.SendMessage ("setDamageId", playerID, SendMessageOptions.DontRequireReceiver);
						hits[hitId].collider.SendMessage("DamageTypes",damageType,SendMessageOptions.DontRequireReceiver);
						hits[hitId].collider.SendMessage("Damage",(int)totalDamage, SendMessageOptions.DontRequireReceiver);
						hitCont = 0;
						// discountTo is sent message on every tick, and the miss branches below
						// keep the same timer, so it is told whether or not anything is hit.
						if(discountTo!=null)
							discountTo.SendMessage(message,SendMessageOptions.DontRequireReceiver);
					} 
				}
				if(push && rigidB!=null){
					float y = pushQuantity * Mathf.Sin (this.transform.eulerAngles.z * Mathf.Deg2Rad);
					float x = pushQuantity * Mathf.Cos (this.transform.eulerAngles.z * Mathf.Deg2Rad);
					// The force is added every frame the beam rests on that body, pointing along
					// the beam.
					rigidB.AddForce(new Vector2(x,y));
				}
					
			}
			else
			{
				if (!setFiring)
				{
					setFiring = true;
					setHitting = false;
					if(!spring)
						line.material.SetTextureScale("_MainTex", new Vector2(startScale.x, startScale.y)+offset);
				}
				// In slow mode the end was already placed at slowEnd above.
				if (slowMovement) {
				} else {
					line.SetPosition (1, transform.position + transform.right * distance);
					if (laserLimit != null) {
						laserLimit.transform.position = transform.position + transform.right * distance;
					}
				}
				if (sparkC != null)
				{
                    
					sparkC.SetActive(false);
				}
				if (damage)
				{
					hitCont += Time.deltaTime;
					if (hitCont >= rHitsPerSecond)
					{
						hitCont = 0;
						if(discountTo!=null)
							discountTo.SendMessage(message,SendMessageOptions.DontRequireReceiver);
					}
				}
			}
        }else
        {
			if(slowMovement){
				hits = Physics2D.BoxCastAll(transform.position,new Vector2(0.01f,Width),transform.eulerAngles.z,transform.right,Vector3.Distance(slowEnd.transform.position,transform.position),collide);
			}else{
				hits = Physics2D.BoxCastAll(transform.position,new Vector2(0.01f,Width),transform.eulerAngles.z ,transform.right, distance, collide);
			}
			// The beam passes through what it hits, so it keeps its whole length either way.
			if (slowMovement) {
			} else {
				line.SetPosition (1, transform.position + transform.right * distance);
				if (laserLimit != null) {
					laserLimit.transform.position = transform.position + transform.right * distance;
				}
			}
			if (hits.Length > 0)
            {
                if (!setHitting)
                {
                    setFiring = false;
                    setHitting = true;
                }
				if(damage)
				{
					
					hitCont += Time.deltaTime;
					if (hitCont >= rHitsPerSecond)
					{
						// Unlike the cut beam, every hit is damaged, with no ground or platform
						// filtering.
						foreach (RaycastHit2D hit in hits){
							if(playerID!=-1)
								hit.collider.SendMessage ("setDamageId", playerID, SendMessageOptions.DontRequireReceiver);
							hit.collider.SendMessage("DamageTypes",damageType,SendMessageOptions.DontRequireReceiver);
							hit.collider.SendMessage("Damage",(int)totalDamage, SendMessageOptions.DontRequireReceiver);
						}
						hitCont = 0;
						if(discountTo!=null)
							discountTo.SendMessage(message,SendMessageOptions.DontRequireReceiver);
					}
				}
			}else{
				if (!setFiring)
				{
					setFiring = true;
					setHitting = false;
					if(!spring)
						line.material.SetTextureScale("_MainTex", new Vector2(startScale.x, startScale.y)+offset);
				}
				if(damage)
				{
					hitCont += Time.deltaTime;
					if (hitCont >= rHitsPerSecond)
					{
						hitCont = 0;
						if(discountTo!=null)
							discountTo.SendMessage(message,SendMessageOptions.DontRequireReceiver);
					}
				}
			}
        }
        line.enabled = true;

			if(!audioS.isPlaying)
				audioS.Play();
            // Only the hitting sound depends on state; the firing loop is restarted whenever it
            // stops.
            if (setHitting)
            {
                if (!audioS2.isPlaying)
                    audioS2.Play();
            }
            else
            {
                if (audioS2.isPlaying)
                    audioS2.Stop();
            }

    }
    void OnDisable()
    {
        if (line != null)
        {
            line.enabled = false;
        }
        if (sparkC != null)
        {
            sparkC.SetActive(false);
        }
        // Resetting the timers makes the next enable advance a frame at once and allows damage on
        // its first Update.
        timer = animTime;
        hitCont = rHitsPerSecond;
		if (slowMovement && slowEnd != null) {
			slowEnd.transform.localPosition = new Vector3 (0, 0, 0);
		}
		audioS.Stop();
        audioS2.Stop();
    }
}
