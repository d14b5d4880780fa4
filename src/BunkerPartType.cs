using UnityEngine;

/// <summary>
/// The type of a bunker part.
/// </summary>
public enum BunkerPartType
{
	/// <summary>
	/// Unity stores enum fields by index; inserting a value shifts the saved meaning of later ones.
	/// </summary>
	TOWERBASE,
	TOWERPART,
	BASEBUNKER,
	BASETURRET,
	TURRET,
	TOWERPARTTURRET,
	SIDE,
	TOWERTOP
}
