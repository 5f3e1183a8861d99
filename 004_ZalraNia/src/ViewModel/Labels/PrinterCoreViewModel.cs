/*
 * Base printer profile. It holds the selectable paper widths and the selected width. An effective
 * width change updates the paper type through the virtual SetPaperType and raises ReRenderLabel so
 * the label can be rebuilt. The geometry members are virtual and overridden per printer. Their
 * defaults are an empty size, no margin, no rotation, Unknown orientation and an empty template
 * path.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;

namespace ZalraNia.ViewModel.Labels
{
    public class PrinterCoreViewModel : ObservableObject
    {
        private List<int> _AvaiablePaperWidth;
        private int _SelectedPaperSize;

        public List<int> AvaiablePaperWidth
        {
            get
            {
                return _AvaiablePaperWidth;
            }
            set
            {
                // This compares references, so assigning the same list instance raises nothing.
                if (_AvaiablePaperWidth != value)
                {
                    _AvaiablePaperWidth = value;
                    RaisePropertyChanged("AvaiablePaperSize");
                }
            }
        }

        public int SelectedPaperSize
        {
            get
            {
                return _SelectedPaperSize;
            }
            set
            {
                // Setting the current width does nothing: no notification, no paper type change
                // and no re-render.
                if (_SelectedPaperSize != value)
                {
                    _SelectedPaperSize = value;
                    RaisePropertyChanged("SelectedPaperSize");
                    // The paper type is set before ReRenderLabel fires, so handlers see the
                    // updated PaperType and geometry.
                    SetPaperType();

                    // request slot re-render label
                    if (ReRenderLabel != null)
                        ReRenderLabel(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raised with this profile as sender after each effective change of SelectedPaperSize.
        /// </summary>
        public event EventHandler ReRenderLabel;

        #region Printer parameters for print document in selected printer

        private PageMediaSizeName paperType;

        public PageMediaSizeName PaperType
        {
            get { return paperType; }
            set { paperType = value; }
        }

        protected virtual void SetPaperType()
        {
            paperType = PageMediaSizeName.Unknown;
        }

        public virtual Size GetPaperSize
        {
            get { return new Size(); }
        }

        public virtual Thickness GetRequiredMargin
        {
            get { return new Thickness();}
        }

        public virtual bool RequireCoordinatesSwap
        {
            get { return false; }
        }

        public virtual PageOrientation DocumentOrientation
        {
            get { return PageOrientation.Unknown; }
        }

        protected virtual string GetTemplatePath()
        {
            return string.Empty;
        }

        #endregion

        #region Properties

        public string TemplatePath
        {
            get
            {
                // Each read calls GetTemplatePath again; for the Brother profile that rewrites the
                // temp file every time.
                return GetTemplatePath();
            }
        }
        #endregion

        protected readonly double coefficient = 4;

        public PrinterCoreViewModel()
            : base()
        {

        }
    }
}
