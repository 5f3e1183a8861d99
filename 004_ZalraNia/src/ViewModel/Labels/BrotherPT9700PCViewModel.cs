/*
 * Describes the label layout for a single 36 mm paper width. The constructor offers only that
 * width, and the size, margin, coordinate-swap and orientation properties each switch on
 * SelectedPaperSize to return the values for it. GetTemplatePath extracts an embedded label
 * template to the temp folder and returns the path of the written file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Printing;
using ZalraNia.Model.Structure;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure.Settings;
using System.IO;
using System.Reflection;

namespace ZalraNia.ViewModel.Labels
{
    public class BrotherPT9700PCViewModel : PrinterCoreViewModel
    {
        #region Constructor

        public BrotherPT9700PCViewModel()
        {
            // Only 36 is offered, so the switches below give their real values only when
            // SelectedPaperSize is 36 and fall back to defaults for any other value.
            AvaiablePaperWidth = new List<int> { 36 };
        }

        #endregion

        protected override void SetPaperType()
        {
            PaperType = PageMediaSizeName.Unknown;
        }

        public override Size GetPaperSize
        {
            get
            {
                // Any width other than 36 leaves the default Size of 0 by 0.
                Size size = new Size();
                switch (SelectedPaperSize)
                {
                    case 36:
                        size = new Size(200, 136);
                        break;
                }

                return size;
            }
        }

        public override Thickness GetRequiredMargin
        {
            get
            {
                // Other widths get a zero Thickness; for 36 the margin is 20 on the left and 5 on
                // the top.
                Thickness margin = new Thickness();
                switch (SelectedPaperSize)
                {
                    case 36:
                        margin = new Thickness(20, 5, 0, 0);
                        break;
                }

                return margin;
            }
        }

        public override bool RequireCoordinatesSwap
        {
            get
            {
                // Width 36 needs no swap; every other value answers true.
                switch (SelectedPaperSize)
                {
                    case 36:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public override PageOrientation DocumentOrientation
        {
            get
            {

                // Only 62 maps to Landscape, so with width 36 this returns Unknown.
                switch (SelectedPaperSize)
                {
                    case 62:
                        return PageOrientation.Landscape;
                    default:
                        return PageOrientation.Unknown;
                }
            }
        }

        protected override string GetTemplatePath()
        {
            string name = "ZalraNia.Data.BrotherPT9700PC_32mm.lbx";

            string path = Path.GetTempPath();
            // Ensures there is a separator before the file name is appended.
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            // The file name is fixed, so each call overwrites the same temp file, because
            // FileMode.Create truncates an existing one.
            path += "36_PT.lbx";

            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            {
                using (var fileStream = new FileStream(path, FileMode.Create))
                {
                    stream.CopyTo(fileStream);
                }
            }

            return path;
        }

    }
}
