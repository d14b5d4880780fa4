using UnityEngine;

namespace Ferr
{
	/// <summary>
	/// This interface denotes an object that can be procedurally generated.  This is used by the component
	/// drawing architecture, which makes it possible to build your own component to instantiate a procedural
	/// mesh and draw it with multiple materials, etc.
	/// </summary>
	public interface IProceduralMesh
	{
		/// <summary>
		/// This returns the mesh data object for this procedural mesh.
		/// </summary>
		Mesh               MeshData { get; }
		
		/// <summary>
		/// This returns the mesh filter that contains the mesh data for this procedural mesh.
		/// </summary>
		MeshFilter             MeshFilter { get; }
		
		/// <summary>
		/// This tells the procedural mesh we need a build, which can either be a full or partial depending
		/// on whether or not there have been changes to the procedural mesh.
		/// </summary>
		void Build( bool aFullBuild );
	}
}
