/*
 * Holds a working copy of six Z compensation values taken from a HeadParameters object, so the
 * dialog can edit them without touching the source. The constructor copies the values in through
 * the property setters. OK writes all six back to the same HeadParameters object and then raises
 * Completed. Cancel writes nothing and raises Cancelled.
 */
using OblaRa.Pilot.Recipe;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

/// <summary>
/// Dialog model for editing Z compensation values; it copies them from the head parameters and
/// writes them back on OK.
/// </summary>
class ZCompensationViewModel : INotifyPropertyChanged
{
    #region Fields
    /// <summary>
    /// Raised on OK, after the edited values were written back to the head parameters.
    /// </summary>
    public event JalteVia.ViewModel.CompletedHandler Completed;
    /// <summary>
    /// Raised on Cancel; the head parameters still hold their values from before the dialog, since
    /// nothing is written back.
    /// </summary>
    public event JalteVia.ViewModel.CompletedHandler Cancelled;
    private ICommand _okCommand;
    private ICommand _cancelCommand;
    /// <summary>
    /// These fields hold the edits until OK; the bound properties read and write them.
    /// </summary>
    private double _XDarkToBrightMul;
    private double _YDarkToBrightMul;
    private double _YBrightToDarkMul;
    private double _XBrightToDarkMul;
    private bool _interpolate;
    private double _threshold;
    /// <summary>
    /// The caller's object, not a copy; OK changes it in place, so the caller sees the new values
    /// after Completed.
    /// </summary>
    private readonly HeadParameters _parameters;
    #endregion

    /// <summary>
    /// These setters have no equality check, so every assignment raises PropertyChanged, even with
    /// an unchanged value.
    /// </summary>
    public double Threshold
    {
        get { return _threshold; }
        set
        {
            _threshold = value;
            OnPropertyChanged();
        }
    }

    public double XBrightToDarkMul
    {
        get { return _XBrightToDarkMul; }
        set
        {
            _XBrightToDarkMul = value;
            OnPropertyChanged();
        }
    }

    public double XDarkToBrightMul
    {
        get { return _XDarkToBrightMul; }
        set
        {
            _XDarkToBrightMul = value;
            OnPropertyChanged();
        }
    }

    public double YDarkToBrightMul
    {
        get { return _YDarkToBrightMul; }
        set
        {
            _YDarkToBrightMul = value;
            OnPropertyChanged();
        }
    }

    public double YBrightToDarkMul
    {
        get { return _YBrightToDarkMul; }
        set
        {
            _YBrightToDarkMul = value;
            OnPropertyChanged();
        }
    }

    public bool Interpolate
    {
        get
        {
            return _interpolate;
        }
        set
        {
            _interpolate = value;
            OnPropertyChanged();
        }
    }

    private System.Collections.ObjectModel.ObservableCollection<string> textLines = new System.Collections.ObjectModel.ObservableCollection<string>();


    #region Constructor
    /// <summary>
    /// The parameters must not be null, since ZCompensation is read from them right away;
    /// PropertyChanged raised here has no subscribers yet.
    /// </summary>
    public ZCompensationViewModel(HeadParameters parameters)
    {
        _parameters = parameters;
        Threshold = parameters.ZCompensation.Threshold;
        Interpolate = parameters.ZCompensation.Interpolate;
        XBrightToDarkMul = parameters.ZCompensation.XBrightToDarkMul;
        XDarkToBrightMul = parameters.ZCompensation.XDarkToBrightMul;
        YBrightToDarkMul = parameters.ZCompensation.YBrightToDarkMul;
        YDarkToBrightMul = parameters.ZCompensation.YDarkToBrightMul;
    }
    #endregion

    #region Read-Only Properties
    public ICommand OkCommand
    {
        get
        {
            // Created on first read; CanOK always returns true, so OK is always enabled.
            return _okCommand ?? (_okCommand = new OblaRa.XYScanner.ViewModel.RelayCommand(p => this.OnOKCommand(p), p => this.CanOK(p)));
        }
    }

    public ICommand CancelCommand
    {
        get
        {
            return _cancelCommand ?? (_cancelCommand = new OblaRa.XYScanner.ViewModel.RelayCommand(p => this.OnCancelCommand(p), p => this.CanCancel(p)));
        }
    }
    #endregion

    #region Command Methods
    /// <summary>
    /// Only raises the event; the write-back is in OnOKCommand, so calling this alone would close
    /// without saving.
    /// </summary>
    private void FireOkEvent()
    {
        Completed?.Invoke();
    }

    private void FireCancelCompletedEvent()
    {
        Cancelled?.Invoke();
    }

    private void OnOKCommand(object parameter)
    {
        // The edits go back to the head parameters before the dialog is closed.
        _parameters.ZCompensation.Threshold = Threshold;
        _parameters.ZCompensation.Interpolate = Interpolate;
        _parameters.ZCompensation.XBrightToDarkMul = XBrightToDarkMul;
        _parameters.ZCompensation.XDarkToBrightMul = XDarkToBrightMul;
        _parameters.ZCompensation.YBrightToDarkMul = YBrightToDarkMul;
        _parameters.ZCompensation.YDarkToBrightMul = YDarkToBrightMul;
        FireOkEvent();
    }

    /// <summary>
    /// Nothing is copied back, so edits made in the dialog stay only in this view model.
    /// </summary>
    private void OnCancelCommand(object parameter)
    {
        FireCancelCompletedEvent();
    }
    #endregion

    #region CanExecute
    private bool CanOK(object parameter)
    {
        return true;
    }


    /// <summary>
    /// Always true, so Cancel is never disabled.
    /// </summary>
    private bool CanCancel(object parameter)
    {
        return true;
    }
    #endregion

    #region Property Changed Event
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName supplies the name of the setter's property automatically.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

}
