using System.Windows;
using JalteVia.View;

/// <summary>
/// Shows messages through the framework's application view (the content of the shell window),
/// on the UI thread, so callers on worker threads may use it too; before the shell is shown,
/// in a window of their own.
/// </summary>
internal static class MessageService
{
    public static FSMessageBoxResult Show(string message, string caption, FSMessageBoxOptions options)
    {
        return Application.Current.Dispatcher.Invoke(() =>
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.Content is IApplicationView view)
                    return view.ShowMessage(message, caption, options);
            }
            // No shell window yet: the framework's message box, shown without an owner.
            var messageBox = new JalteVia.View.WPF.FSMessageBox(caption, message, options ?? new FSMessageBoxOptions());
            new Window
            {
                Content = messageBox,
                Title = caption,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            }.ShowDialog();
            return messageBox.Result;
        });
    }

    public static FSMessageBoxResult ShowMessage(string message, string caption, FSMessageBoxOptions options)
    {
        return Show(message, caption, options);
    }

    public static FSMessageBoxResult ShowMessageBox(string message, string caption, FSMessageBoxOptions options)
    {
        return Show(message, caption, options);
    }

    public static FSMessageBoxResult ThreadError(string message, string caption, FSMessageBoxOptions options)
    {
        return Show(message, caption, options);
    }

    /// <summary>
    /// Writes the message to the log before showing it.
    /// </summary>
    public static FSMessageBoxResult LogInfo(string message, string caption, FSMessageBoxOptions options)
    {
        AppServices.Logger.Info(message);
        return Show(message, caption, options);
    }
}
