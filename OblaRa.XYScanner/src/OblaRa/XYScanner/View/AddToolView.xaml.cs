/*
 * Code-behind for an IView user control that reports a fixed header key, stores a settable
 * Resizable flag, builds its markup content on construction and holds a handler for preview text
 * input.
 */
using JalteVia.View;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace OblaRa.XYScanner.View
{
	public partial class AddToolView : UserControl, IView
	{
		private bool _resizable;

		public string Header
		{
			get
			{
				return "Add_Tool";
			}
		}

		public bool Resizable
		{
			get
			{
				return _resizable;
			}
			set
			{
				_resizable = value;
			}
		}

		public event VisibilityChangedHandler VisibilityChanged;

		public AddToolView()
		{
			InitializeComponent();
		}

		private void PreviewTextInputEventHandler(object sender, TextCompositionEventArgs e)
		{
			Regex regex = new Regex("[^0-9]+", RegexOptions.IgnoreCase);
			if (!regex.IsMatch(e.Text))
			{
				e.Handled = true;
			}
		}
	}
}
