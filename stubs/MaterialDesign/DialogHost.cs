// Stand-in for MaterialDesignThemes.Wpf.DialogHost, its event args and Card (the dialog and card
// library the views use): only what the program sets or calls. Plain: the host shows its Content, and while
// IsOpen is true its DialogContent in a popup centred over it. OpenDialogCommand and
// CloseDialogCommand, routed to the host, set IsOpen; opening raises DialogOpened, closing raises
// DialogClosing. The popup is a window of its own, so the dialog stays usable when the page around
// the host is disabled while it is open (RecipeViewModel.DisableGridRoot).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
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
        public static readonly RoutedCommand OpenDialogCommand = new RoutedCommand();

        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost));

        public DialogHost()
        {
            CommandBindings.Add(new CommandBinding(OpenDialogCommand, (s, e) => IsOpen = true));
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => IsOpen = false));
            Template = CreateTemplate();
        }

        public event DialogOpenedEventHandler DialogOpened;

        public event DialogClosingEventHandler DialogClosing;

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (DialogHost)d;
            if ((bool)e.NewValue)
            {
                host.DialogOpened?.Invoke(host, new DialogOpenedEventArgs());
            }
            else
            {
                host.DialogClosing?.Invoke(host, new DialogClosingEventArgs());
            }
        }

        // A Grid holding the Content and a popup (open while IsOpen) with the DialogContent in a
        // bordered panel.
        private static ControlTemplate CreateTemplate()
        {
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));

            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(DialogContentProperty));

            var panel = new FrameworkElementFactory(typeof(Border));
            panel.SetValue(Border.BackgroundProperty, SystemColors.WindowBrush);
            panel.SetValue(Border.BorderBrushProperty, SystemColors.ActiveBorderBrush);
            panel.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            panel.SetValue(Border.PaddingProperty, new Thickness(8));
            panel.AppendChild(dialog);

            var popup = new FrameworkElementFactory(typeof(Popup));
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Center);
            popup.SetValue(Popup.StaysOpenProperty, true);
            popup.SetValue(Popup.IsOpenProperty, new TemplateBindingExtension(IsOpenProperty));
            popup.AppendChild(panel);

            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(content);
            grid.AppendChild(popup);

            return new ControlTemplate(typeof(DialogHost)) { VisualTree = grid };
        }
    }

    public class Card : ContentControl
    {
    }
}
