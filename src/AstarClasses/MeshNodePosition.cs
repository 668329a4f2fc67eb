/*
 * Chooses whether mesh graph nodes sit on edges or centers.
 */
namespace AstarClasses
{
    public enum MeshNodePosition
    {
        Edge,
        Center
    }
}
