/*
 * xUnit tests that drive the module's CityfcstITestFormat and C_CityLineSymbol against the host
 * types, with no window. Drawing is checked by drawing onto a bitmap and counting pixels of an
 * exact colour in bands of rows. Saving is checked by writing to memory and reading the text back.
 * The helpers Symbol, Count and Saved are shared by the tests. One test changes the static
 * GlobalRes.currentToolBarRegisterModualName, which stays set for any later test.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using basic.OPENGL.Entities;
using renvofen.micaps3;
using Xunit;

public class ModuleTests
{
    [Fact]
    public void FormatTestsClaimOnlyTheModulesXmlFlag()
    {
        CityfcstITestFormat format = new CityfcstITestFormat();
        Assert.Equal("yes", format.TestFormatByXmlFlag("RENVOFEN_MICAPS3_CITYFCSTI"));
        Assert.Equal("no", format.TestFormatByXmlFlag("RENVOFEN_MICAPS3_OTHER"));
        // A file name that contains the flag, or a header equal to it, is still answered "no".
        Assert.Equal("no", format.TestFormatByFileName("RENVOFEN_MICAPS3_CITYFCSTI.xml"));
        Assert.Equal("no", format.TestFormatByHeader("RENVOFEN_MICAPS3_CITYFCSTI"));
    }

    [Fact]
    public void RegisterSymbolAddsThreeButtonsAndNamesInStep()
    {
        ArrayList buttons = new ArrayList();
        ArrayList names = new ArrayList();
        new CityfcstITestFormat().RegisterSymbol(buttons, names);

        // Names and button IDs must come in the same order, index by index.
        String[] expected = { "RENVOFEN_MICAPS3_CITYFCSTI_12", "RENVOFEN_MICAPS3_CITYFCSTI_24", "RENVOFEN_MICAPS3_CITYFCSTI_Single" };
        Assert.Equal(expected, names.ToArray());
        Assert.Equal(3, buttons.Count);
        for (int i = 0; i < 3; i++)
        {
            SymbolButton button = (SymbolButton)buttons[i];
            Assert.Equal(expected[i], button.ID);
            Assert.Equal("RENVOFEN_MICAPS3_CITYFCSTI", button.registerModualName);
            Assert.NotNull(button.image0);
        }
    }

    [Fact]
    public void RegisterSymbolStopsAtTheFirstMissingImage()
    {
        CityfcstITestFormat format = new CityfcstITestFormat();
        // Only the 12-hour and single images are copied into a fresh temp directory, so the
        // 24-hour image is missing.
        String deploy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(deploy + "/images");
        File.Copy(format.deployPath + "/images/P_12.bmp", deploy + "/images/P_12.bmp");
        File.Copy(format.deployPath + "/images/single.bmp", deploy + "/images/single.bmp");
        format.deployPath = deploy;

        ArrayList buttons = new ArrayList();
        ArrayList names = new ArrayList();
        format.RegisterSymbol(buttons, names);
        // The directory is deleted before the asserts, so a failing assert does not leave it
        // behind.
        Directory.Delete(deploy, true);

        // Only one button and one name are added, even though the third image exists: registration
        // stops at the first missing image, and the names never run ahead of the buttons.
        Assert.Single(buttons);
        Assert.Equal(new object[] { "RENVOFEN_MICAPS3_CITYFCSTI_12" }, names.ToArray());
    }

    [Fact]
    public void ButtonClickMakesItsSymbolTheCurrentTool()
    {
        ArrayList buttons = new ArrayList();
        new CityfcstITestFormat().RegisterSymbol(buttons, new ArrayList());
        // OnClick is protected, so reflection is used to raise Click as a real click would.
        // buttons[1] is the 24-hour button.
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(buttons[1], new object[] { EventArgs.Empty });
        Assert.Equal("RENVOFEN_MICAPS3_CITYFCSTI_24", GlobalRes.currentToolBarRegisterModualName);
    }

    // A 200 by 200 map of lon and lat 0 to 100; the line runs along lat 50, that is y 100.
    private static readonly PointF[] Line = { new PointF(10, 50), new PointF(50, 50), new PointF(90, 50) };

    private static C_CityLineSymbol Symbol(String id, PointF[] pts, Map map)
    {
        C_CityLineSymbol symbol = new C_CityLineSymbol();
        symbol.GlobalMicapsID = id;
        symbol.data = pts;
        symbol.map = map;
        return symbol;
    }

    /// <summary>
    /// Rows fromY up to, but not including, toY are scanned across the full width. Only exact ARGB
    /// matches count, so antialiased pixels in other shades do not.
    /// </summary>
    private static int Count(Bitmap bm, Color color, int fromY, int toY)
    {
        int n = 0;
        for (int y = fromY; y < toY; y++)
            for (int x = 0; x < bm.Width; x++)
                if (bm.GetPixel(x, y).ToArgb() == color.ToArgb())
                    n++;
        return n;
    }

    [Theory]
    [InlineData("RENVOFEN_MICAPS3_INTERACTIVE_CaoXian", "Brown", false)]
    [InlineData("RENVOFEN_MICAPS3_INTERACTIVE_WenDu", "Red", true)]
    [InlineData("RENVOFEN_MICAPS3_INTERACTIVE_NuanFeng", "Red", true)]
    [InlineData("RENVOFEN_MICAPS3_INTERACTIVE_GuQiuFeng", "Purple", true)]
    [InlineData("RENVOFEN_MICAPS3_INTERACTIVE_JingZhiFeng", "Blue", true)]
    [InlineData("RENVOFEN_MICAPS3_INTERACTIVE_LengFeng", "Blue", true)]
    public void DrawShowsEachKindInItsColour(String id, String colour, bool beside)
    {
        Color color = Color.FromName(colour);
        using (Bitmap bm = new Bitmap(200, 200))
        using (Graphics graphics = Graphics.FromImage(bm))
        {
            Symbol(id, Line, new Map(0, 100, 0, 100, 200, 200)).Draw(new GLGraphics(graphics), true);
            // The line runs at y 100 from x 20 to x 180, which is 160 pixels, so more than 50 of
            // them must carry the kind's colour within rows 90 to 110.
            Assert.True(Count(bm, color, 90, 111) > 50);
            // Beside the line: a front's symbols, the 35℃ label.
            Assert.Equal(beside, Count(bm, color, 0, 96) + Count(bm, color, 104, 200) > 0);
        }
    }

    [Fact]
    public void FrontOfFewerThanThreePointsDrawsNothing()
    {
        using (Bitmap bm = new Bitmap(200, 200))
        using (Graphics graphics = Graphics.FromImage(bm))
        {
            PointF[] two = { new PointF(10, 50), new PointF(90, 50) };
            Symbol("RENVOFEN_MICAPS3_INTERACTIVE_LengFeng", two, new Map(0, 100, 0, 100, 200, 200)).Draw(new GLGraphics(graphics), true);
            // With two points, neither the line nor any symbol is drawn.
            Assert.Equal(0, Count(bm, Color.Blue, 0, 200));
        }
    }

    [Theory]
    // 140 pixels long, so the first symbol starts at length 0.
    [InlineData(new float[] { 10, 45, 80 })]
    // The last point lies off the map and is dropped.
    [InlineData(new float[] { 10, 50, 90, 120 })]
    public void FrontDrawsOnlyAlongItsVisiblePoints(float[] lons)
    {
        using (Bitmap bm = new Bitmap(200, 200))
        using (Graphics graphics = Graphics.FromImage(bm))
        {
            // In the second case lon 120 lies outside the map, so MemTY reports false for it; the
            // remaining points map to x 20, 100 and 180 at y 100.
            PointF[] pts = Array.ConvertAll(lons, lon => new PointF(lon, 50));
            Symbol("RENVOFEN_MICAPS3_INTERACTIVE_LengFeng", pts, new Map(0, 100, 0, 100, 200, 200)).Draw(new GLGraphics(graphics), true);
            Assert.True(Count(bm, Color.Blue, 90, 111) > 50);
            Assert.Equal(0, Count(bm, Color.Blue, 0, 80));
        }
    }

    [Fact]
    public void SelectedHitsNearTheLineAndUnselectsOnAFarClick()
    {
        Map map = new Map(0, 100, 0, 100, 200, 200);
        // With margins of 20 and 30, a screen position is the memory position plus (20, 30).
        map.ScrLeftBlank = 20;
        map.ScrTopBlank = 30;
        using (Bitmap bm = new Bitmap(200, 200))
        using (Graphics graphics = Graphics.FromImage(bm))
        {
            GLGraphics canvas = new GLGraphics(graphics);
            C_CityLineSymbol symbol = Symbol("RENVOFEN_MICAPS3_INTERACTIVE_CaoXian", Line, map);
            symbol.Draw(canvas, true);

            // Lon 60, lat 48 maps to memory position (120, 104), which is (140, 134) on screen and
            // 4 pixels from the line. A hit redraws the line in green on rows 99 and 100.
            Assert.True(symbol.Selected(canvas, 60, 48, 140, 134));
            Assert.True(Count(bm, Color.Green, 99, 101) > 100);

            // Lat 20 maps to memory y 160, 60 pixels from the line. The miss removes every green
            // pixel and the line is drawn brown again.
            Assert.False(symbol.Selected(canvas, 60, 20, 140, 190));
            Assert.Equal(0, Count(bm, Color.Green, 0, 200));
            Assert.True(Count(bm, Color.Brown, 99, 101) > 100);
        }
    }

    private static String Saved(Action<StreamWriter> save)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            // Flush moves buffered text into the stream before it is read. StreamWriter's default
            // UTF-8 writes no byte order mark, so the decoded text starts with the content itself.
            StreamWriter sw = new StreamWriter(stream);
            save(sw);
            sw.Flush();
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    [Fact]
    public void SaveMicaps14WritesTheHeaderAndEveryPoint()
    {
        C_CityLineSymbol symbol = Symbol("RENVOFEN_MICAPS3_INTERACTIVE_CaoXian", Line, null);
        // Empty entries are removed so the trailing newline adds no blank line. The map is null
        // here, so saving does not depend on the map.
        String[] lines = Saved(sw => symbol.SaveMicaps14(sw, 0)).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(new[] { "由线条符号写入此行", "10 50 0", "50 50 0", "90 50 0" }, lines);
    }

    [Fact]
    public void SaveXmlWritesTheFlagTheIdAndEveryPoint()
    {
        C_CityLineSymbol symbol = Symbol("RENVOFEN_MICAPS3_INTERACTIVE_LengFeng", Line, null);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(Saved(sw => symbol.SaveXml(sw)));
        XmlElement element = doc.DocumentElement;
        Assert.Equal("yes", new CityfcstITestFormat().TestFormatByXmlFlag(element.GetAttribute("xmlFlag")));
        Assert.Equal("RENVOFEN_MICAPS3_INTERACTIVE_LengFeng", element.GetAttribute("GlobalMicapsID"));
        // Points are saved as lon,lat pairs separated by spaces, the same layout as the host's
        // input lines.
        Assert.Equal("10,50 50,50 90,50", element.GetAttribute("points"));
    }
}
