using System;

namespace Norvelia.Core.Client.Utilities
{
    /// <summary>
    /// Maps integers onto a 52-letter alphabet, lowercase before uppercase.
    /// </summary>
    public static class Clusters
    {
        private const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// converts an integer into a string that uses letters instead of numbers.
        /// </summary>
        public static String IntToAlpha(int val)
        {
            var returnstr = String.Empty;

            // Zero or negative input returns an empty string.
            for (var i = val; i > 0; i -= chars.Length)
            {
                returnstr += chars[(val % chars.Length)];
            }

            return returnstr;
        }
    }
}
