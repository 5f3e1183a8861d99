using System;
using System.Windows;
using System.Windows.Forms;

using ZalraNia.Model;

namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Bázová třída integrující podporu událostí vyvíjených ViewModelem, se kterými může komunikovat Model
    /// </summary>
    public class OperationalObservableObject : ObservableObject
    {
        /// <summary>
        /// Vyvolá událost požadující zobrazení nového modálního okna v GUI
        /// </summary>
        /// <param name="content"></param>
        protected virtual void RaiseRequestModalWindow(ModalViewModel content)
        {
            // The event is invoked without a null check, so every view model must have a
            // subscriber attached before any of its commands run, or this throws.
            this.RequestModalWindow(this, new ModelViewModelEventArgs() { Content = content });
        }
        /// <summary>
        /// Vyvolá událost požadující uložení dat
        /// </summary>
        protected virtual void RaiseOnSaveDataRequest(object Sender)
        {
            // Sender lets the handler know what changed: the view model itself, a node, or a
            // dialog. Like the other raisers, it throws if no handler is attached.
            this.OnSaveDataEvent(Sender, EventArgs.Empty);
        }
        public event EventHandler OnSaveDataEvent;
        /// <summary>
        /// Vyvolá událost požadující zrušení provedených změn
        /// </summary>
        protected virtual void RaiseOnCancelChangeRequest()
        {
            // Raised when a details edit is cancelled, so the owner can throw away changes already
            // made to the tracked entities.
            this.OnCancelChangesEvent(this, EventArgs.Empty);
        }
        public event EventHandler OnCancelChangesEvent ;
        public event EventHandler<ModelViewModelEventArgs> RequestModalWindow;
    }
}
