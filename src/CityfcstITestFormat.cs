/*
 * Registers three toolbar symbol buttons and draws interactive polyline symbols whose style
 * depends on GlobalMicapsID. RegisterSymbol loads a bitmap per symbol from the module's images
 * folder and hands the buttons and names back to the caller, and a click stores the button's ID as
 * the current toolbar name. C_CityLineSymbol keeps its points in data. Selected hit-tests them in
 * screen coordinates and shares the selected flag with Draw, which switches to green when it is
 * set. For the front styles, DrawSymbolFC first fills bez_p and bez_i, and only then do find_pos,
 * the fill helpers and DrawBaseLine read them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using renvofen.micaps3;
using System.Collections;
using System.IO;
using System.Security;

using basic.OPENGL.Entities;

namespace renvofen.micaps3
{
    /// <summary>
    /// Format test and symbol registrar for the module whose XML flag is
    /// RENVOFEN_MICAPS3_CITYFCSTI; only TestFormatByXmlFlag can answer "yes", and only for that
    /// exact string.
    /// </summary>
    public class CityfcstITestFormat : TestFormatClass, IInteractiveRegister
    {
        /// <summary>
        /// Filled by RegisterSymbol, one name per symbol index; sized to totalSymbols in the
        /// constructor.
        /// </summary>
        private String[] registerNames;
        /// <summary>
        /// Sets the array sizes and the loop bound in RegisterSymbol, so every index below it needs
        /// both a name and a bitmap file name there.
        /// </summary>
        private static int totalSymbols = 3;

        public CityfcstITestFormat()
        {
            // Bitmaps for the buttons are read from this folder plus "/images/".
            deployPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "/modual/cityfcsti";
            registeredName = "RENVOFEN_MICAPS3_CITYFCSTI";
            registerNames = new String[totalSymbols];
        }

        /// <summary>
        /// Recognition never goes by file name or header; both tests answer "no".
        /// </summary>
        public override String TestFormatByFileName(String filename)
        {
            return "no";
        }

        public override String TestFormatByXmlFlag(String xmlFlag)
        {
            if (xmlFlag == "RENVOFEN_MICAPS3_CITYFCSTI")
            {
                return "yes";
            }
            else
            {
                return "no";
            }
        }


        public override String TestFormatByHeader(String header)
        {
            return "no";
        }


        /// <summary>
        /// Appends buttons and names to the caller's lists in index order. A missing bitmap ends
        /// the loop with a return, so symbols before it stay added and later ones are skipped. If
        /// P_24.bmp is absent, only the _12 button and name are added.
        /// </summary>
        public void RegisterSymbol(ArrayList addSymbolButtons, ArrayList addRegisterNames)
        {
            SymbolButton[] symbolButtons = new SymbolButton[totalSymbols];
            String[] filenames = new String[totalSymbols];

            registerNames[0] = "RENVOFEN_MICAPS3_CITYFCSTI_12";
            registerNames[1] = "RENVOFEN_MICAPS3_CITYFCSTI_24";
            registerNames[2] = "RENVOFEN_MICAPS3_CITYFCSTI_Single";

            filenames[0] = "P_12.bmp";
            filenames[1] = "P_24.bmp";
            filenames[2] = "single.bmp";

            for (int i = 0; i < totalSymbols; i++)
            {
                if (!File.Exists(deployPath + "/images/" + filenames[i]))
                {
                    return;
                }

                String filename = deployPath + "/images/" + filenames[i];
                Bitmap bm = new Bitmap(filename);
                // Pure white pixels become transparent, so the white background of the image does
                // not show on the button.
                bm.MakeTransparent(Color.FromArgb(255, 255, 255));
                symbolButtons[i] = new SymbolButton();
                symbolButtons[i].ID = registerNames[i];
                symbolButtons[i].image0 = bm;
                // ID carries the per-symbol name, while registerModualName ties every button to
                // this module's flag.
                symbolButtons[i].registerModualName = "RENVOFEN_MICAPS3_CITYFCSTI";
                symbolButtons[i].BackgroundImage = bm;
                symbolButtons[i].BackgroundImageLayout = ImageLayout.Stretch;
                symbolButtons[i].SizeMode = PictureBoxSizeMode.Zoom;
                symbolButtons[i].Click += new EventHandler(SymbolButtonClick);
                addSymbolButtons.Add(symbolButtons[i]);
                addRegisterNames.Add(registerNames[i]);
            }
        }

        //按下了符号对应的按钮，现在将该符号作为后续编辑的符号
        public void SymbolButtonClick(object sender, EventArgs e)
        {
            // Only ID is read from the sender, so the handler relies on being attached to a
            // SymbolButton, as RegisterSymbol does.
            SymbolButton button = sender as SymbolButton;
            GlobalRes.currentToolBarRegisterModualName = button.ID;
        }
    }

    /// <summary>
    /// Interactive line symbol whose data is a PointF[] converted through map, and whose drawing
    /// style is chosen by GlobalMicapsID.
    /// </summary>
    public class C_CityLineSymbol : C_InteractiveSymbol_Base
    {
        /// <summary>
        /// Set and cleared by Selected and read by Draw to choose green over the normal colour.
        /// </summary>
        bool selected;

        /// <summary>
        /// Points projected by DrawSymbolFC with map.MemTY, excluding those for which MemTY returns
        /// false; bez_i is meant as the index of the last one.
        /// </summary>
        private PointF[] bez_p;		//!< 控制点
        private int bez_i;			//!< 控制点末位下标
        public C_CityLineSymbol()
        {
            selected = false;
        }

        #region 成员函数
        /// <summary>
        /// Only the six listed IDs are hit-tested; any other ID returns false and leaves selected
        /// alone. Each segment is converted to screen coordinates and tested in turn, and the first
        /// hit returns true, redrawing only if the symbol was not already selected. If no segment
        /// is hit, a selected symbol is cleared and redrawn.
        /// </summary>
        public override bool Selected(GLGraphics canvas, float lon, float lat, float x, float y)
        {

            switch (GlobalMicapsID)
            {
                case "RENVOFEN_MICAPS3_INTERACTIVE_WenDu":
                case "RENVOFEN_MICAPS3_INTERACTIVE_NuanFeng":
                case "RENVOFEN_MICAPS3_INTERACTIVE_GuQiuFeng":
                case "RENVOFEN_MICAPS3_INTERACTIVE_JingZhiFeng":
                case "RENVOFEN_MICAPS3_INTERACTIVE_LengFeng":
                case "RENVOFEN_MICAPS3_INTERACTIVE_CaoXian":
                    PointF[] pts = (PointF[])data;

                    float x_1 = 0;
                    float y_1 = 0;
                    float x_2 = 0;
                    float y_2 = 0;
                    int mleft;
                    int mtop;
                    int n = 0;

                    for (int i = 0; i < pts.Length - 1; i++)
                    {
                        map.ScrTY(pts[i].X, pts[i].Y, ref x_1, ref y_1);
                        map.ScrTY(pts[i + 1].X, pts[i + 1].Y, ref x_2, ref y_2);

                        mleft = map.ScrLeftBlank;
                        mtop = map.ScrTopBlank;

                        // Adding the blank margins puts the segment ends in the same coordinate
                        // space as the click position x, y.
                        x_1 = x_1 + mleft;
                        y_1 = y_1 + mtop;
                        x_2 = x_2 + mleft;
                        y_2 = y_2 + mtop;

                        // The cross product divided by the segment length is the perpendicular
                        // distance, which is halved here, so the limit of 5 accepts clicks up to
                        // 10 units away. For segment (0,0)-(10,0) and click (5,4): |5*0 - 4*10| =
                        // 40, divided by 10 gives 4, halved gives 2.
                        float disToLine = (float)(Math.Abs((x - x_1) * (y_2 - y_1) - (y - y_1) * (x_2 - x_1)) / Math.Sqrt((x_2 - x_1) * (x_2 - x_1) + (y_2 - y_1) * (y_2 - y_1))
                            / 2);

                        //计算点击点在线段方向上的投影长度
                        float disAlongLine = ((x - x_1) * (x_2 - x_1) + (y - y_1) * (y_2 - y_1)) / (float)Math.Sqrt((x_2 - x_1) * (x_2 - x_1) + (y_2 - y_1) * (y_2 - y_1));

                        // A zero-length segment makes the distances NaN, which fails every
                        // comparison below, so that segment is never a hit.
                        float disOfSegment = (float)Math.Sqrt((x_2 - x_1) * (x_2 - x_1) + (y_2 - y_1) * (y_2 - y_1));
                        //判断触碰到选中范围
                        if (disAlongLine > 0 && disAlongLine < disOfSegment && disToLine<5)
                        {
                            if (!selected)
                            {
                                selected = true;
                                Draw(canvas, true);
                                canvas.Flush();
                            }
                            return true;
                        }
                        n++;
                    }

                    //判断点击点在区域外
                    if (n == pts.Length - 1 && selected)
                    {
                        selected = false;
                        Draw(canvas, true);
                        canvas.Flush();
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// When not drawing to memory, g is shifted by the negated map shift before anything is
        /// drawn, and afterwards set to the map shift itself.
        /// </summary>
        public override void Draw(GLGraphics g, bool onMem)
        {
            Single x1 = 0;
            Single y1 = 0;
            Single x2 = 0;
            Single y2 = 0;
            if (!onMem)
            {
                g.ShiftX = -(map.ShiftX);
                g.ShiftY = -(map.ShiftY);
            }

            PointF[] pts = (PointF[])data;
            int n = pts.Length;
            // The pen only carries a colour and width into the g calls, and it is disposed after
            // the switch.
            Pen pen = new Pen(Color.Red);

            switch (GlobalMicapsID)
            {
                case "RENVOFEN_MICAPS3_INTERACTIVE_CaoXian":
                    pen.Width = 2;
                    if (selected) { pen.Color = Color.Green; } else { pen.Color = Color.Brown; }
                    for (int i = 0; i < n - 1; i++)
                    {
                        map.MemTY(pts[i].X, pts[i].Y, ref x1, ref y1);
                        map.MemTY(pts[i + 1].X, pts[i + 1].Y, ref x2, ref y2);
                        g.DrawLine(pen.Color, x1, y1, x2, y2, pen.Width);
                    }

                    break;

                case "RENVOFEN_MICAPS3_INTERACTIVE_WenDu":
                    pen.Width = 2;
                    if (selected) { pen.Color = Color.Green; } else { pen.Color = Color.Red; }
                    for (int i = 0; i < n - 1; i++)
                    {
                        map.MemTY(pts[i].X, pts[i].Y, ref x1, ref y1);
                        map.MemTY(pts[i + 1].X, pts[i + 1].Y, ref x2, ref y2);

                        g.DrawLine(pen.Color, x1, y1, x2, y2, pen.Width);

                        // i == n - 2 marks the last segment, so the label is written at the final
                        // point.
                        if (i == n - 2)
                        {
                            Font font = new Font("宋体", 10);
                            g.DrawString("35℃", font, pen.Color, x2, y2);
                            font.Dispose();
                        }
                    }

                    break;

                case "RENVOFEN_MICAPS3_INTERACTIVE_NuanFeng":
                    Color npclr;
                    int nType;
                    pen.Width = 2;
                    if (!selected)
                    {
                        npclr = Color.Red;
                        nType = 0;
                    }
                    else
                    {
                        npclr = Color.Green;
                        nType = 1;
                    }
                    // The numbers 11, 18, 15 and 13 pick the decoration pattern in DrawSymbolFC.
                    // The 0/1 value becomes its flag, which only patterns 15 and 18 read to choose
                    // the colour of the half-discs.
                    DrawSymbolFC(g, 11, pts, npclr, false, nType);
                    break;

                case "RENVOFEN_MICAPS3_INTERACTIVE_GuQiuFeng":
                    Color gcolor;
                    int nGType;
                    pen.Width = 2;

                    if (!selected)
                    {
                        gcolor = Color.Purple;
                        nGType = 0;
                    }
                    else
                    {
                        gcolor = Color.Green;
                        nGType = 1;
                    }

                    DrawSymbolFC(g, 18, pts, gcolor, false, nGType);

                    break;

                case "RENVOFEN_MICAPS3_INTERACTIVE_JingZhiFeng":
                    
                    pen.Width = 2;
                    int nJType;
                    Color jcolor;
                    if (!selected)
                    {
                        jcolor = Color.Blue;
                        nJType = 0;
                    }
                    else
                    {
                        jcolor = Color.Green;
                        nJType = 1;
                    }

                    DrawSymbolFC(g, 15, pts, jcolor, false, nJType);

                    break;

                case "RENVOFEN_MICAPS3_INTERACTIVE_LengFeng":
                    int nLType;
                    Color lcolor;
                    pen.Width = 2;
                    if (!selected)
                    {
                        lcolor = Color.Blue;
                        nLType = 0;
                    }
                    else
                    {
                        lcolor = Color.Green;
                        nLType = 1;
                    }

                    DrawSymbolFC(g, 13, pts, lcolor, false,nLType);

                    break;
            }

            pen.Dispose();
            if (!onMem)
            {
                g.ShiftX = map.ShiftX;
                g.ShiftY = map.ShiftY;
            }
            
        }

        private double sqr(double x) { return x * x; }

        /// <summary>
        /// Straight-line distance between two points, used for every arc-length step along bez_p.
        /// </summary>
        private float distance(PointF p1, PointF p2)
        {
            return (float)Math.Sqrt(sqr(p1.X - p2.X) + sqr(p1.Y - p2.Y));
        }

        /// <summary>
        /// Walks the projected polyline and returns the index of the segment holding the point at
        /// arc length inter_len, with that point in ptr1; at or past the end it returns bez_i and
        /// the last point.
        /// </summary>
        private int find_pos(float inter_len, out PointF ptr1)	//!< 根据间隔寻找贝塞尔上的点
        {
            int i;
            float len;

            len = (float)0.0;
            i = 0;
            ptr1 = new PointF();
            while (len <= inter_len)
            {
                if (i == bez_i)
                {
                    ptr1.X = bez_p[bez_i].X;
                    ptr1.Y = bez_p[bez_i].Y;
                    return i;
                }
                len = len + distance(bez_p[i], bez_p[i + 1]);
                i++;
            }

            // The loop overshoots by one segment, so i steps back and len becomes the remaining
            // distance from bez_p[i]. With segments of 10 and 10 and inter_len 15, the loop ends
            // with len 20 and i 2; then i is 1 and len is 10 - (20 - 15) = 5.
            i -= 1;
            len = distance(bez_p[i], bez_p[i + 1]) - (len - inter_len);
            // The Y difference is negated here and Y is subtracted below, so the two sign flips
            // cancel and the point lies on the segment.
            double jiao = Math.Atan2(bez_p[i].Y - bez_p[i + 1].Y, bez_p[i + 1].X - bez_p[i].X);
            ptr1 = new PointF();
            ptr1.X = (float)(bez_p[i].X + len * Math.Cos(jiao));
            ptr1.Y = (float)(bez_p[i].Y - len * Math.Sin(jiao));

            return i;
        }

        /// <summary>
        /// Classifies the direction from pts1 to pts2 by the signs of pts2 minus the midpoint:
        /// codes 1 to 4 are quadrants, 5 and 6 vertical, 7 and 8 horizontal. Coincident points give
        /// 7.
        /// </summary>
        private int find_dir(PointF pts1, PointF pts2)
        {
            int itemp = 0;

            PointF cpt;
            cpt = new PointF();
            cpt.X = (pts1.X + pts2.X) / 2;
            cpt.Y = (pts1.Y + pts2.Y) / 2;
            pts2.X = pts2.X - cpt.X;
            pts2.Y = pts2.Y - cpt.Y;
            if (pts2.X > 0 && pts2.Y > 0) itemp = 1;
            if (pts2.X < 0 && pts2.Y > 0) itemp = 2;
            if (pts2.X < 0 && pts2.Y < 0) itemp = 3;
            if (pts2.X > 0 && pts2.Y < 0) itemp = 4;
            if (pts2.X == 0 && pts2.Y > 0) itemp = 5;
            if (pts2.X == 0 && pts2.Y < 0) itemp = 6;
            if (pts2.X >= 0 && pts2.Y == 0) itemp = 7;
            if (pts2.X < 0 && pts2.Y == 0) itemp = 8;

            return itemp;
        }

        /// <summary>
        /// Fills a half-disc on the chord bpt1-bpt2. The polygon runs from bpt1 through the bez_p
        /// vertices between indices pi and pj, so its edge follows the curve, to bpt2, and then
        /// back along a 44-point arc. It needs 46 slots plus one per copied vertex within the
        /// 100-point buffer.
        /// </summary>
        private void draw_fill_cir(GLGraphics pDC, PointF bpt1, PointF bpt2, int pi, int pj, Color cl)
        {
            double jiao;
            float len, pf1, pf2;
            float cir_t;
            int i, j;

            PointF temp = new PointF();
            PointF[] tems;
            PointF[] data = new PointF[100];
            Brushs brush1;

            len = distance(bpt1, bpt2);
            j = find_dir(bpt1, bpt2);
            // asin gives only the angle against the X axis, and the find_dir code turns it into a
            // full 0 to 2π angle. For bpt1 (0,0) and bpt2 (-3,4): len 5, asin(0.8) ≈ 0.927, code
            // 2, so the angle is π - 0.927 ≈ 2.214.
            jiao = Math.Abs(Math.Asin((bpt2.Y - bpt1.Y) / len));
            switch (j)
            {
                case 2: jiao = 3.1415926 - jiao; break;
                case 3: jiao = 3.1415926 + jiao; break;
                case 4: jiao = 3.1415926 * 2 - jiao; break;
                case 5: jiao = 3.1415926 / 2; break;
                case 6: jiao = 3.1415926 * 3 / 2; break;
                case 7: jiao = 0; break;
                case 8: jiao = 3.1415926; break;
            }

            brush1 = new SolidBrushs(cl);

            data[0].X = bpt1.X;
            data[0].Y = bpt1.Y;

            j = 1;
            // Forward runs copy vertices pi+1 through pj, and backward runs copy pi down to pj+1,
            // so the path always lies between the two chord points.
            if (pi < pj)
            {
                for (i = pi + 1; i <= pj; i++)
                {
                    data[j].X = bez_p[i].X;
                    data[j].Y = bez_p[i].Y;
                    j++;
                }
            }
            else
            {
                for (i = pi; i > pj; i--)
                {
                    data[j].X = bez_p[i].X;
                    data[j].Y = bez_p[i].Y;
                    j++;
                }
            }

            data[j].X = bpt2.X;
            data[j].Y = bpt2.Y;
            j++;
            pf1 = (bpt1.X + bpt2.X) / 2;
            pf2 = (bpt1.Y + bpt2.Y) / 2;
            // The arc runs from jiao+3.08 down to jiao+0.07 in steps of 0.07. Because of the
            // subtraction it starts near bpt2 and ends near bpt1, which closes the outline.
            jiao += 3.08;
            for (i = 44; i > 0; i--)
            {
                cir_t = (float)Math.Sin(jiao);
                temp.X = pf1 - len / 2 * (float)Math.Cos(jiao);
                temp.Y = pf2 - len / 2 * cir_t;
                data[j].X = temp.X;
                data[j].Y = temp.Y;
                j++;
                jiao -= 0.07;
            }

            data[j].X = data[0].X;
            data[j].Y = data[0].Y;

            tems = new PointF[j];
            for (i = 0; i < j; i++)
                tems[i] = data[i];

            pDC.FillPolygon(brush1,tems);
        }

        /// <summary>
        /// Same outline as draw_fill_cir, but the arc is replaced by a single apex point; it fits
        /// within the 40-point buffer only while few bez_p vertices lie between pi and pj.
        /// </summary>
        private void draw_fill_triangle(GLGraphics pDC, PointF bpt1, PointF bpt2, int pi, int pj, Color cl)
        {
            double jiao;
            float len, pf1;
            float cir_t;
            int i, j;

            PointF[] tems;
            PointF[] data = new PointF[40];
            
            Brushs brush1;

            len = distance(bpt1, bpt2);

            i = find_dir(bpt1, bpt2);
            jiao = Math.Abs(Math.Asin((bpt2.Y - bpt1.Y) / len));
            switch (i)
            {
                case 2: jiao = 3.1415926 - jiao; break;
                case 3: jiao = 3.1415926 + jiao; break;
                case 4: jiao = 3.1415926 * 2 - jiao; break;
                case 5: jiao = 3.1415926 / 2; break;
                case 6: jiao = 3.1415926 * 3 / 2; break;
                case 7: jiao = 0; break;
                case 8: jiao = 3.1415926; break;
            }

            brush1 = new SolidBrushs(cl);

            data[0].X = bpt1.X;
            data[0].Y = bpt1.Y;

            j = 1;
            if (pi < pj)
            {
                for (i = pi + 1; i <= pj; i++)
                {
                    data[j].X = bez_p[i].X;
                    data[j].Y = bez_p[i].Y;
                    j++;
                }
            }
            else
            {
                for (i = pi; i > pj; i--)
                {
                    data[j].X = bez_p[i].X;
                    data[j].Y = bez_p[i].Y;
                    j++;
                }
            }

            data[j].X = bpt2.X;
            data[j].Y = bpt2.Y;
            j++;

            // The apex is half the chord length from the midpoint, about a right angle off the
            // chord. For bpt1 (0,0) and bpt2 (20,0), code 7 gives angle 0, so the apex is about
            // (10, -10).
            cir_t = (float)Math.Sin(jiao + 1.5707);
            pf1 = (float)Math.Cos(jiao + 1.5707);
            data[j].X = (bpt1.X + bpt2.X) / 2 - len / 2 * pf1;
            data[j].Y = (bpt1.Y + bpt2.Y) / 2 - len / 2 * cir_t;
            j++;
            data[j].X = data[0].X;
            data[j].Y = data[0].Y;

            tems = new PointF[j];
            for (i = 0; i < j; i++)
                tems[i] = data[i];

            pDC.FillPolygon(brush1, tems);
        }

        /// <summary>
        /// Draws a front by placing pairs of decorations along the projected line and then the base
        /// line. Draw passes its own data as pdata, and the points are projected from data. bSel
        /// draws only a 1-pixel base line, and Draw always passes false.
        /// </summary>
        private void DrawSymbolFC(GLGraphics pDC, int nType, PointF[] pdata, Color color, bool bSel, int flag)
        {
            float fx = 0, fy = 0;
            int i;
            int front, tmp1;
            PointF pos, first, second;
            PointF[] frontxy = new PointF[4];
            float a, t, len;
            float[] act = new float[2];
            Color rclr;

            act[0] = 95;
            act[1] = 20;
            // Each point that MemTY cannot project lowers bez_i, and bez_p is shrunk to the
            // projected count. Fewer than three projected points (bez_i < 2) draw nothing.
            bez_i = pdata.Length - 1;
            PointF[] pts = (PointF[])data;
            int n = pts.Length;
            bez_p = new PointF[n];

            int nCount = 0;
            for (i = 0; i < n; i++)
            {
                if (map.MemTY(pts[i].X, pts[i].Y, ref fx, ref fy))
                {
                    bez_p[nCount].X = fx;
                    bez_p[nCount].Y = fy;
                    nCount++;
                }
                else
                {
                    bez_i--;
                }
            }
            Array.Resize(ref bez_p, nCount);

            if (bez_i < 2)
                return;

            a = (float)0.0;
            // a is the total projected length and is the bound for every arc-length position
            // below.
            for (i = 0; i < bez_i; i++)
            {
                a = a + distance(bez_p[i], bez_p[i + 1]);
            }

            if (bSel)
            {
                DrawBaseLine(pDC, color, 1);
                return;
            }

            int penWidth = 2;
            // Each decoration spans act[1] = 20 units, and act[0] = 95 moves to the next pair. The
            // start offset centres the pattern in whole multiples of 140. For a = 500: t = 3 and
            // len = (500 - 420) / 2 = 40, so pairs start at 40, 175, 310 and 445, and the pass
            // that would start at 580 stops.
            t = (int)(a / 140);
            len = (a - t * 140) / 2;
            // On short lines the start falls back to a - 40, or to 10 if that is negative.
            if (len + 2 * act[1] > a)
            {
                len = a - 2 * act[1];
                if (len < 0)
                    len = 10;
            }
            front = find_pos(len, out pos);
            first = pos;

            len = len + act[1];
            tmp1 = find_pos(len, out pos);
            second = pos;
            // frontxy is only consumed by FrontMovePoint for type 10.
            frontxy[0] = first;
            frontxy[1] = second;
            // Type 10 draws its base line before the decorations; every other type draws it after,
            // on top of them.
            if (nType == 10)
            {
                DrawBaseLine(pDC, color, penWidth);		//!< 画锋的基线
            }

            i = 0;
            while (len < a)
            {
                // Types 12 and 14 do not advance here, so pos keeps the second point from the
                // previous step.
                if (nType != 12 && nType != 14)
                {
                    len = len + act[1];
                    if (len > a)
                        break;
                    i = find_pos(len, out pos);
                }
                frontxy[2] = pos;

                if (nType == 10)
                    FrontMovePoint(frontxy, 3);

                switch (nType)
                {
                    // Each step draws two adjacent decorations, first-second and second-pos, with
                    // the bez_p index range for each. Type 11 draws two half-discs and type 13 two
                    // triangles.
                    case 11:
                        draw_fill_cir(pDC, first, second, front, tmp1, color);
                        first = second;
                        second = pos;
                        draw_fill_cir(pDC, first, second, tmp1, i, color);
                        break;
                    case 13:
                        draw_fill_triangle(pDC, first, second, front, tmp1, color);
                        first = second;
                        second = pos;
                        draw_fill_triangle(pDC, first, second, tmp1, i, color);
                        break;
                    // The triangle is drawn from pos back to second; reversing the chord turns its
                    // angle by π, so it faces the opposite side from the half-disc.
                    case 15:
                        if (flag == 0)
                            rclr = Color.Red;
                        else
                            rclr = color;
                        draw_fill_cir(pDC, first, second, front, tmp1, rclr);
                        first = pos;
                        draw_fill_triangle(pDC, first, second, i, tmp1, color);
                        break;
                    case 18:
                        if (flag == 0)
                            rclr = Color.Purple;
                        else
                            rclr = color;
                        draw_fill_triangle(pDC, first, second, front, tmp1, color);
                        first = second;
                        second = pos;
                        draw_fill_cir(pDC, first, second, tmp1, i, rclr);

                        break;
                    case 12:
                    case 14:
                        break;
                }

                // After the gap, the start of the next pair must still lie within a; its end is
                // clamped to a.
                len = len + act[0];
                if (len > a)
                    break;
                front = find_pos(len, out pos);
                first = pos;

                len = len + act[1];
                if (len > a)
                    len = a;
                tmp1 = find_pos(len, out pos);
                second = pos;
            }

            // Type 15 adds a half-width red line over the main base line.
            if (nType != 10)
            {
                DrawBaseLine(pDC, color, penWidth);		//!< 画锋的基线
                if (nType == 15)	//!< 冷暖锋基线（红）
                    DrawBaseLine(pDC, Color.Red, penWidth / 2);
            }
        }

        /// <summary>
        /// Shifts num points 5 units perpendicular to the chord from the first to the last point. m
        /// is the perpendicular slope, and lx is the X step that moves a distance of 5 along it. A
        /// chord that is almost horizontal (|dY| &lt; 1) shifts Y only. For start (0,0) and end
        /// (0,10), m = 0 and lx = 5, so X grows by 5.
        /// </summary>
        private void FrontMovePoint(PointF[] ptxy, int num)
        {
            //根据首尾坐标，坐标间距离，求移动问题，解决计算问题

            PointF start;
            PointF end;
            float dis;
            float m;
            float lx;
            int i;

            dis = 5;
            m = -(ptxy[num - 1].X - ptxy[0].X) / (ptxy[num - 1].Y - ptxy[0].Y);

            lx = dis / (float)Math.Sqrt(1 + m * m);
            start = ptxy[0];
            end = ptxy[num - 1];

            for (i = 0; i < num; i++)
            {
                if (Math.Abs(end.Y - start.Y) < 1)
                {
                    if (end.X > start.X)
                    {
                        ptxy[i].Y = ptxy[i].Y - dis;
                    }
                    else
                    {
                        ptxy[i].Y = ptxy[i].Y + dis;
                    }
                }
                else
                {
                    if (end.Y < start.Y)
                    {
                        ptxy[i].X = ptxy[i].X - lx;
                        ptxy[i].Y = ptxy[i].Y - m * lx;
                    }
                    else
                    {
                        ptxy[i].X = ptxy[i].X + lx;
                        ptxy[i].Y = ptxy[i].Y + m * lx;
                    }
                }

            }

        }

        /// <summary>
        /// Draws bez_p as one polyline, so it needs DrawSymbolFC to have filled bez_p first.
        /// </summary>
        public void DrawBaseLine(GLGraphics pDC, Color color, int penWidth)	//!< 画符号的基线
        {
            Pen pen = new Pen(color, penWidth);
            pDC.DrawLines(pen.Color, bez_p);
            pen.Dispose();
        }

        public override void SaveMicaps14(System.IO.StreamWriter sw, int state)
        {
            // Writes a header line, then one line per point with X, Y and 0.
            sw.WriteLine("由线条符号写入此行");
            // Points are written as stored in data, without projection.
            PointF[] pt = (PointF[])data;
            for (int i = 0; i < pt.Length; i++)
            {
                sw.WriteLine("{0} {1} {2}", pt[i].X, pt[i].Y, 0);
            }
        }

        #endregion
        #region 实现虚函数

        public override void SaveXml(StreamWriter sw)
        {
            // One element with the module's XML flag, the symbol's ID and its points as "X,Y X,Y".
            PointF[] pt = (PointF[])data;
            sw.Write("<symbol xmlFlag=\"RENVOFEN_MICAPS3_CITYFCSTI\" GlobalMicapsID=\"{0}\" points=\"", GlobalMicapsID);
            for (int i = 0; i < pt.Length; i++)
            {
                // Only the second and later pairs are preceded by a space. An empty array gives
                // points="", and the numbers are formatted with the current culture.
                sw.Write(i == 0 ? "{0},{1}" : " {0},{1}", pt[i].X, pt[i].Y);
            }
            sw.WriteLine("\"/>");
        }
        #endregion
    }
}
