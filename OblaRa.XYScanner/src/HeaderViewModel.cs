/*
 * Exposes commands that a header view binds to for opening the about and help screens. The
 * constructor builds the header view with this object as its data context, so its bindings resolve
 * to the command properties here. Each command is created on first read and cached in a field.
 * Showing a screen takes a view model from AppServices, wraps it in a new view, gives it a close
 * command tied to that view instance, and hands the view to the engine's application view to
 * display.
 */
using System.Windows;
using System.Windows.Input;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using JalteVia.Model;

internal class HeaderViewModel
{
    /// <summary>
    /// Engine whose ApplicationView displays and closes the about and help screens.
    /// </summary>
    readonly ApplicationEngine _E;
    RelayCommand _aboutBoxCloseCommand, _aboutButtonCommand;
    ICommand _helpBoxCloseCommand, _helpButtonCommand;
    HeaderView _headerView;
    internal HeaderViewModel(ApplicationEngine e)
    {
        _E = e;
        Header = new HeaderView { DataContext = this };
    }

    public HeaderView Header
    {
        get { return _headerView; }
        set { _headerView = value; }
    }

    public ICommand ShowAboutScreenCommand
    {
        get
        {
            // Created on first access and reused afterwards; its can-execute check always returns
            // true.
            return _aboutButtonCommand ?? (this._aboutButtonCommand = new RelayCommand(this.OnShowAboutScreen, (object e) => true));
        }
    }

    public ICommand ShowHelpScreenCommand
    {
        get
        {
            return _helpButtonCommand ?? (this._helpButtonCommand = new RelayCommand(this.OnShowHelpScreen, (object e) => true));
        }
    }

    public ICommand AboutBoxCloseCommand
    {
        get
        {
            return _aboutBoxCloseCommand ?? (this._aboutBoxCloseCommand = new RelayCommand(this.OnAboutBoxClose, (object e) => true));
        }
    }

    public ICommand HelpBoxCloseCommand
    {
        get
        {
            return _helpBoxCloseCommand ?? (this._helpBoxCloseCommand = new RelayCommand(this.OnHelpBoxClose, (object e) => true));
        }
    }

    public void ShowAboutBox()
    {
        AboutViewModel about = AppServices.Theme;
        var aboutScreen = new AboutBoxView { DataContext = about };
        about.CloseCommand = AboutBoxCloseCommand;
        // Captures this screen instance so the close command closes the same view that
        // ShowIndependently opens below.
        about.CloseCommand = new RelayCommand(e => _E.ApplicationView.Close(aboutScreen), (object e) => true);
        _E.ApplicationView.ShowIndependently(aboutScreen, true, true, false, null);
    }

    public void ShowHelpBox()
    {
        HelpBoxViewModel help = AppServices.HelpBox;
        var helpScreen = new HelpBoxView { DataContext = help };
        help.CloseCommand = HelpBoxCloseCommand;
        help.CloseCommand = new RelayCommand(e => _E.ApplicationView.Close(helpScreen), (object e) => true);
        _E.ApplicationView.ShowIndependently(helpScreen, true, true, false, null);
    }

    private void OnShowAboutScreen(object e)
    {
        ShowAboutBox();
    }

    private void OnShowHelpScreen(object e)
    {
        ShowHelpBox();
    }

    private void OnAboutBoxClose(object e)
    {
        ShowAboutBox();
    }

    private void OnHelpBoxClose(object e)
    {
        ShowHelpBox();
    }
}
