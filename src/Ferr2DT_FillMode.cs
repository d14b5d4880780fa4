/*
 * Enumerates fill modes; the values run 0 to 5 in declaration order.
 */
using UnityEngine;

public enum Ferr2DT_FillMode
{
    Closed,
    Skirt,
    None,
    InvertedClosed,
    FillOnlyClosed,
    FillOnlySkirt
}
