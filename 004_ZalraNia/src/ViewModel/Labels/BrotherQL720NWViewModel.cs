/*
 * Describes label layouts for two paper widths, 29 and 62, on the same printer model.
 * SelectedPaperSize drives every override. Size, margin, coordinate swap and orientation are each
 * a switch over the two widths, with a default for any other value. GetTemplatePath picks the
 * embedded template that matches the width, writes it to a fixed file in the temp folder and
 * returns that path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Xps;
using PrintEngine.DocumentElements;
using System.Windows;
using System.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using ZalraNia.Model.Structure;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.ViewModel.Labels
{
    public class BrotherQL720NWViewModel : PrinterCoreViewModel
    {
        #region Constructor

        public BrotherQL720NWViewModel()
        {
            // The widths offered for selection; the switches below have cases for exactly these
            // two.
            AvaiablePaperWidth = new List<int>{ 29, 62 };
        }

        #endregion

        protected override void SetPaperType()
        {
            PaperType = PageMediaSizeName.BusinessCard;
        }

        public override Size GetPaperSize
        {
            get
            {
                // For 29 the size is 341 by 110, and for 62 it is 150 by 234. Any other width
                // leaves a Size of 0 by 0.
                Size size = new Size();
                switch (SelectedPaperSize)
                {
                    case 29:
                        size = new Size(341, 110);
                        break;
                    case 62:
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
                Thickness margin = new Thickness();
                switch (SelectedPaperSize)
                {
                    case 29:
                        margin = new Thickness(20, 5, 0, 0);
                        break;
                    case 62:
                        // The 62 width uses a negative left offset of 45 with a top offset of 65.
                        // This shifts the content to the left of the origin.
                        margin = new Thickness(-45, 65, 0, 0);
                        break;
                    default:
                        break;
                }

                return margin;
            }
        }

        public override bool RequireCoordinatesSwap
        {
            get
            {
                // Only 29 keeps the coordinates as they are; 62 and any other value swap them.
                switch (SelectedPaperSize)
                {
                    case 29:
                        return false;
                    case 62:
                        return true;
                    default:
                        return true;
                }
            }
        }

        public override PageOrientation DocumentOrientation
        {
            get
            {
                
                // Both supported widths print Portrait; only unlisted widths give Unknown.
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
            // The 62 mm template is the default and is replaced only when the width is 29, so any
            // width other than 29 uses it.
            string name = "ZalraNia.Data.BrotherQL720NW_62mm.lbx";

            string path = Path.GetTempPath();
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            if (SelectedPaperSize == 29)
            {
                name = "ZalraNia.Data.BrotherQL720NW_29mm.lbx";
                path += "29_QL.lbx";
            }
            else
            {
                path += "62_QL.lbx";
            }

            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            {
                // FileMode.Create overwrites the existing temp file each time the same width is
                // requested. Widths 29 and 62 write to separate file names.
                using (var fileStream = new FileStream(path, FileMode.Create))
                {
                    stream.CopyTo(fileStream);
                }
            }

            return path;
        }
    }
}
