using System.Windows.Controls;

namespace ZalraNia.View.Reports.Schedule
{
    /// <summary>
    /// One printed schedule line: the header captions (isHeader "True", bold) or one device's row.
    /// </summary>
    public partial class ScheduleHeaderControl : UserControl
    {
        public ScheduleHeaderControl()
        {
            InitializeComponent();
        }
    }
}
