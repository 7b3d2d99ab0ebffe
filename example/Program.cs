// A stand-in for the host program that loads the module, which is not here: it asks the module's
// format tests about an input file, then shows the module's buttons and the file's line symbols in
// a window, selects a symbol on a click and saves them all.
// Input: an XML flag on the first line, then one symbol a line: its GlobalMicapsID and lon,lat pairs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using basic.OPENGL.Entities;
using renvofen.micaps3;

static class Program
{
    [STAThread]
    static int Main(String[] args)
    {
        // Exit codes: 2 for a wrong argument count, 1 for a file the module does not claim, 0
        // after the window closes.
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: CityfcstIHost.exe <input file> <output file>");
            return 2;
        }
        String[] lines = File.ReadAllLines(args[0]);
        CityfcstITestFormat format = new CityfcstITestFormat();
        // The three tests run independently, and the file is accepted if any one of them answers
        // "yes". The tests show that only an exact XML flag match gives "yes", so in practice the
        // first line decides.
        String byName = format.TestFormatByFileName(args[0]);
        String byHeader = format.TestFormatByHeader(lines[0]);
        String byXmlFlag = format.TestFormatByXmlFlag(lines[0]);
        Console.WriteLine("file name: {0}, header: {1}, XML flag: {2}", byName, byHeader, byXmlFlag);
        if (byName != "yes" && byHeader != "yes" && byXmlFlag != "yes")
        {
            Console.Error.WriteLine("{0} is not claimed by the module {1}", args[0], format.registeredName);
            return 1;
        }

        // Each degree is 10 pixels in both directions: 700/(140-70) and 400/(55-15). For example,
        // lon 105, lat 35 lands at x (105-70)/70*700 = 350 and y (55-35)/40*400 = 200.
        Map map = new Map(70, 140, 15, 55, 700, 400);
        List<C_CityLineSymbol> symbols = new List<C_CityLineSymbol>();
        for (int i = 1; i < lines.Length; i++)
        {
            // Because empty entries are removed, runs of spaces are allowed, and a blank line
            // gives no parts and is skipped.
            String[] parts = lines[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;
            // parts[0] is the ID, so a line with only an ID gives an empty point array.
            PointF[] pts = new PointF[parts.Length - 1];
            for (int j = 1; j < parts.Length; j++)
            {
                String[] lonLat = parts[j].Split(',');
                // Invariant culture keeps '.' as the decimal separator whatever the machine's
                // locale.
                pts[j - 1] = new PointF(float.Parse(lonLat[0], CultureInfo.InvariantCulture), float.Parse(lonLat[1], CultureInfo.InvariantCulture));
            }
            C_CityLineSymbol symbol = new C_CityLineSymbol();
            symbol.GlobalMicapsID = parts[0];
            symbol.data = pts;
            // All symbols share one Map, so Draw and Selected use the same projection.
            symbol.map = map;
            symbols.Add(symbol);
        }

        Bitmap image = new Bitmap(map.Width, map.Height);
        Graphics graphics = Graphics.FromImage(image);
        graphics.Clear(Color.White);
        // The canvas is kept and reused by the click handler, so selection redraws land on the
        // same image. Invalidate then repaints the picture box.
        GLGraphics canvas = new GLGraphics(graphics);
        foreach (C_CityLineSymbol symbol in symbols)
            symbol.Draw(canvas, true);

        Form form = new Form();
        form.Text = "City forecast lines";
        form.ClientSize = new Size(map.Width, map.Height + 40);
        PictureBox mapArea = new PictureBox();
        mapArea.Dock = DockStyle.Fill;
        mapArea.Image = image;
        mapArea.MouseClick += delegate(object sender, MouseEventArgs e)
        {
            // This is the inverse of Map.MemTY. A click at (350, 200) gives lon 70 + 0.5*70 = 105
            // and lat 55 - 0.5*40 = 35.
            float lon = map.LonMin + (float)e.X / map.Width * (map.LonMax - map.LonMin);
            float lat = map.LatMax - (float)e.Y / map.Height * (map.LatMax - map.LatMin);
            // Every symbol is asked, not just the first hit, because a click far from a symbol
            // unselects it. e.X and e.Y serve as screen positions, which works because this map's
            // blank margins and shifts are 0.
            foreach (C_CityLineSymbol symbol in symbols)
                symbol.Selected(canvas, lon, lat, e.X, e.Y);
            mapArea.Invalidate();
        };
        FlowLayoutPanel toolBar = new FlowLayoutPanel();
        toolBar.Dock = DockStyle.Top;
        toolBar.Height = 40;
        Label tool = new Label();
        tool.AutoSize = true;
        ArrayList buttons = new ArrayList();
        // The names list is thrown away; only the buttons are shown.
        format.RegisterSymbol(buttons, new ArrayList());
        foreach (SymbolButton button in buttons)
        {
            button.Size = new Size(32, 32);
            // The module's own Click handler was attached inside RegisterSymbol, before this one.
            // Handlers run in subscription order, so the label shows the name that handler has
            // just set.
            button.Click += delegate { tool.Text = GlobalRes.currentToolBarRegisterModualName; };
            toolBar.Controls.Add(button);
        }
        Button save = new Button();
        save.Text = "Save";
        save.Click += delegate
        {
            // Save writes two files: the MICAPS text at args[1] and the XML beside it with ".xml"
            // added. Each symbol's XML element is wrapped in one <symbols> root, so the result is
            // a single document.
            using (StreamWriter sw = new StreamWriter(args[1]))
                foreach (C_CityLineSymbol symbol in symbols)
                    symbol.SaveMicaps14(sw, 0);
            using (StreamWriter sw = new StreamWriter(args[1] + ".xml"))
            {
                sw.WriteLine("<symbols>");
                foreach (C_CityLineSymbol symbol in symbols)
                    symbol.SaveXml(sw);
                sw.WriteLine("</symbols>");
            }
            tool.Text = "saved " + args[1];
        };
        toolBar.Controls.Add(save);
        toolBar.Controls.Add(tool);
        form.Controls.Add(mapArea);
        form.Controls.Add(toolBar);
        // Run blocks until the window is closed.
        Application.Run(form);
        return 0;
    }
}
