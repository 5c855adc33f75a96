/*
 * Code-behind for an IView user control whose Header and Resizable are plain settable fields, so
 * Header stays null until the creator assigns it; the constructor only loads the markup.
 */
using JalteVia.View;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
	public partial class MirrorPositionView : UserControl, IView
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

		public MirrorPositionView()
		{
			InitializeComponent();
		}
	}
}
