/*
 * Code-behind for an IView user control whose header and Resizable flag are stored fields the
 * creator sets, so Header is null until assigned; construction only loads markup.
 */
using JalteVia.View;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
	public partial class RoiView : UserControl, IView
	{
		private string _header;

		private bool _resizable;

		public string Header
		{
			get
			{
				return _header;
			}
			set
			{
				_header = value;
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

		public RoiView()
		{
			InitializeComponent();
		}
	}
}
