using ZalraNia.ViewModel;

namespace ZalraNia.Model.Structure
{
    /// <summary>
    /// Base of the stored entities: change notification only, no mapped properties.
    /// </summary>
    public abstract class StructureBase : ObservableObject
    {
    }
}
