/*
 * Fixed UI colors: fill and outline pairs for help hints and selections, a header tint, and colors
 * for errors, the neutral state and drawn lines.
 */
using UnityEngine;

public static class Colors
{
    /// <summary>
    /// Fills use alpha 0.8 so they stay slightly see-through; outlines are opaque.
    /// </summary>
    public static readonly Color HelpColor = new Color(0.77f, 1f, 0.94f, 0.8f);
    public static readonly Color HelpColorOutline = new Color(0.22f, 0.85f, 0.69f, 1f);
    public static readonly Color SelectedColor = new Color(0.73f, 0.77f, 1f, 0.8f);
    public static readonly Color SelectedColorOutline = new Color(0.53f, 0.61f, 1f, 1f);
    public static readonly Color InstrumentHeaderColor = new Color(0.29f, 0.48f, 0.78f);

    public static readonly Color ErrorColor = Color.red;
    public static readonly Color NoneColor = Color.white;

    public static readonly Color LineDrawColor = Color.red;
    public static readonly Color LineDrawEndColor = Color.yellow;
}
