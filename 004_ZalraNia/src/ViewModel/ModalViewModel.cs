/*
 * A base view model for modal dialogs that gives WPF bindings a caption, a message and cancel,
 * confirm and retry commands, raising PropertyChanged when a value changes. CloseModalWindow calls
 * Dispose, then raises OnCloseRequest at once if a handler is attached, or else defers the close
 * until AfterReload fires OnAfterLoadRequest.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace ZalraNia.ViewModel
{
    #region ModalViewModel
    public class ModalViewModel : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        public ToolTipViewModel ToolTipViewModel { get; set; }

        private ModalViewModel _currentModalContent;
        /// <summary>
        /// Holds another modal view model; the setter raises change notification so bound views
        /// pick up the new content.
        /// </summary>
        public ModalViewModel ModalPopup
        {
            get
            {
                return this._currentModalContent;
            }
            set
            {
                this._currentModalContent = value;
                RaisePropertyChanged("ModalPopup");
            }
        }
        public ModalViewModel()
        {
            ToolTipViewModel = new ToolTipViewModel();
        }
        public event EventHandler OnCloseRequest;
        public event EventHandler OnAfterLoadRequest;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            System.ComponentModel.PropertyChangedEventHandler PropertyChanged = this.PropertyChanged;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        private string _caption;
        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                RaisePropertyChanged("Caption");
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        public ICommand OnCancelRequest { get; set; }

        public ICommand OnConfirmRequest { get; set; }

        public ICommand OnRetryRequest { get; set; }

        /// <summary>
        /// On the immediate path Dispose runs here and again inside Close, so overrides of Dispose
        /// must tolerate repeated calls.
        /// </summary>
        public void CloseModalWindow()
        {
            Dispose();
            if (OnCloseRequest != null)
            {
                Close();
            }
            else
            {
                // With no close handler yet, the close waits for AfterReload; Close then raises
                // OnCloseRequest only if a handler has been attached by that time.
                OnAfterLoadRequest += (sender, e) => { Close(); };
            }
        }

        public void AfterReload()
        {
            if (OnAfterLoadRequest != null)
                OnAfterLoadRequest(this, System.EventArgs.Empty);
        }

        public virtual void Dispose()
        {

        }

        private void Close()
        {
            Dispose();
            if (OnCloseRequest != null)
                OnCloseRequest(this, System.EventArgs.Empty);
        }
    }
    #endregion
}
