/*
 * Code-behind for the motor panel. It reports a fixed header and tracks a Z-jogging flag that
 * other code sets. On Shift release it clears that flag and asks the scanner link to recheck motor
 * readiness. It also shows or collapses two grid rows depending on whether moving to start is
 * allowed.
 */
using JalteVia.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OblaRa.XYScanner.View
{
	public partial class MotorControlView : UserControl, IView
	{
		private bool _resizable;

		private bool zJoggingStarted;

		public string Header
		{
			get
			{
				return "Motor";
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

		public bool ZJoggingStarted
		{
			get
			{
				return zJoggingStarted;
			}
			set
			{
				zJoggingStarted = value;
			}
		}

		public event VisibilityChangedHandler VisibilityChanged;

		public MotorControlView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Either Shift key acts the same way. The flag check means CheckMotorReady runs once per
		/// jog, not on every Shift release, because the flag is cleared before the call.
		/// </summary>
		public void KeyUpEventHandler(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.LeftShift:
					if (ZJoggingStarted)
					{
						ZJoggingStarted = false;
						ScannerLink.GetInstance().CheckMotorReady();
					}
					break;
				case Key.RightShift:
					if (ZJoggingStarted)
					{
						ZJoggingStarted = false;
						ScannerLink.GetInstance().CheckMotorReady();
					}
					break;
			}
		}

		/// <summary>
		/// Rows 1 and 3 size to their content when true and shrink to zero height when false.
		/// RootGrid must have at least four rows, or the indexer throws.
		/// </summary>
		public void SetControlVisibility(bool canMoveToStart)
		{
			if (canMoveToStart)
			{
				RootGrid.RowDefinitions[1].Height = new GridLength(1.0, GridUnitType.Auto);
				RootGrid.RowDefinitions[3].Height = new GridLength(1.0, GridUnitType.Auto);
			}
			else
			{
				RootGrid.RowDefinitions[1].Height = new GridLength(0.0);
				RootGrid.RowDefinitions[3].Height = new GridLength(0.0);
			}
		}
	}
}
