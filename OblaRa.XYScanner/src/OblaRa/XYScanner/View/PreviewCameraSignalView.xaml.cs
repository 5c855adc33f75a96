/*
 * Combines two caller-supplied views into one panel: Initialize adds the height-adjustment view
 * and the raw-image view to their holder panels after the constructor has loaded the markup.
 */
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
	public partial class PreviewCameraSignalView : UserControl
	{
		public void Initialize(HeightAdjustmentView heightAdjustmentView, RawImageView rawImageView)
		{
			HeightAdjustmentHolder.Children.Add(heightAdjustmentView);
			RawImageHolder.Children.Add(rawImageView);
		}

		public PreviewCameraSignalView()
		{
			InitializeComponent();
		}
	}
}
