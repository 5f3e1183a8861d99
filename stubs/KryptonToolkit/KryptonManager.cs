// Stands in for the Krypton Toolkit's KryptonManager, palettes and global strings
// (ComponentFactory.Krypton.Toolkit), which are not served: only the members the code calls.
using System.ComponentModel;
using System.Drawing;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum PaletteModeManager { ProfessionalSystem, SparkleOrange }

    public enum PaletteBackStyle { PanelClient, ControlClient }

    public enum PaletteState { Normal }

    /// <summary>The global palette: back colours of the WinForms system scheme, or the orange Sparkle scheme.</summary>
    public class KryptonPalette
    {
        public KryptonPalette(PaletteModeManager mode) { Mode = mode; }

        public PaletteModeManager Mode { get; }

        public Color GetBackColor1(PaletteBackStyle style, PaletteState state)
        {
            if (Mode == PaletteModeManager.SparkleOrange)
                return style == PaletteBackStyle.PanelClient ? Color.FromArgb(255, 239, 222) : Color.FromArgb(255, 248, 240);
            return style == PaletteBackStyle.PanelClient ? SystemColors.Control : SystemColors.Window;
        }
    }

    /// <summary>Captions of the standard dialog buttons, shared by every manager.</summary>
    public class GlobalStrings
    {
        public string OK { get; set; } = "OK";
        public string Cancel { get; set; } = "Cancel";
        public string Yes { get; set; } = "Yes";
        public string No { get; set; } = "No";
        public string Abort { get; set; } = "Abort";
        public string Retry { get; set; } = "Retry";
        public string Today { get; set; } = "Today";
    }

    public class KryptonManager : Component
    {
        private static readonly GlobalStrings _strings = new GlobalStrings();

        public static KryptonPalette CurrentGlobalPalette { get; private set; } = new KryptonPalette(PaletteModeManager.ProfessionalSystem);

        /// <summary>Setting the mode switches the palette of the whole application, as in Krypton.</summary>
        public PaletteModeManager GlobalPaletteMode
        {
            get { return CurrentGlobalPalette.Mode; }
            set { CurrentGlobalPalette = new KryptonPalette(value); }
        }

        public GlobalStrings GlobalStrings { get { return _strings; } }
    }
}
