using UnityEngine;

/// <summary>
/// Parallax layer parented to the camera. Texture offset handles repeating axes, and local position
/// shifts handle axes that do not repeat.
/// </summary>
public class Background : MonoBehaviour 
{
	private Vector2 initialPosition;
	private float distanceX;
	private float distanceY;
    private Vector2 initiallocalPosition;
    public float damping = 0.01f;
    public bool repeatOnX = true;
    public bool repeatOnY = true;

	// Use this for initialization
	void Start ()    
	{	
        //setear como un hijo de la camara
		transform.SetParent(GameManager.gManager.camara.transform);
        //guarda la posicion de spawn
        initialPosition = transform.position;
        // Both positions are captured after parenting, so distanceX and distanceY measure how far
        // the camera has travelled since start.
        initiallocalPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () 
	{
        //calcular la distancia del background con el original
		distanceX = transform.position.x - initialPosition.x;
		distanceY = transform.position.y - initialPosition.y;
        // With damping 0.01, moving the camera 100 units scrolls the texture by 1 unit, which is
        // one full wrap.
        if (repeatOnX && repeatOnY)
        {
            //modificacion del offset del material (movimiento efecto de parallax)
            GetComponent<Renderer>().material.mainTextureOffset = (new Vector2(distanceX, distanceY))*(damping);
        }
        else if (!repeatOnX && !repeatOnY)
        {
            // With no repeat, the layer drifts opposite the camera by distance times damping.
            transform.localPosition = new Vector3(initiallocalPosition.x - distanceX * damping, initiallocalPosition.y - distanceY * damping, transform.localPosition.z);
        }
        else if (!repeatOnX)
        {
            GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, distanceY) * (damping);
            transform.localPosition = new Vector3(initiallocalPosition.x - distanceX * damping, transform.localPosition.y, transform.localPosition.z);
        }
        else if (!repeatOnY)
        {
            GetComponent<Renderer>().material.mainTextureOffset = new Vector2(distanceX, 0)*(damping);
            transform.localPosition = new Vector3(transform.localPosition.x, initiallocalPosition.y - distanceY * damping, transform.localPosition.z);
        }
    }
}
