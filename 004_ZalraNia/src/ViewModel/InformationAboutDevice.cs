namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Data transfer object, containing information about imported testers data
    /// </summary>
    public class InformationAboutDevice
    {
        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>
        /// The name of the column.
        /// </value>
        public string ColumnName
        {
            get;
            set;
        }

    }
}
