/*
 * Wraps a BitmapView whose DataContext is this view model and loads bitmap files into it on
 * request. The view's chart is set up once, before the first bitmap is loaded.
 */
using JalteVia.View;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

class BitmapViewModel : ViewModelBase
{
    private BitmapView _bitmapView;
    private bool _chartloaded = false;

    public BitmapView View
    {
        get
        {
            return _bitmapView;
        }
        set
        {
            _bitmapView = value;
        }
    }
    public BitmapViewModel()
    {
        View = new BitmapView()
        {
            DataContext = this
        };
    }

    public void ShowBitmap(string path)
    {
        // Chart creation runs only on the first call, and later calls reuse that chart.
        if (!_chartloaded)
        {
            View.CreateChart();
            _chartloaded = true;
        }
        View.LoadBitmap(path);

    }

}
