using UnityEngine;
using Ferr;

/// <summary>
/// This is simply a add-on interface for Ferr2D_Path.  Since Ferr2D_Path can be aggregated and
/// stored independantly of certain concepts, this simply adds them on when needed.
/// </summary>
public interface Ferr2D_IPath
{
	/// <summary>
	/// aFullRebuild chooses a full rebuild over a partial one.
	/// </summary>
	void Build ( bool aFullRebuild );
}
