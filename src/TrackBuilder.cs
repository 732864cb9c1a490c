namespace ZenvoDor
{
    /// <summary>
    /// Sizes of the swept sphere that TriangleCollision tests against the cup triangles.
    /// </summary>
    static class TrackBuilder
    {
        /// <summary>
        /// Radius of the ball, Trajectory.ballDiameter across.
        /// </summary>
        public const float bettyRad = Trajectory.ballDiameter / 2;
    }
}
