namespace Norvelia.Core.Client
{
    /// <summary>
    /// None is 0, so it is the default value when nothing has been assigned.
    /// </summary>
    public enum IPv6SupportType
    {
        None,               // No support at all
        IPv4,               // Only IPv4 is available, but we're on a v6 network - force proper IP's.. otherwise class c fails..
        IPv6,               // Full IPv6 support - IP's are pure
        IPv4and6            // The current platform doesn't support both v6 and v4.. but the app/language does - need to use the special class to get true IP.
    }
}
