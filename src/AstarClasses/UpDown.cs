namespace AstarClasses
{
    /** Used to specify a direction */
    public enum UpDown
    {
        /// <summary>
        /// Up is 0 and the default, and it follows the graph's rotation rather than world Y alone.
        /// </summary>
        Up,	/**< Up. This is defined as the Unity Y axis + the graph's rotation*/
        Down	/**< Down. The exact opposite of Up */
    }
}
