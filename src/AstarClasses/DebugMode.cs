namespace AstarClasses
{
    /** Mode for debugging paths.
     * \ingroup inspector
     */
    public enum DebugMode
    {
        /// <summary>
        /// Areas is 0, so it is the default debug mode.
        /// </summary>
        Areas,
        Angles,	/**< Shows the angles of the path */
        H,		/**< Shows the heuristic (also known as the H variable) */
        G,		/**< Shows traversal costs (also known as the G variable) or the Penalty if no traversal costs are used */
        /// <summary>
        /// In A*, F is G plus H, e.g. G 10 and H 4 give 14.
        /// </summary>
        F,		/**< Shows the path length (or the F variable) */
    }
}
