namespace AstarClasses
{
    /** Type of physics test to use when collecting nodes */
    public enum PhysicsType
    {
        /// <summary>
        /// OverlapSphere is 0 and the default, which means the ground-point fallback is off by
        /// default.
        /// </summary>
        OverlapSphere,	/**<  See https://docs.unity3d.com/ScriptReference/Physics.OverlapSphere.html. This will disable the raycast approach when the agent was not collected this way. That is, a fall back to points on the ground will not be done. */
        TouchSphere,	/**<  See https://docs.unity3d.com/ScriptReference/Physics.SphereCast.html */
        TouchCapsule,	/**<  See https://docs.unity3d.com/ScriptReference/Physics.CapsuleCast.html */
        Raycast,	/**<  See https://docs.unity3d.com/ScriptReference/Physics.Raycast.html */
    }
}
