namespace Matrix.Workstation.Signs
{
	/// <summary>
	/// Interaction logic for SignsPane.xaml
	/// </summary>
	public sealed partial class SignsPane
	{
		/// <summary>
		/// DataContext is set before InitializeComponent so bindings resolve against the view model
		/// from the start.
		/// </summary>
		internal SignsPane(SignsPaneViewModel viewModel)
		{
			DataContext = viewModel;
			InitializeComponent();
		}
	}
}
