/*
 * Holds the choices of a tool-selection dialog: a fixed list of tool types with a selected entry,
 * plus a tool name typed by the user. OK and Cancel both raise Completed, and the caller tells
 * them apart by ToolName, which Cancel empties.
 */
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

class ToolSelectionViewModel : INotifyPropertyChanged
{
    public event CompletedHandler Completed;
    public ObservableCollection<string> ToolTypes { get; }
     = new ObservableCollection<string>()
            {
            "Veeco",
            "FormFactor",
            "SRT",
            "Rudolph",
            "Accretech"
            };
    /// <summary>
    /// Has no change notification, so values set in code are not pushed to a bound view; the
    /// default is the first list entry.
    /// </summary>
    public string SelectedToolType { get; set; } = "Veeco"; 

    public ToolSelectionViewModel()
    {
    }

    private string _toolName;
    public string ToolName
    {
        get { return _toolName; } 
        set { _toolName = value; 
            RaisePropertyChanged(); }
    }
    private ICommand _okCommand;
    public ICommand OkCommand
    {
        get
        {
            if (_okCommand == null)
            {
                _okCommand = new RelayCommand(OkMethod, CanOkMethod);
            }
            return _okCommand;
        }
    }
    private ICommand _cancelCommand;
    public ICommand CancelCommand
    {
        get
        {
            if (_cancelCommand == null)
            {
                _cancelCommand = new RelayCommand(CancelMethod, CanCancelMethod);
            }
            return _cancelCommand;
        }
    }
    private void OkMethod(object parameter)
    {
        Completed?.Invoke();
    }
    private bool CanOkMethod(object parameter)
    {
        // OK stays disabled until a non-empty name is entered.
        return !string.IsNullOrEmpty(ToolName);
    }
    private void CancelMethod(object parameter)
    {
        // Clears the backing field directly, so no PropertyChanged is raised and a bound view
        // keeps showing the old text.
        _toolName = "";
        Completed?.Invoke();
    }
    private bool CanCancelMethod(object parameter) => true;
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void RaisePropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
