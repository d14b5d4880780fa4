/*
 * Works only while the camera is within `maxDistanceAllowed`. After `waitTime` seconds it shows
 * effect `signalEffect` at `position` from the object, and keeps it clamped inside the camera's
 * screen rectangle inset by half of `rect`. When the effect deactivates, the timer starts again.
 * The component disables itself once the camera passes the side given by `condition`, for example
 * camera x greater than the object's x for OnLeft.
 */
using UnityEngine;

public class Signal : MonoBehaviour {

	public int signalEffect;
	public enum Condition {OnLeft, OnRight, Above, Bellow}
	public Condition condition;
	public Vector2 position;
	public float maxDistanceAllowed;
	public float waitTime;
	public Vector2 rect;
	float deltaTime;

	GameObject ef = null;
	Vector2 origPos;
	Com.LuisPedroFonseca.ProCamera2D.ProCamera2D cam;

	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere((Vector2)transform.position + position,0.5f);

	}

	void Start () {
		cam = GameManager.gManager.camara;
	}

	void Update () {
		if(Vector2.Distance(GameManager.gManager.camara.transform.position, transform.position) > maxDistanceAllowed)
			return;
		
		if(cam.transform.position.x > transform.position.x && condition == Condition.OnLeft)
		{
			// Disabling stops later `Update` calls, but the rest of this frame still runs.
			this.enabled = false;
		}
		if(cam.transform.position.x < transform.position.x && condition == Condition.OnRight)
		{
			this.enabled = false;				
		}
		if(cam.transform.position.y < transform.position.y && condition == Condition.Above)
		{
			this.enabled = false;
		}
		if(cam.transform.position.y > transform.position.y && condition == Condition.Bellow)
		{
			this.enabled = false;
		}
		if(ef == null)
		{
			deltaTime += Time.deltaTime;
			if(deltaTime >= waitTime)
			{
				ef = EffectManager.eManager.ActivateEffect(signalEffect, (Vector2)transform.position + position );
				if( ef != null)
					origPos = ef.transform.position;

			}
		}
		else
		{
			if(!ef.activeInHierarchy)
			{
				ef = null;
				deltaTime = 0;
			}
			else
			{
				// For example, with the screen spanning x 0 to 20 and `rect.x` 4, x is kept
				// between 2 and 18.
				ef.transform.position = new Vector2( Mathf.Clamp(origPos.x, cam.screenRect.xMin + rect.x/2, cam.screenRect.xMax - rect.x/2), Mathf.Clamp(origPos.y, cam.screenRect.yMin + rect.y/2, cam.screenRect.yMax - rect.y/2));
				
			}
		}
	}
}
