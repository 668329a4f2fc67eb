namespace AstarClasses
{
    /** Used by grid graphs to determine how the connections between the nodes should be calculated.
     * \ingroup graphs
     */
    public enum IsNeighbour
    {
        /// <summary>
        /// Eight is 0 and the default, and Four drops the four diagonal connections of each node.
        /// </summary>
        Eight,	/**< 8 neighbours, with vertical/horizontal and diagonal connections */
        Four		/**< 4 neighbours, only vertical/horizontal connections */
    }
}
