namespace Poly2Tri
{
  /// <summary>
  /// The orientation of a simple closed polygon.
  /// </summary>
  public enum Orientation
  {
    /// <summary>
    /// Clockwise orientation.
    /// </summary>
    CW = 0,

    /// <summary>
    /// Counter clockwise orientation.
    /// </summary>
    CCW = 1,

    /// <summary>
    /// All points are collinear.
    /// </summary>
    Collinear = 2
  }

  /// <summary>
  /// Triangulation mode of P2T lib.
  /// </summary>
  public enum TriangulationMode
  {
    /// <summary>
    /// Basic mode with no added features - produces only triangles.
    /// </summary>
    Unconstrained = 0,

    /// <summary>
    /// Constrained mode which adds constraints to basic mode.
    /// </summary>
    Constrained,

    /// <summary>
    /// Polygon mode which extends constraint mode with a polygon
    /// (removing triangles outside polygon).
    /// </summary>
    Polygon
  }

  /// <summary>
  /// Triangulation algorithms.
  /// </summary>
  public enum TriangulationAlgorithm
  {
    /// <summary>
    /// Incremental base algorithm.
    /// </summary>
    DTSweep = 0
  }

}
