/*
 * Creates a preview signal view and a height adjustment view once, connects them to the shared
 * stage, raw image and measure services, and then switches the preview between its graph row and
 * its other row. InitializeViews has to run before the other methods, because they use
 * previewCameraSignalView and the raw image view it sets up. Raw image acquisition is started
 * whenever the graphs are expanded.
 */
using System;
using System.Windows;

using OblaRa.XYScanner.View;

internal class PreviewCameraController
{
    public PreviewCameraSignalView previewCameraSignalView;
    public HeightAdjustmentView heightAdjustmentView;

    bool _graphsExpanded;

    public void InitializeViews()
    {
        // True only on the first call, or whenever the signal view field is null. Later calls only
        // register the height view with the stage again.
        bool created = previewCameraSignalView == null;
        if (created)
        {
            previewCameraSignalView = new PreviewCameraSignalView
            {
                DataContext = this
            };
            heightAdjustmentView = new HeightAdjustmentView
            {
                UseValidationLimits = false,
                UsePalette = true,
                DataContext = AppServices.Stage
            };
        }

        AppServices.Stage.SetHeightView(heightAdjustmentView);

        if (!created)
        {
            return;
        }

        // The raw image view is initialized before the signal view, because Initialize takes
        // AppServices.RawImage.View.
        AppServices.RawImage.InitializeView(AppServices.Stage.api, AppServices.Stage.cameraId);
        previewCameraSignalView.Initialize(heightAdjustmentView, AppServices.RawImage.View);
        AppServices.Measure.InitializePreview();
        heightAdjustmentView.CreateChart();
    }

    public void SetGraphsExpanded(bool expanded)
    {
        _graphsExpanded = expanded;

        // Expanded: row 0 takes all the space and row 1 collapses to zero height. Collapsed: the
        // reverse.
        if (_graphsExpanded)
        {
            previewCameraSignalView.GraphsGrid.RowDefinitions[0].Height = new GridLength(1d, GridUnitType.Star);
            previewCameraSignalView.GraphsGrid.RowDefinitions[1].Height = new GridLength(0d);
        }
        else
        {
            previewCameraSignalView.GraphsGrid.RowDefinitions[0].Height = new GridLength(0d);
            previewCameraSignalView.GraphsGrid.RowDefinitions[1].Height = new GridLength(1d, GridUnitType.Star);
        }

        AppServices.RawImage.RefreshView(_graphsExpanded);
        // The raw image is acquired while the graphs are expanded.
        if (_graphsExpanded)
            AppServices.RawImage.StartAcquisition();
    }

    public void AdjustPreviewHeight(bool expanded, int height)
    {
        // A height of 0 selects a default. Example: expanded with 0 gives 780, collapsed with 0
        // gives 380, and any nonzero height is used as given.
        double targetHeight = expanded
            ? (height == 0 ? 780 : height)
            : (height == 0 ? 380 : height);

        // The IsNaN test is needed because Math.Abs of a NaN difference is never greater than
        // Epsilon, so an unset height would never be assigned.
        if (double.IsNaN(previewCameraSignalView.Height) ||
            Math.Abs(targetHeight - previewCameraSignalView.Height) > double.Epsilon)
        {
            previewCameraSignalView.Height = targetHeight;
        }

        AppServices.RawImage.View.AdjustControlSize(expanded, height);
    }

    public void OnSizeChanged(int width, int height)
    {
        // While the graphs are expanded, a resize restarts acquisition and skips the sensor pixel
        // update.
        if (_graphsExpanded)
        {
            AppServices.RawImage.StartAcquisition();
            return;
        }

        AppServices.Stage.HeightView.SetSensorPixels(width, height);
    }
}
