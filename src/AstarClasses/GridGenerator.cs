using AstarClasses;

namespace AstarClasses
{
    /** The different types of grid layouts
     * \ingroup graphs
     */
    public enum GridGenerator
    {
        /// <summary>
        /// Grid is 0, so it is the default layout.
        /// </summary>
        Grid,			/**< Default layout, 1 node per square */
        Texture,		/**< Generate grid based on a black/white texture. Black part will be unwalkable, white part will become walkable */
        Mesh,			/**< Uses a mesh or the children of a game object to create a grid with a node resolution based on #nodeSize */
        Bounds,			/**< Uses a bounds object on objects to create a grid */
        List,			/**< Can be used to create a highly configurable layout */
        /// <summary>
        /// Procedural is the only layout here whose size changes, and it changes with depth.
        /// </summary>
        Procedural		/**< Can be used to create a grid which changes size with the given depth. See Grid.Scan (Transform _root, string tagMask, params GridDepthChange[] depthChanges) */
    }
}
