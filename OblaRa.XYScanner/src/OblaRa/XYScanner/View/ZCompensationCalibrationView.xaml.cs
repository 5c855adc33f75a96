/*
 * Code-behind for the calibration view: a fixed header key, a settable resize flag and the XAML
 * set-up; the view model drives everything else.
 */
using JalteVia.View;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
	/// <summary>
	/// View of ZCompensationCalibrationViewModel; the view model switches its Tabs.
	/// </summary>
	public partial class ZCompensationCalibrationView : UserControl, IView
	{
		/// <summary>
		/// Backing field for Resizable; it starts as false.
		/// </summary>
		private bool _resizable;

		public string Header
		{
			get
			{
				return "ZCompensation_Calibration";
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

		public ZCompensationCalibrationView()
		{
			InitializeComponent();
		}
	}
}
