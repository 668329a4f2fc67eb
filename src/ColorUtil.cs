/*
 * Holds a fixed palette of slot colours plus helpers for channel conversion and texture rotation.
 * RotateTexture walks every output pixel and maps it back into the source through rot_x and rot_y.
 * It samples with getPixel, which returns clear for any point outside the source.
 */
using System;
using UnityEngine;

public static class ColorUtil
{
    public static Color RedSlot0 = new Color(1f, 0.14f, 0.14f);
    public static Color RedSlot1 = new Color(0.95f, 0.25f, 0.24f);
    public static Color RedSlot2 = new Color(0.97f, 0.52f, 0.17f);
    public static Color RedSlot3 = new Color(1f, 0.34f, 0.4f);
    public static Color RedSlot4 = new Color(1f, 0.73f, 0f);

    public static Color BlueSlot0 = new Color(0.14f, 0.22f, 1f);
    public static Color BlueSlot1 = new Color(0.33f, 0.54f, 1f);
    public static Color BlueSlot2 = new Color(0.14f, 0.78f, 1f);
    public static Color BlueSlot3 = new Color(0.59f, 0.35f, 1f);
    public static Color BlueSlot4 = new Color(0.27f, 1f, 0.7f);

    /// <summary>
    /// The five red entries sit at indices 0 to 4 and the five blue at 5 to 9. Color is a struct,
    /// so the array holds copies taken at class initialisation, and reassigning a named field later
    /// leaves the array unchanged.
    /// </summary>
    public static Color[] SlotColors = new Color[]
    {
        RedSlot0, //0
        RedSlot1, //1
        RedSlot2, //2
        RedSlot3, //3
        RedSlot4, //4
        BlueSlot0, //0
        BlueSlot1, //1
        BlueSlot2, //2
        BlueSlot3, //3
        BlueSlot4, //4
    };

    /// <summary>
    /// Takes channels on a 0 to 255 scale and divides each by 255, so Convert(255, 128, 0, 255)
    /// gives roughly (1, 0.5, 0, 1).
    /// </summary>
    public static Color Convert(float red, float green, float blue, float alpha)
    {
        return new Color()
        {
            r = red / 255,
            g = green / 255,
            b = blue / 255,
            a = alpha / 255
        };
    }

    /// <summary>
    /// Angle is in degrees. The output keeps the source's size, so corners rotated out of frame are
    /// cut off and uncovered areas come out clear.
    /// </summary>
    public static Texture2D RotateTexture(Texture2D tex, float angle)
    {
        Texture2D rotImage = new Texture2D(tex.width, tex.height);
        int x, y;
        float x1, y1, x2, y2;

        int w = tex.width;
        int h = tex.height;
        // x0, y0 is the source point that output pixel (0, 0) maps to: the corner rotated about
        // the texture centre, then shifted back by half the size.
        float x0 = rot_x(angle, -w / 2.0f, -h / 2.0f) + w / 2.0f;
        float y0 = rot_y(angle, -w / 2.0f, -h / 2.0f) + h / 2.0f;

        // These are the rotated unit steps along output x and y. Adding them per pixel avoids
        // calling sin and cos for every pixel.
        float dx_x = rot_x(angle, 1.0f, 0.0f);
        float dx_y = rot_y(angle, 1.0f, 0.0f);
        float dy_x = rot_x(angle, 0.0f, 1.0f);
        float dy_y = rot_y(angle, 0.0f, 1.0f);

        x1 = x0;
        y1 = y0;

        for (x = 0; x < tex.width; x++)
        {
            x2 = x1;
            y2 = y1;

            for (y = 0; y < tex.height; y++)
            {
                // Moving one output row steps the sample by the rotated y unit vector, and the
                // next column steps by the rotated x unit vector.
                rotImage.SetPixel(x, y, getPixel(tex, x2, y2));
                x2 += dy_x;
                y2 += dy_y;

            }

            x1 += dx_x;
            y1 += dx_y;

        }

        // Apply uploads the SetPixel changes; without it the returned texture would not show them.
        rotImage.Apply();

        return rotImage;

    }

    static Color getPixel(Texture2D tex, float x, float y)
    {
        // Floor rather than a plain cast, so -0.3 becomes -1 and counts as outside instead of
        // truncating to column 0.
        int xval = (int)Mathf.Floor(x);
        int yval = (int)Mathf.Floor(y);

        if (xval >= tex.width || xval < 0 || yval >= tex.height || yval < 0)
        {
            return Color.clear;
        }
        else
        {
            return tex.GetPixel(xval, yval);
        }
    }

    static float rot_x(float angle, float x, float y)
    {
        // Rotates (x, y) counterclockwise by angle degrees; at 90 degrees, (1, 0) becomes (0, 1).
        float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
        float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
        return (x * cos + y * (-sin));
    }

    static float rot_y(float angle, float x, float y)
    {
        float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
        float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
        return (x * sin + y * cos);
    }
}
