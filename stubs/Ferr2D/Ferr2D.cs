// Stand-in for Ferr2D, the terrain tool: a path terrain holding the vertices of its path, local to it.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour
{
	public List<Vector2> pathVerts = new List<Vector2>();
	public bool closed;
	public List<Vector2> GetVertsRaw() { return new List<Vector2>(pathVerts); }
}

public class Ferr2DT_PathTerrain : MonoBehaviour
{
	public Ferr2D_Path Path { get { return GetComponent<Ferr2D_Path>(); } }
}
