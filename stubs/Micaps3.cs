// Stand-in for the host program that loads the module: the types it hands the module,
// written from the module's own calls, with only the members that it uses.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using basic.OPENGL.Entities;

namespace renvofen.micaps3
{
    /// <summary>
    /// A data format module: the host asks it whether it claims a file by name, header or XML flag
    /// and gets "yes" or "no".
    /// </summary>
    public abstract class TestFormatClass
    {
        public String deployPath;
        public String registeredName;

        public abstract String TestFormatByFileName(String filename);
        public abstract String TestFormatByXmlFlag(String xmlFlag);
        public abstract String TestFormatByHeader(String header);
    }

    /// <summary>
    /// A module that adds toolbar buttons: it appends each button and its symbol name to the lists.
    /// </summary>
    public interface IInteractiveRegister
    {
        void RegisterSymbol(ArrayList addSymbolButtons, ArrayList addRegisterNames);
    }

    public class SymbolButton : PictureBox
    {
        public String ID;
        public Image image0;
        public String registerModualName;
    }

    public static class GlobalRes
    {
        /// <summary>The symbol name of the toolbar button last pressed, the current tool.</summary>
        public static String currentToolBarRegisterModualName;
    }

    /// <summary>
    /// A linear lon/lat projection onto a memory image of Width by Height pixels; the screen shows
    /// that image moved by ShiftX, ShiftY, inside blank margins of ScrLeftBlank, ScrTopBlank.
    /// </summary>
    public class Map
    {
        public float LonMin, LonMax, LatMin, LatMax;
        public int Width, Height;
        public int ScrLeftBlank, ScrTopBlank;
        public float ShiftX, ShiftY;

        public Map(float lonMin, float lonMax, float latMin, float latMax, int width, int height)
        {
            LonMin = lonMin;
            LonMax = lonMax;
            LatMin = latMin;
            LatMax = latMax;
            Width = width;
            Height = height;
        }

        /// <summary>Memory image position of lon/lat; false when it lies outside the map.</summary>
        public bool MemTY(float lon, float lat, ref float x, ref float y)
        {
            x = (lon - LonMin) / (LonMax - LonMin) * Width;
            y = (LatMax - lat) / (LatMax - LatMin) * Height;
            return lon >= LonMin && lon <= LonMax && lat >= LatMin && lat <= LatMax;
        }

        /// <summary>Screen position of lon/lat, inside the blank margins.</summary>
        public void ScrTY(float lon, float lat, ref float x, ref float y)
        {
            MemTY(lon, lat, ref x, ref y);
            x -= ShiftX;
            y -= ShiftY;
        }
    }

    /// <summary>
    /// A symbol drawn on the map: data holds its points as a PointF[] of lon/lat, GlobalMicapsID
    /// names its kind.
    /// </summary>
    public abstract class C_InteractiveSymbol_Base
    {
        public object data;
        public String GlobalMicapsID;
        public Map map;

        public abstract bool Selected(GLGraphics canvas, float lon, float lat, float x, float y);
        public abstract void Draw(GLGraphics g, bool onMem);
        public abstract void SaveMicaps14(StreamWriter sw, int state);
        public abstract void SaveXml(StreamWriter sw);
    }
}
