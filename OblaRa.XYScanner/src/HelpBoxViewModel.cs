using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using OblaRa.XYScanner.View;

/// <summary>
/// View model of the help box.
/// </summary>
internal class HelpBoxViewModel : INotifyPropertyChanged
{
    #region Private fields 

    /// <summary>
    /// Help Box for Help dockview.
    /// </summary>
    private HelpBoxView _helpBoxView;

    /// <summary>
    /// Close Help Box command.
    /// </summary>
    private ICommand _closeCommand;

    #endregion

    #region Public events

    /// <summary>
    ///  Event that occurs when  a property is changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
    #region Public functions

    /// <summary>
    /// Initializes a new instance of the HelpBoxViewModel class
    /// </summary>
    public HelpBoxViewModel()
    {
        // The view is built once here with this model as its data context, so bindings in the help
        // box reach CloseCommand.
        View = new HelpBoxView
        {
            DataContext = this
        };
    }

    #region Properties

    /// <summary>
    /// Help Box View instance.
    /// </summary>
    public HelpBoxView View
    {
        get => _helpBoxView;
        set => _helpBoxView = value;
    }

    /// <summary>
    /// Close current Help Box.
    /// </summary>
    public ICommand CloseCommand
    {
        get => (CloseCommandBinding);

        set
        {
            // Raises PropertyChanged only when the command really changes, so bindings are not
            // refreshed needlessly.
            if (Equals(value, CloseCommandBinding)) return;
            CloseCommandBinding = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Command that closes the current Help Box.
    /// </summary>
    public ICommand CloseCommandBinding
    {
        get => _closeCommand;
        set => _closeCommand = value;
    }

    #endregion

    #endregion

    #region Private functions 

    /// <summary>
    /// Call the 'PropertyChanged' event of the specified property.
    /// </summary>
    /// <param name="propertyName"></param>
    protected virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null )
    {
        PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion
}
