/*
 * Ribbon window code-behind that creates its own view model and binds to it.
 */
using Fluent;
using ZalraNia.ViewModel;

namespace ZalraNia.View
{
	public partial class FirstStartWindow : RibbonWindow
	{
		public FirstStartWindow()
		{
			ViewModel = new FirstStartViewModel();
			InitializeComponent();
			// Every binding in this window resolves against the view model created above.
			DataContext = ViewModel;
		}

		public FirstStartViewModel ViewModel { get; set; }
	}
}
