/*
 * Describes a label printer that offers two paper widths, 29 and 62. Page size, margin, rotation
 * flag and orientation each switch on SelectedPaperSize. A width with no case gets an empty size
 * and an empty margin, and is rotated with Unknown orientation. GetTemplatePath copies the
 * embedded template for the chosen width into the temp folder and returns that file's path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Reflection;
using System.Windows;

namespace ZalraNia.ViewModel.Labels
{
    public class BrotherQL820NWBViewModel : PrinterCoreViewModel
    {
        public BrotherQL820NWBViewModel()
            : base()
        {
            // These are the only widths offered for selection, and the only values with cases in
            // the switches below.
            AvaiablePaperWidth = new List<int>() {
                29,
                62
            };
        }

        protected override void SetPaperType()
        {
            // Called by the base SelectedPaperSize setter on every width change, so the paper type
            // does not depend on which width is chosen.
            PaperType = PageMediaSizeName.BusinessCard;
        }

        public override Size GetPaperSize
        {
            get
            {
                Size size = new Size();
                // Any other width, including 0 before a width is chosen, returns the empty Size (0
                // x 0).
                switch (SelectedPaperSize)
                {
                    case 29:
                        size = new Size(341, 110);
                        break;
                    case 62:
                        // The 62 page is narrower than it is tall. With RequireCoordinatesSwap
                        // true, the label control takes this page's height as its width and is
                        // rotated to fit.
                        size = new Size(150, 234);
                        break;
                }
                return size;
            }
        }

        public override Thickness GetRequiredMargin
        {
            get
            {
                Thickness thickness = new Thickness();
                switch (SelectedPaperSize)
                {
                    case 29:
                        thickness = new Thickness(20, 5, 0, 0);
                        break;
                    case 62:
                        // The negative Left for 62 shifts content left of the page origin.
                        thickness = new Thickness(-45, 65, 0, 0);
                        break;
                }
                return thickness;
            }
        }

        public override bool RequireCoordinatesSwap
        {
            get
            {
                switch (SelectedPaperSize)
                {
                    case 29:
                        return false;
                    case 62:
                        return true;
                    default:
                        // Unlisted widths are handled like 62 and rotated.
                        return true;
                }
            }
        }

        public override PageOrientation DocumentOrientation
        {
            get
            {
                switch (SelectedPaperSize)
                {
                    case 29:
                        return PageOrientation.Portrait;
                    case 62:
                        return PageOrientation.Portrait;
                    default:
                        return PageOrientation.Unknown;
                }
            }
        }

        protected override string GetTemplatePath()
        {
            // Any width other than 29 uses this resource and the 62 file name.
            string resourceTemplatePath = "ZalraNia.Data.BrotherQL720NW_62mm.lbx";
            string templatePath = System.IO.Path.GetTempPath();
            // Appends a separator only when the temp path lacks one, so the file name can be
            // concatenated.
            if (!templatePath.EndsWith(@"\"))
                templatePath += @"\";

            if (SelectedPaperSize == 29)
            {              
                resourceTemplatePath = "ZalraNia.Data.BrotherQL720NW_29mm.lbx";
                templatePath += "29_QL.lbx";
            }
            else
                templatePath += "62_QL.lbx";

            using (Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceTemplatePath))
            using (FileStream file = new FileStream(templatePath, FileMode.Create))
            {
                st.CopyTo(file);
            }
            
            return templatePath;
        }
    }
}
