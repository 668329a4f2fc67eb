using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers for strings and UI graphics.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Shorthand for string.Format, e.g. "{0} / {1}".Fmt(3, 10) gives "3 / 10".
    /// </summary>
    public static string Fmt(this string format, params object[] args) {
        return string.Format (format, args);
    }

    /// <summary>
    /// Sets the colour's alpha, keeping its RGB; with includeChildren, the graphics below it too.
    /// </summary>
    public static void SetAlpha(this Graphic graphic, float alpha, bool includeChildren = false) {
        Graphic[] graphics = includeChildren ? graphic.GetComponentsInChildren<Graphic> () : new Graphic[] { graphic };
        foreach (Graphic g in graphics) {
            Color color = g.color;
            color.a = alpha;
            g.color = color;
        }
    }
}
