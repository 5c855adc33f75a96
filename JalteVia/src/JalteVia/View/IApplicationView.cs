/*
 * Declares what a main application window offers: write-only state, opacity and name, header and
 * footer sizing, showing and closing views, docking, tab management, separate windows, and message
 * boxes with a close-request event.
 */
using System.Windows;

namespace JalteVia.View
{
    public interface IApplicationView
    {
        ApplicationState State { set; }

        double Opacity { set; }

        double HeaderSize { get; set; }

        double FooterSize { get; set; }

        /// <summary>
        /// GridLength is the WPF layout type from System.Windows, so this contract depends on WPF.
        /// </summary>
        GridLength FooterGridLength { get; set; }

        string ApplicationName { set; }

        void Show();
        void Close();

        void Close(IView view);

        void Show(IView view);

        void ShowDock(IView view, Anchor anchor);

        void AddTab(IView view, string header);

        void RemoveTab(IView view);

        bool IsTabSelected(IView view);
        
        void ClearTabs();

        void SelectTab(IView view);

        void SelectPreviousTab();

        void EnableTab(IView tab, bool enable);

        void EnableAllTabs(bool enable);

        /// <summary>
        /// The optional arguments default to false, and owner defaults to null, so a caller can
        /// pass only the view and canClose.
        /// </summary>
        bool ShowIndependently(IView view, bool canClose, bool disableOthers = false, bool maximized = false, object owner = null);

        void SetFooter(IView view);

        void SetHeaderTopArea(IView view);

        FSMessageBoxResult ShowMessage(string message, string caption, FSMessageBoxOptions options = null);

        void ShowMessage(string message, string caption, FSMessageSeverity severity);

        bool GetConfirmation(string message, string caption, FSMessageSeverity severity);

        event CloseRequestHandler CloseRequested;
    }
}
