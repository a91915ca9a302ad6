// Stand-in for the FarPoint Spread grid control, which no package registry serves.
using System.Drawing;

namespace FarPoint.Win
{
    public enum VisualStyles
    {
        Auto,
        Off
    }

    /// <summary>
    /// Lines of one colour and thickness on the chosen edges of a cell.
    /// </summary>
    public class LineBorder
    {
        public LineBorder(Color color, int thickness, bool left, bool top, bool right, bool bottom)
        {
            Color = color;
            Thickness = thickness;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public Color Color { get; private set; }
        public int Thickness { get; private set; }
        public bool Left { get; private set; }
        public bool Top { get; private set; }
        public bool Right { get; private set; }
        public bool Bottom { get; private set; }
    }
}
