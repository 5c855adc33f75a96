/*
 * Code-behind for an IView user control that returns a constant header key, keeps Resizable in a
 * backing field and only loads its markup on construction.
 */
using JalteVia.View;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
	public partial class IntensityCalibrationView : UserControl, IView
	{
		private bool _resizable;

		public string Header
		{
			get
			{
				return "Intensity_Calibration";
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

		public IntensityCalibrationView()
		{
			InitializeComponent();
		}
	}
}
