namespace AstarClasses
{
    /** Different forumulas that can be used to calculate the heuristic.
     */
    public enum Formula
    {
        /// <summary>
        /// HG is 0, so it is the default formula.
        /// </summary>
        HG,
        H,
        G
    }
}
