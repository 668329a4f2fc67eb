namespace AstarClasses
{
    /** Defines a coordinate system for nodes */
    public enum CoordinateSystem
    {
        /// <summary>
        /// LeftHanded is 0 and therefore the default, which matches Unity's own coordinate system.
        /// </summary>
        LeftHanded,		/**< Left handed coordinate system. Unity uses a left handed coordinate system. In a left handed coordinate system the Z axis increases into the screen\nThis is the regular coordinate system used in Unity. For example, objects' rotations are clockwise when seen from the front.*/
        RightHanded			/**< Right handed coordinate system. In a right handed coordinate system the Z axis increases out of the screen, clockwise objects' rotations are counter clockwise when seen from the front
                            \since Added in 3.6 */
    }
}
