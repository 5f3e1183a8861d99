/*
 * A modal view model that adds nothing to its base.
 */
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia.ViewModel
{
    public class BusyContentViewModel: ModalViewModel
    {
        public BusyContentViewModel():base()
        { 
        }
    }
}
