// Stand-in for the host program's drawing canvas: it draws onto a System.Drawing.Graphics,
// moving everything it draws by ShiftX, ShiftY; only the members that the module calls.
using System;
using System.Drawing;

namespace basic.OPENGL.Entities
{
    public class Brushs
    {
        public Color Color;
    }

    public class SolidBrushs : Brushs
    {
        public SolidBrushs(Color color)
        {
            Color = color;
        }
    }

    public class GLGraphics
    {
        private Graphics graphics;
        public float ShiftX, ShiftY;

        public GLGraphics(Graphics graphics)
        {
            this.graphics = graphics;
        }

        private PointF[] Shifted(PointF[] pts)
        {
            PointF[] back = new PointF[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                back[i] = new PointF(pts[i].X + ShiftX, pts[i].Y + ShiftY);
            }
            return back;
        }

        public void DrawLine(Color color, float x1, float y1, float x2, float y2, float width)
        {
            using (Pen pen = new Pen(color, width))
            {
                graphics.DrawLine(pen, x1 + ShiftX, y1 + ShiftY, x2 + ShiftX, y2 + ShiftY);
            }
        }

        public void DrawLines(Color color, PointF[] pts)
        {
            using (Pen pen = new Pen(color))
            {
                graphics.DrawLines(pen, Shifted(pts));
            }
        }

        public void DrawString(String s, Font font, Color color, float x, float y)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.DrawString(s, font, brush, x + ShiftX, y + ShiftY);
            }
        }

        public void FillPolygon(Brushs brush, PointF[] pts)
        {
            using (SolidBrush solid = new SolidBrush(brush.Color))
            {
                graphics.FillPolygon(solid, Shifted(pts));
            }
        }

        public void Flush()
        {
            graphics.Flush();
        }
    }
}
