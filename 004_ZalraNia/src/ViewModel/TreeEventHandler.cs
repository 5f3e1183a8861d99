using System;
using ZalraNia.Model.Structure;

namespace ZalraNia.ViewModel
{
    /// <summary>
    /// TreeEventHandler
    /// </summary>
    public class TreeEventHandler : EventArgs
    {
        /// <summary>
        /// Pobiera lub ustawia Węzeł
        /// </summary>
        public Tree Node { get; set; }
    }
}
