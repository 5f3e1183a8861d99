/*
 * Describes a printer with a single 50 width. Page size 305 x 180, margin (20, 10, 0, 0), no
 * rotation and landscape orientation are fixed whatever SelectedPaperSize holds. The paper type is
 * Unknown and the template path is the inherited empty string.
 */
using System.Collections.Generic;
using System.Printing;
using System.Windows;

namespace ZalraNia.ViewModel.Labels
{
    public class SATOCG208ViewModel : PrinterCoreViewModel
    {
        public SATOCG208ViewModel()
            : base()
        {
            AvaiablePaperWidth = new List<int>() {
                50
            };
        }

        public override PageOrientation DocumentOrientation
        {
            get
            {
               return PageOrientation.Landscape;
            }
        }

        public override Size GetPaperSize
        {
            get
            {
                // This is returned for any SelectedPaperSize, including 0 before a width is
                // chosen.
                return new Size(305, 180);
            }
        }

        public override Thickness GetRequiredMargin
        {
            get
            {
                return new Thickness(20, 10, 0, 0);
            }
        }

        public override bool RequireCoordinatesSwap
        {
            get
            {
                // Without a swap, the label control uses the page's own width and height and is
                // not rotated.
                return false;
            }
        }

        protected override void SetPaperType()
        {
            PaperType = PageMediaSizeName.Unknown;
        }  
    }
}
