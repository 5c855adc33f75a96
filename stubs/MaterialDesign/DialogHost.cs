// Stand-in for MaterialDesignThemes.Wpf.DialogHost, its event args and Card (the dialog and card
// library the views use): only what 008 sets or calls. Plain: CloseDialogCommand raises
// DialogClosing on the host it reaches.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogOpenedEventArgs : RoutedEventArgs
    {
    }

    public class DialogClosingEventArgs : RoutedEventArgs
    {
    }

    public class DialogHost : ContentControl
    {
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        public DialogHost()
        {
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => DialogClosing?.Invoke(this, new DialogClosingEventArgs())));
        }

        public event DialogOpenedEventHandler DialogOpened;

        public event DialogClosingEventHandler DialogClosing;
    }

    public class Card : ContentControl
    {
    }
}
