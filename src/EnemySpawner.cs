using UnityEngine;

public class EnemySpawner : MonoBehaviour {

    public GameObject g;

    public UnityEngine.Vector2 range;

	// Use this for initialization
	void Start ()
    {
       
	}
	
	// Update is called once per frame
	void Update ()
    {
	    // Each P press spawns g at a random horizontal offset between range.x and range.y from
	    // this object, at this object's height.
	    if (Input.GetKeyDown(KeyCode.P))
        {
			 float x = UnityEngine.Random.Range(range.x, range.y);
			Instantiate(g, new UnityEngine.Vector2(x+transform.position.x, transform.position.y), Quaternion.identity);
        }
	}
}
