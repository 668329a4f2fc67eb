namespace AstarClasses
{
    /** Modes to calculate the height of each node.
     */
    public enum Height
    {
        /// <summary>
        /// Flat is 0, so unless another mode is chosen nodes sit at y=0.
        /// </summary>
        Flat,			/**< Assume the world is completely flat. Everything will be positioned at y=0*/
        Terrain,		/**< Sample heights using Terrain.SampleHeight*/
        Raycast	/**< Sample heights using physics.Raycast */
    }
}
