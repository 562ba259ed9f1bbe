/*
 * Stores a rectangle as its four edges, converting implicitly to Rectangle and Size and explicitly
 * from Rectangle.
 */
using System.Drawing;

/// <summary>'С#-прокладка' для типа данных, ассоциированного с типом Rectangle, подобно типу данных POINT, ассоциированного с типом Point</summary>
public struct RectangleBounds
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public static implicit operator Rectangle(RectangleBounds p) { return Rectangle.FromLTRB(p.Left,p.Top,p.Right,p.Bottom); }
    /// <summary>
    /// Width is Right-Left and height is Bottom-Top; Left 10 and Right 30 give width 20, and
    /// reversed edges give negative sizes.
    /// </summary>
    public static implicit operator Size(RectangleBounds p) { return new Size(p.Right-p.Left,p.Bottom-p.Top); }
    public static explicit operator RectangleBounds(Rectangle p) { return new RectangleBounds{Left=p.Left,Right=p.Right,Top=p.Top,Bottom=p.Bottom}; }
}
