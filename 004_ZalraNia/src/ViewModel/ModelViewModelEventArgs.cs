using System;

namespace ZalraNia.ViewModel
{
    /// <summary>
    /// ModelViewModelEventArgs
    /// </summary>
    public class ModelViewModelEventArgs : EventArgs
    {
        /// <summary>
        /// Pobiera lub ustawia model widoku okna modalnego
        /// </summary>
        public ModalViewModel Content
        {
            // The modal view model carried with the event.
            get;
            set;
        }
    }
}
