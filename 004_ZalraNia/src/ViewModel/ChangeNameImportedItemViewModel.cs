/*
 * Holds Merge, Rename and Title as plain auto-properties without change notification.
 */
namespace ZalraNia.ViewModel
{
    public class ChangeNameImportedItemViewModel : ModalViewModel
    {
        public string Merge { get; set; }
        public string Rename { get; set; }
        public string Title { get; set; }

        

    }
}
