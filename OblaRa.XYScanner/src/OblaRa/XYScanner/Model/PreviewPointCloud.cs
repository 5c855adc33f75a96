/*
 * Keeps a colored 3D preview of scan points in a preallocated chart point series that a background
 * thread fills. EnqueuePoints copies every _yInterval-th batch, thinned to every _xInterval-th
 * point, into a concurrent queue. The thread started by the constructor drains that queue, colors
 * each point by height and intensity, and writes it at index PointsAdded. AddDataToChart or
 * UseExistingData must create the series before batches are consumed, and StoreData, RestoreData
 * and CopySeries work on the same array.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Series3D;
using static OblaRa.FsApiNet.Model.FsApi;
using OblaRa.XYScanner.View.Converters;

namespace OblaRa.XYScanner.Model;

public class PreviewPointCloud
{
    /// <summary>
    /// Set by Close and the finalizer; the queue thread exits once it sees it.
    /// </summary>
    private bool _closing;
    private readonly ConcurrentQueue<PointBatch> _queue = new ConcurrentQueue<PointBatch>();
    /// <summary>
    /// Counts EnqueuePoints calls that passed the size check, so that only every _yInterval-th call
    /// is queued.
    /// </summary>
    private int _count;
    private double _tMinZ;
    private double _tMaxZ;
    /// <summary>
    /// Raw offsets captured from the first batch after a reset; CopySeries subtracts them divided
    /// by 1000.
    /// </summary>
    private double _xOffset;
    private double _yOffset;
    private double _zOffset;
    private PointLineSeries3D _tPointLineSeries3D;
    private int _dataChangedCount;
    private readonly MicrometerToUnitConverter _converter = new MicrometerToUnitConverter();
        
    private readonly int _maxPoints;
        
    private int _xInterval = 1;
    private int _yInterval = 1;
    private int _pixelSize = 2;
        
    public int PointsAdded;
        
    public SeriesPointCompactColored3D[] StoredPoints;

    public PreviewPointCloud(bool startThread)
    {
        Utils.GetPhysicallyInstalledSystemMemory(out var totalMem);
        _maxPoints = (int)totalMem / 4; // Preview points take 25% of the memory size; adjust this together with the memory consumption.

        // Without the thread no batches are consumed, so such an instance only gets points through
        // UseExistingData or RestoreData.
        if (!startThread) 
            return;
        var queueThread = new Thread(QueueThread)
        {
            Priority = ThreadPriority.Highest
        };
        queueThread.Start();
    }

    ~PreviewPointCloud()
    {
        _closing = true;
        Thread.Sleep(10);
    }

    /// <summary>
    /// Signals the queue thread and waits briefly; the thread is not joined, so it may still be
    /// finishing its current batch.
    /// </summary>
    public void Close()
    {
        _closing = true;
        Thread.Sleep(10);
    }
        
    /// <summary>
    /// Allocates a full-size series, zeroes it and sets the color range, all inside one chart
    /// update.
    /// </summary>
    public void AddDataToChart(LightningChartUltimate chart, double minZValue, double maxZValue)
    {
        chart.BeginUpdate();
        RecreateSeries(chart, _maxPoints);
        ClearData(chart, minZValue, maxZValue);
        chart.EndUpdate();
    }

    /// <summary>
    /// Builds a half-size series from every second point of another cloud and reuses that cloud's
    /// color range.
    /// </summary>
    public void UseExistingData(LightningChartUltimate chart, PreviewPointCloud otherPointCloud)
    {
        chart.BeginUpdate();
        RecreateSeries(chart, _maxPoints / 2);
        ClearData(chart, otherPointCloud._tMinZ, otherPointCloud._tMaxZ);

        var pointIndex = 0;
        // Stepping by 2 halves the source; the loop also stops once the target, which holds half
        // of it rounded down, is full.
        for (int i = 0; i < otherPointCloud._tPointLineSeries3D.PointsCompactColored.Length && pointIndex < _tPointLineSeries3D.PointsCompactColored.Length; i+=2)
        {
            _tPointLineSeries3D.PointsCompactColored[pointIndex] = otherPointCloud._tPointLineSeries3D.PointsCompactColored[i];
            pointIndex++;
        }
            
        chart.EndUpdate();
    }

    /// <summary>
    /// Each call adds another series to View3D and makes it the one this instance writes to; only
    /// Dispose removes series.
    /// </summary>
    private void RecreateSeries(LightningChartUltimate chart, int pointsToAlloc)
    {
        var series = new PointLineSeries3D(chart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
        series.ShowInLegendBox = false;
        series.IndividualPointColors = true;
        series.LineVisible = false;
        series.PointsType = PointsType3D.CompactPointsColored;

        _tPointLineSeries3D = series;
        _tPointLineSeries3D.PointStyle.Shape2D.Height = PixelSize;
        _tPointLineSeries3D.PointStyle.Shape2D.Width = PixelSize;
        _tPointLineSeries3D.PointStyle.ShapeType = ShapeType.Shape2D;
        // The queue thread indexes this array by PointsAdded, so its length is the capacity of the
        // preview.
        _tPointLineSeries3D.PointsCompactColored = new SeriesPointCompactColored3D[pointsToAlloc];
        chart.View3D.PointLineSeries3D.Add(_tPointLineSeries3D);
    }

    public void ClearData(LightningChartUltimate chart, double minZ, double maxZ)
    {
        RecreateData();
        _tMinZ = minZ;
        _tMaxZ = maxZ;
    }

    /// <summary>
    /// Unused slots stay at the origin with color 0; resetting PointsAdded makes the next batch
    /// capture new offsets and start writing at index 0.
    /// </summary>
    private void RecreateData()
    {
        const float x = 0.0f;
        const float y = 0.0f;
        const float z = 0.0f;
        const int c = 0;
        var point = new SeriesPointCompactColored3D(x, y, z, c);

        for (var i = 0; i < _tPointLineSeries3D.PointsCompactColored.Length; i++)
        {
            _tPointLineSeries3D.PointsCompactColored[i] = point;
        }

        PointsAdded = 0;
    }

    /// <summary>
    /// Chooses thinning steps from the frame rate, then doubles the x step until the kept points
    /// fit. Example: 2000 fps gives steps of 4 and 4; with 100,000,000 points expected and room for
    /// 4,000,000, 100M/4/4 is 6.25M, so x becomes 8 and 100M/8/4 = 3.125M fits.
    /// </summary>
    public void CalculatePreviewResolution(long pointsExpected, int expectedFps)
    {
        RecreateData();
        _xInterval = 1;
        _yInterval = 1;
        if (expectedFps < 1000)
        {
            _yInterval = 1;
        }
        else if (expectedFps >= 1000 && expectedFps < 4000)
        {
            _xInterval = 4;
            _yInterval = 4;
        }
        else if (expectedFps >= 4000 && expectedFps < 7000)
        {
            _xInterval = 16;
            _yInterval = 16;
        }
        else
        {
            _xInterval = 16;
            _yInterval = 32;
        }

        if (pointsExpected < _maxPoints)
            return;
            
        while (true)
        {
            if (((pointsExpected / _xInterval) / _yInterval) < _maxPoints)
                return;

            _xInterval *= 2;
        }
    }

    /// <summary>
    /// Copies the points and the header synchronously into a PointBatch, so the caller's buffers
    /// are not read after this returns.
    /// </summary>
    internal unsafe void EnqueuePoints(LightningChartUltimate chartInfo, Point* points, int count, Header* header, double baseZ,
        double baseX, double scanOffset, double baseY, double xLimit)
    {
        //Don't try to add too much points
        if (PointsAdded + count > _maxPoints)
            return;
            
        //Take every count divisible point
        var skip = _count % _yInterval;
        // With _yInterval 4, calls 0, 4, 8 and so on are queued, and the other calls only advance
        // _count.
        if (skip == 0)
        {
            var workItem = new PointBatch(points, count, *header, baseZ, baseX, scanOffset, baseY, xLimit, _xInterval);

            _queue.Enqueue(workItem);
        }
            
        _count++;
    }

    /// <summary>
    /// Polls the queue and sleeps 1 ms when it is empty; an exception while writing a batch drops
    /// the rest of that batch, and the loop goes on.
    /// </summary>
    private void QueueThread()
    {
        while (!_closing)
        {
            try
            {
                PointBatch item = null;
                if (!_queue.Any())
                {
                    Thread.Sleep(1);
                }
                else if (!_queue.TryDequeue(out item))
                {
                    Thread.Sleep(0);
                }

                if (item == null)
                    continue;

                if (PointsAdded == 0)
                {
                    _xOffset = item.baseX;
                    _yOffset = 350_000 - item.scanOffset;
                    _zOffset = item.baseY;
                }

                //go through all points and take the ones that are not masked
                for (var i = 0; i < item.Points.Count; i++)
                {
                    var x = item.Points[i].X + item.baseX;
                    // Points whose absolute x lies beyond the batch limit are skipped and take no
                    // slot.
                    if (x > item.xLimit) 
                        continue;
                        
                    // The axes are swapped for the chart: scan x goes to chart Z, 350,000 minus
                    // the scan offset goes to chart X, and height goes to chart Y.
                    _tPointLineSeries3D.PointsCompactColored[PointsAdded].Z =
                        (float)_converter.ScaleToCoarse(x);
                    _tPointLineSeries3D.PointsCompactColored[PointsAdded].X =
                        (float)_converter.ScaleToCoarse(350_000 - item.scanOffset);
                    _tPointLineSeries3D.PointsCompactColored[PointsAdded].Y =
                        (float)_converter.ScaleToCoarseUnits(item.Points[i].Y + item.baseY);

                    // The color comes from the converted height, so the range passed to ClearData
                    // must be in those same units.
                    var c = ColorMap.ValueToColor(_tPointLineSeries3D.PointsCompactColored[PointsAdded].Y, _tMinZ,
                        _tMaxZ);

                    // Intensity scales brightness: 128 gives v of about 0.502, turning red (255,
                    // 0, 0) into (128, 0, 0); values above 255 are capped.
                    var v = (double)item.Points[i].Intensity / 255;
                    if (v > 1)
                    {
                        v = 1;
                    }

                    byte[] bytes = { (byte)(c.B * v), (byte)(c.G * v), (byte)(c.R * v), 255 };
                    // On a little-endian machine the bytes B, G, R, 255 read as 0xFFRRGGBB.
                    var colInt = BitConverter.ToInt32(bytes, 0);
                    _tPointLineSeries3D.PointsCompactColored[PointsAdded].Color = colInt;

                    PointsAdded++;
                }
            }
            catch
            {
                continue;
            }
        }
    }

    internal void RefreshChart(LightningChartUltimate chartInfo)
    {
        if (_dataChangedCount == PointsAdded) 
            return;
        
        _dataChangedCount = PointsAdded;
        chartInfo.BeginUpdate();
        _tPointLineSeries3D.InvalidateData();
        chartInfo.EndUpdate();
    }

    public void Dispose(LightningChartUltimate chart)
    {
        chart.BeginUpdate();
        // Clears every 3D point-line series on the chart, not only this instance's.
        chart.View3D.PointLineSeries3D.Clear();
        _tPointLineSeries3D = null;
        chart.EndUpdate();
    }

    /// <summary>
    /// Returns a same-length copy with the first-batch offsets, divided by 1000, subtracted; chart
    /// X pairs with the y offset because of the axis swap. Unused slots are shifted as well.
    /// </summary>
    public SeriesPointCompactColored3D[] CopySeries()
    {
        var copy = new SeriesPointCompactColored3D[_tPointLineSeries3D.PointsCompactColored.Length];

        for (var i = 0; i < _tPointLineSeries3D.PointsCompactColored.Length; i++)
        {
            copy[i].X = _tPointLineSeries3D.PointsCompactColored[i].X - (float)_yOffset / 1000;
            copy[i].Y = _tPointLineSeries3D.PointsCompactColored[i].Y - (float)_zOffset / 1000;
            copy[i].Z = _tPointLineSeries3D.PointsCompactColored[i].Z - (float)_xOffset / 1000;
            copy[i].Color = _tPointLineSeries3D.PointsCompactColored[i].Color;
        }

        return copy;
    }

    public void StoreData()
    {
        // Converts all three axes back with ScaleFromCoarse, although height was written with
        // ScaleToCoarseUnits.
        StoredPoints = new SeriesPointCompactColored3D[_tPointLineSeries3D.PointsCompactColored.Length];
        for (var j = 0; j < _tPointLineSeries3D.PointsCompactColored.Length; j++)
        {
            StoredPoints[j].X = (float)_converter.ScaleFromCoarse(_tPointLineSeries3D.PointsCompactColored[j].X);
            StoredPoints[j].Y = (float)_converter.ScaleFromCoarse(_tPointLineSeries3D.PointsCompactColored[j].Y);
            StoredPoints[j].Z = (float)_converter.ScaleFromCoarse(_tPointLineSeries3D.PointsCompactColored[j].Z);
            StoredPoints[j].Color = _tPointLineSeries3D.PointsCompactColored[j].Color;
        }
    }

    /// <summary>
    /// Writes the stored points back with ScaleToCoarse into the current series, which must be at
    /// least as long as the stored array; clearing StoredPoints makes a second call do nothing.
    /// </summary>
    public void RestoreData()
    {
        if (StoredPoints == null)
            return;

        for (int i = 0; i < StoredPoints.Length; i++)
        {
            _tPointLineSeries3D.PointsCompactColored[i].X = (float)_converter.ScaleToCoarse(StoredPoints[i].X);
            _tPointLineSeries3D.PointsCompactColored[i].Y = (float)_converter.ScaleToCoarse(StoredPoints[i].Y);
            _tPointLineSeries3D.PointsCompactColored[i].Z = (float)_converter.ScaleToCoarse(StoredPoints[i].Z);
            _tPointLineSeries3D.PointsCompactColored[i].Color = StoredPoints[i].Color;
        }

        StoredPoints = null;
    }

    private class PointBatch
    {
        internal unsafe PointBatch(Point* points, int count, Header header,
            double baseZ, double baseX, 
            double scanOffset, double baseY, double xLimit, int pInterval)
        {
            Points = new List<Point>();
            // Keeps every pInterval-th point: count 10 with interval 4 keeps indices 0, 4 and 8.
            for (int i = 0; i < count; i += pInterval)
            {
                var tPoint = points[i];
                Points.Add(tPoint);
            }

            Header = header;
            this.baseZ = baseZ;
            this.baseX = baseX;
            this.scanOffset = scanOffset;
            this.baseY = baseY;
            this.xLimit = xLimit;
        }

        public IList<Point> Points { get; }
        public Header Header { get; }
        public readonly double xLimit;
        public double baseZ;
        public readonly double baseX;
        public readonly double scanOffset;
        public readonly double baseY;
    }

    /// <summary>
    /// Read when a series is created; setting it alone leaves an existing series unchanged.
    /// </summary>
    public int PixelSize
    {
        get => _pixelSize;
        set => _pixelSize = value;
    }

    public void SetPixelSize(int size, LightningChartUltimate chart)
    {
        PixelSize = size;

        var len = chart.View3D.PointLineSeries3D.Count;
        if (len <= 0)
            return;

        chart.View3D.PointLineSeries3D[0].PointStyle.Shape2D.Height = size;
        chart.View3D.PointLineSeries3D[0].PointStyle.Shape2D.Width = size;
        chart.FullRepaint();
    }
}
