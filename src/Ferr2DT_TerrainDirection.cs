/*
 * Terrain directions; None is fixed at 100, apart from Top to Bottom at 0 to 3.
 */
using UnityEngine;

public enum Ferr2DT_TerrainDirection
{
    Top,
    Left,
    Right,
    Bottom,
    None = 100
}
