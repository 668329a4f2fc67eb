namespace AstarClasses
{
    /** Type of link. These determines what the link can be used for.
     * \see linktypes (view in online documentation for working links).
     */
    public enum LinkType
    {
        /// <summary>
        /// Link is 0, the default, and each member names the link type it is used for.
        /// </summary>
        Link,	/**< Link\n\n\see Link */
        NodeDisabler,	/**< NodeDisabler\n\n\see NodeDisabler*/
        NodeEnabler,	/**< NodeEnabler\n\n\see NodeEnabler*/
        Disabler	/**< Disabler\n\n\see Disabler */
    }
}
