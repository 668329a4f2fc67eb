namespace AstarClasses
{
    /** Determines how the positions of the nodes in the optimized graph are decided based on the area of the node in the original graph */
    public enum Simplify
    {
        /// <summary>
        /// None is 0, so by default nodes go to the center of their area.
        /// </summary>
        None,	/**< Put the node in the center of it's area in the original graph */
        Full,	/**< Put the node at the closest point in the original graph's node's area */
        /// <summary>
        /// With the center at 0 and the closest point at 4, the node lands at 2.
        /// </summary>
        Simple	/**< Put the node halfway to the closest point in the original graph's node's area */
    }
}
