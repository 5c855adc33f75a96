using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace JalteVia.View.WPF
{
    /// <summary>
    /// Represents an application window that consists of several subareas that can be employed for the UI of an application's main window
    /// as defined in the generic view model.
    /// </summary>
    public partial class ApplicationView : UserControl, IApplicationView
    {
        #region Const

        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_NOACTIVATE = 0x08000000;

        #endregion

        #region Fields

        private readonly Dictionary<IView, Window> childWindows = new Dictionary<IView, Window>();
        private readonly Window appWindow;
        private IView previousTab;
        private Dictionary<IView, TabItem> tabMapping;

        #endregion

        #region Native

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion

        #region Events

        public event CloseRequestHandler CloseRequested;

        #endregion

        #region Methods

        /// <summary>
        /// Create a new ApplicationView instance. </summary>
        /// <param name="width">Window's width.</param>
        /// <param name="height">Window's height.</param>
        public ApplicationView(double? width, double? height)
        {
            this.InitializeComponent();
            this.appWindow = new Window
            {
                Icon = BitmapFrame.Create(new Uri("pack://application:,,,/JalteVia.WPF;component/View/Icon/icon.ico", UriKind.RelativeOrAbsolute)),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };

            // A fixed size is applied only when both width and height are given. Min and Max are
            // set to the same value, which stops the user from resizing. Otherwise the window
            // starts maximized.
            if (width != null && height != null)
            {
                this.appWindow.Width = width.Value;
                this.appWindow.MinWidth = width.Value;
                this.appWindow.MaxWidth = width.Value;
                this.appWindow.Height = height.Value;
                this.appWindow.MinHeight = height.Value;
                this.appWindow.MaxHeight = height.Value;
            }
            else
            {
                // WindowState is set once the native handle exists, so the window appears
                // maximized rather than centred at its default size.
                this.appWindow.SourceInitialized += this.Window_SourceInitialized;
            }
            this.appWindow.Closing += this.CloseWindow;
        }

        /// <summary>
        /// Show the default window.
        /// </summary>
        public void Show()
        {
            this.appWindow.Dispatcher?.Invoke(() =>
            {
                this.appWindow.Content = this;
                this.appWindow.Show();
            });
        }

        /// <summary>
        /// Close the application.
        /// </summary>
        public void Close()
        {
            this.appWindow.Dispatcher?.Invoke(() =>
            {
                this.appWindow.Close();
            });
        }

        /// <summary>
        /// Set the current application name display in the UI. </summary>
        /// <param name="value">The new application's name.</param>
        public string ApplicationName
        {
            set
            {
                this.LabelApplicationName.Dispatcher?.Invoke(() =>
                {
                    this.LabelApplicationName.Content = value;
                });
                // An empty or null name still clears the label but keeps the previous window
                // title.
                if (this.appWindow != null && value != null && value != "")
                    this.appWindow.Dispatcher?.Invoke(() =>
                    {
                        this.appWindow.Title = value;
                    });
            }
        }

        /// <summary>
        /// Show the given view in the content area.
        /// </summary>
        public void Show(IView view)
        {
            // Views are placed directly into the WPF tree, so only UserControl implementations are
            // accepted.
            if (!(view is UserControl userControl))
            {
                throw new ArgumentException("Argument has to be a UserControl!");
            }

            this.GridContent.Dispatcher?.Invoke(() =>
            {
                // Views are added without removing earlier ones, so they stack up in GridContent
                // until RemoveTab empties the tabs or ClearTabs is called.
                this.GridContent.Children.Add(userControl);
            });
        }

        /// <summary>
        /// Show a secondary application window that is independent from the main application window.
        /// The secondary window provides abilities to disable the main application window. </summary>
        /// <param name="view">The view of the secondary window.</param>
        /// <param name="canClose">Determines whether the independent window can be closed by the FS.</param>
        /// <param name="disableOthers">Disable the interaction with the main window while the window that is shown independently is opened.</param>
        /// <param name="maximized">Start the independent window maximized or normal.</param>
        /// <returns>True to continue the application, false to close the application.</returns>
        public bool ShowIndependently(IView view, bool canClose, bool disableOthers = false, bool maximized = false, object owner = null)
        {
            Window window = new Window()
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = maximized ? WindowStartupLocation.Manual : WindowStartupLocation.CenterScreen,
                Title = view.Header,
                WindowState = maximized ? WindowState.Maximized : WindowState.Normal,
                Owner = (owner is UserControl owningControl) ? Window.GetWindow(owningControl) : (owner as Window) ?? null,
            };

            // Every child window gets the Loaded handler, which makes it activatable and
            // re-centres a maximized one.
            window.Loaded += this.Window_Loaded;
            if (!canClose)
            {
                // Makes the window impossible to close by the user; only Close(view) removes this
                // handler.
                window.Closing += this.OverrideCloseByUser;
            }
            return this.ShowWindow(window, view, disableOthers);
        }

        /// <summary>
        /// Show the application window docked </summary>
        /// <param name="view">The view that is docked.</param>
        /// <param name="anchor">The position of the window. It defines whether the main window gets smaller and the docked window is placed left or right or bottom to the main window.</param>
        public void ShowDock(IView view, Anchor anchor)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Add a tab to the tab control. </summary>
        /// <param name="header">The tab's header.</param>
        public void AddTab(IView view, string header)
        {
            if (!(view is UserControl userControl))
            {
                throw new ArgumentException("Argument has to be a UserControl!");
            }           

            // Lazily recreates the tab control and the mapping if they are missing, so AddTab
            // works before any other tab call.
            if (this._tabs == null)
            {
                this.Dispatcher?.Invoke(() =>
                {
                    this._tabs = new TabControl();
                });
            }
            if (this.tabMapping == null)
            {
                this.Dispatcher?.Invoke(() =>
                {
                    this.tabMapping = new Dictionary<IView, TabItem>();
                });
            }
            this.Dispatcher?.Invoke(() =>
            {
                TabItem tabItem = new TabItem
                {
                    Style = this.FindResource("NavigationTab") as System.Windows.Style,
                    Header = header,
                    Content = view,
                };
                this._tabs.Items.Add(tabItem);
                // A view that is added twice overwrites its mapping entry, while the first TabItem
                // and radio button remain in place.
                this.tabMapping[view] = tabItem;
                // Every tab has a matching radio button in the header strip, linked to it through
                // Tag = view. The two stay in step only as long as all changes go through these
                // methods.
                this.AddTabPageToTransitionPage(view, header);
            });
        }

        /// <summary>
        /// Remove a tab from the tab control. </summary>
        /// <param name="view">The tab's body.</param>
        public void RemoveTab(IView view)
        {
            // Doing nothing when there are no tabs yet means that removing from an empty view is
            // not an error; an unknown view still throws.
            if (this._tabs == null || this.tabMapping == null)
            {
                return;
            }
            this.Dispatcher?.Invoke(() =>
            {
                //check if tab view exist in mapping
                if (!tabMapping.TryGetValue(view, out TabItem tabItem))
                {
                    throw new KeyNotFoundException("Error while trying to remove tab: Tab corresponding to given view could not be found!");
                }
                this.RemoveTabPageFromTransitionPage(view);
                this._tabs.Items.Remove(tabItem);
                this.tabMapping.Remove(view);
            });
            // Once the last tab has been removed, the content area is emptied as well.
            if (this._tabs.Items.Count == 0)
            {
                this.GridContent.Dispatcher?.Invoke(() =>
                {
                    this.GridContent.Children.Clear();
                });
            }
        }

        /// <summary>
        /// This method checks if the given view is the selected tab, i.e. the view is loaded.
        /// </summary>
        /// <param name="view"> The tab's body.</param>
        public bool IsTabSelected(IView view)
        {
            bool result = false;
            TabItem viewTabItem = null;
            //check if body corresponds to an existing tab
            this.Dispatcher?.Invoke(() =>
            {
                // tabMapping is not checked for null here, so calling this before any AddTab will
                // fail.
                if (!this.tabMapping.TryGetValue(view, out viewTabItem))
                {
                    throw new KeyNotFoundException("Error while trying to retrieve if tab is selected: Tab corresponding to given view could not be found!");
                }
            });
            this._tabs.Dispatcher?.Invoke(() =>
            {
                // Reference comparison: SelectedItem holds the TabItem objects themselves, not the
                // views.
                result = object.Equals(this._tabs.SelectedItem, viewTabItem);
            });
            return result;
        }

        /// <summary>
        /// This method selects the previous Tab before the currently selected one.
        /// </summary>
        public void SelectPreviousTab()
        {
            // previousTab is only updated inside SelectTab itself, so this re-selects the tab that
            // was selected before the last SelectTab call. If none was recorded it is null, and the
            // lookup will throw.
            this.SelectTab(previousTab);
        }

        /// <summary>
        /// This method removes all tabs.
        /// </summary>
        public void ClearTabs()
        {
            this.Dispatcher?.Invoke(() =>
            {
                if (this._tabs != null && this.tabMapping != null)
                {
                    // The radio buttons are removed while the mapping is still filled, because the
                    // mapping is what lists the views to look for.
                    foreach (var kvp in this.tabMapping)
                    {
                        this.RemoveTabPageFromTransitionPage(kvp.Key);
                    }
                    this._tabs.Items.Clear();
                    this.tabMapping.Clear();
                }
            });
            this.GridContent.Dispatcher?.Invoke(() =>
            {
                this.GridContent.Children.Clear();
            });
        }

        /// <summary>
        /// Select a tab programmatically. </summary>
        /// <param name="view">The view of the tab that is to be selected.</param>
        public void SelectTab(IView view)
        {
            TabItem tabItem = null;
            this.Dispatcher?.Invoke(() =>
            {
                if (!this.tabMapping.TryGetValue(view, out tabItem))
                {
                    throw new KeyNotFoundException("Error while trying to select tab: Tab corresponding to given view could not be found!");
                }
            });
            this._tabs.Dispatcher?.Invoke(() =>
            {
                // Remembered for SelectPreviousTab.
                if (this._tabs.SelectedItem is TabItem currentItem && currentItem != tabItem)
                    this.previousTab = currentItem.Content as IView;
                this._tabs.SelectedItem = tabItem;
                // Keeps the radio button in the header in step. Checking it raises
                // TabPageSelection_Checked, which selects the same TabItem again without any harm.
                this.SelectTabPage(view);
            });
        }

        /// <summary>
        /// This method is used to disable or enable a tab dynamically. </summary>
        /// <param name="tab"> The view of the tab that is to be enabled/ disabled.</param>
        /// <param name="enable">Defines whether the tab is to be enable or disabled.</param>
        public void EnableTab(IView tab, bool enable)
        {
            TabItem tabItem = null;
            this.Dispatcher?.Invoke(() =>
            {
                if (!this.tabMapping.TryGetValue(tab, out tabItem))
                {
                    throw new KeyNotFoundException("Error while trying to enable tab: Tab corresponding to given view could not be found!");
                }
            });

            tabItem?.Dispatcher?.Invoke(() =>
            {
                // Only the TabItem is changed here, and the radio button follows in the next line.
                // EnableAllTabs, by contrast, changes only the radio buttons.
                if (tabItem != null)
                    tabItem.IsEnabled = enable;
                this.ChangeTabPageEnabled(tab, enable);
            });
        }

        /// <summary>
        /// Enables/disables all tabs at once. </summary>
        /// <param name="enable">Defines whether the tab is to be enable or disabled.</param>
        public void EnableAllTabs(bool enable)
        {
            this.Dispatcher?.Invoke(() =>
            {
                foreach (IView tab in this.tabMapping.Keys)
                    this.ChangeTabPageEnabled(tab, enable);
            });
        }

        /// <summary>
        /// This method sets the application footer. The footer is the lowest area that comprises a horizontal line by default.
        /// The footer consists of the subareas left, center and right; the height of the footer is defined by the highest subarea object.
        /// </summary>
        /// <param name="view">The body for the application's footer. By default, the applications footer consists of a horizontal line.</param>
        public void SetFooter(IView view)
        {
            if (!(view is UserControl footerViewUserControl))
            {
                throw new ArgumentException("Argument has to be a DockPanel!");
            }

            this.GridFooter.Dispatcher?.Invoke(() =>
            {
                this.GridFooter.Children.Clear();
                this.GridFooter.Children.Add(footerViewUserControl);
            });
        }

        public void SetHeaderTopArea(IView view)
        {
            if (!(view is UserControl horizontalLayout))
            {
                throw new ArgumentException("Argument has to be a DockPanel!");
            }
            this.GridTopRightArea.Dispatcher?.Invoke(() =>
            {
                this.GridTopRightArea.Children.Clear();
                this.GridTopRightArea.Children.Add(horizontalLayout);
            });
        }

        /// <summary>
        /// Sets the header size property.
        /// </summary>
        public double HeaderSize
        {
            get
            {
                // The loop runs at most once: it returns row 0 when there are any rows and throws
                // when there are none.
                foreach (RowDefinition _ in this.RootGrid.RowDefinitions)
                {
                    return this.RootGrid.RowDefinitions[0].Height.Value;
                }
                throw new InvalidOperationException("Calling the property HeaderSize without setting it first!");
            }
            set
            {
                if (this.RootGrid.RowDefinitions.Count > 0)
                {
                    // The header row is replaced with a star-sized row, so the value acts as a
                    // proportion against the star-sized content row, not as pixels. The replaced
                    // row loses its x:Name, so later changes to RowDefinitionTopArea do nothing.
                    this.RootGrid.RowDefinitions[0] = new RowDefinition { Height = new GridLength(value, GridUnitType.Star) };
                }
            }
        }

        /// <summary>
        /// Sets the footer size property.
        /// </summary>
        public double FooterSize
        {
            get
            {
                // Reading row 2 needs three rows, but this check only requires two.
                if (this.RootGrid.RowDefinitions.Count < 2)
                {
                    throw new InvalidOperationException("Calling the property FooterSize without setting it first!");
                }
                return this.RootGrid.RowDefinitions[2].Height.Value;
            }
            set
            {
                if (this.RootGrid.RowDefinitions.Count >= 2)
                {
                    // After this replacement, RowDefinitionBottomArea no longer points at the row
                    // in use, so FooterGridLength stops having any effect.
                    this.RootGrid.RowDefinitions[2] = new RowDefinition { Height = new GridLength(value, GridUnitType.Star) };
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="GridLength"/> that defines the footer's height.
        /// </summary>
        public GridLength FooterGridLength
        {
            get { return this.RowDefinitionBottomArea.Height; }
            set { this.RowDefinitionBottomArea.Height = value; }
        }

        /// <summary>
        /// Defines the value of the application state; this affects the appearance of the GUI.
        /// </summary>
        public ApplicationState State
        {
            set
            {
                switch (value)
                {
                    case ApplicationState.Normal:
                        {
                            // Mouse.OverrideCursor applies to the whole application and not only
                            // to this window.
                            Mouse.OverrideCursor = Cursors.Arrow;
                            break;
                        }
                    case ApplicationState.Busy:
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Displays the FSMessageBox.
        /// </summary>
        /// <param name="message">The message that is to be displayed.</param>
        /// <param name="caption">The caption of the message box.</param>
        /// <param name="options">The message box options.</param>
        public FSMessageBoxResult ShowMessage(string message, string caption, FSMessageBoxOptions options = null)
        {
            //set default options if none were provided
            if(options == null)
            {
                options = new FSMessageBoxOptions();
            }

            //create the messagebox
            FSMessageBox messageBoxView = new FSMessageBox(caption, message, options);
            // The message box is always modal, can be closed, and is owned by the given owner or
            // else by the main window. Its Result is read only after ShowDialog has returned.
            this.ShowIndependently(messageBoxView, true, true, false, (object)options.Owner ?? Application.Current.MainWindow);   //if no owner is specified use the application main window

            return messageBoxView.Result;
        }

        /// <summary>
        /// Displays a message to the user.
        /// </summary>
        /// <param name="message">The message that is to be displayed.</param>
        /// <param name="caption">The caption of the message box.</param>
        /// <param name="severity">The severity of the message.</param>
        public void ShowMessage(string message, string caption, FSMessageSeverity severity)
        {
            // A plain MessageBox with no owner, shown on the calling thread.
            MessageBox.Show(message, caption, MessageBoxButton.OK, FSMessageSeverityToMessageBoxImage(severity));
        }

        /// <summary>
        /// Create a confirmation message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="severity">The severity of the message.</param>
        /// <returns>A true value means that the user has clicked yes, and a false value stands for no.</returns>
        public bool GetConfirmation(string message, string caption, FSMessageSeverity severity)
        {
            // Any result other than Yes, such as closing the dialog, counts as no.
            if (MessageBox.Show(message, caption, MessageBoxButton.YesNo, this.FSMessageSeverityToMessageBoxImage(severity)) == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        public void Close(IView view)
        {
            this.Dispatcher?.Invoke(() =>
            {
                // Only windows registered through ShowWindow can be closed this way; an unknown
                // view is ignored.
                if (this.childWindows.TryGetValue(view, out Window window))
                {
                    // The cancel handler is detached first, otherwise a window shown with canClose
                    // = false would refuse this programmatic Close as well.
                    window.Closing -= this.OverrideCloseByUser;
                    window.Close();
                    _ = this.childWindows.Remove(view);
                }
            });
        }

        public double Opacity
        {
            set
            {
                // BeginInvoke makes this asynchronous, so the opacity may not yet be applied when
                // the setter returns.
                this.RootGrid.Dispatcher?.BeginInvoke((Action)delegate
                {
                    this.RootGrid.Opacity = value;
                });
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Helper method for overriding the user driven window closing. </summary>
        /// <param name="state">object to pass on.</param>
        /// <param name="data">Data to pass on.</param>
        private void OverrideCloseByUser(object state, CancelEventArgs data)
        {
            data.Cancel = true;
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            this.appWindow.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Closing of the main window is vetoed unless the CloseRequested handler returns true.
        /// With no handler attached, the close always goes ahead and the child windows are not
        /// closed here.
        /// </summary>
        private void CloseWindow(object sender, CancelEventArgs e)
        {
            if (this.CloseRequested != null)
            {
                bool closeConfirmed = this.CloseRequested();
                if (closeConfirmed)
                {
                    // Child windows are closed only after the close has been confirmed, so a
                    // refused close leaves them open.
                    this.CloseChildWindows();
                }
                e.Cancel = !closeConfirmed;
            }
        }

        private void Window_Loaded(object state, RoutedEventArgs data)
        {
            Window window = (Window)state;

            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            // Clears the no-activate extended style bit on the child window so that it can take
            // focus and activation when shown; every other style bit is written back unchanged.
            _ = SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) & ~WS_EX_NOACTIVATE);

            // A window created with maximized = true is put back to Normal here and then placed by
            // hand on the primary screen. Because ShowIndependently uses
            // WindowStartupLocation.Manual in that case, nothing else positions it.
            if (window.WindowState == WindowState.Maximized)
            {
                window.WindowState = WindowState.Normal;

                // Get the correct monitor dimensions.
                System.Drawing.Rectangle sizeMonitor = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                System.Drawing.Rectangle areaMonitor = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

                // Shifts the window sideways by the difference between the primary screen's bounds
                // and its working area, taking a docked taskbar into account. Example: bounds 1920
                // wide with a 1880-wide working area and WorkArea.Left 40 gives xCorrect = 40.
                int xCorrect = SystemParameters.WorkArea.Left > 0 ? sizeMonitor.Width - areaMonitor.Width
                               : SystemParameters.WorkArea.Right > 0 ? areaMonitor.Width - sizeMonitor.Width
                               // If the dimensions are already OK, we don’t need to reset our coordinates.
                               : 0;
                // Same correction on the vertical axis. Example: bounds 1080 high with a 1040-high
                // working area and WorkArea.Top 40 gives yCorrect = 40.
                int yCorrect = SystemParameters.WorkArea.Top > 0 ? sizeMonitor.Height - areaMonitor.Height
                               : SystemParameters.WorkArea.Bottom > 0 ? areaMonitor.Height - sizeMonitor.Height
                               // If the dimensions are already OK, we don’t need to reset our coordinates.
                               : 0;

                // Centres the window on the primary screen and then adds the correction. If Width
                // was never set explicitly (for example with SizeToContent), window.Width is NaN,
                // and so is the result.
                window.Left = (SystemParameters.PrimaryScreenWidth / 2) - (window.Width / 2) + xCorrect;
                window.Top = (SystemParameters.PrimaryScreenHeight / 2) - (window.Height / 2) + yCorrect;
            }
        }

        /// <summary>
        /// Helper method for displaying an independent child window.</summary>
        /// <param name="window">Window to show.</param>
        /// <param name="view">Corresponding view for given window.</param>
        /// <param name="disableOthers">Determines whether other windows are disabled while displaying the current one.</param>
        private bool ShowWindow(Window window, IView view, bool disableOthers)
        {
            if (!(view is UserControl))
                throw new ArgumentException("View has to be a UserControl!");

            // Runs on the UI thread. If the Dispatcher is null, nothing is shown and false is
            // returned, which callers read as "close the application".
            return this.Dispatcher?.Invoke(() =>
            {
                window.ResizeMode = view.Resizable ? ResizeMode.CanResize : ResizeMode.NoResize;
                // Registers the window under its view so that Close(view) and CloseChildWindows
                // can find it later. Showing the same view again replaces the earlier entry.
                this.childWindows[view] = window;
                if (disableOthers)
                {
                    // ShowDialog blocks until the window closes and disables the other windows of
                    // the application. A DialogResult of false or null both map to false.
                    return window.ShowDialog() == true;
                }
                window.Show();
                return true;
            }) ?? false;
        }


        //Helper method to interconvert FSMessageSeverity and MessageBoxImage enums.
        private MessageBoxImage FSMessageSeverityToMessageBoxImage(FSMessageSeverity severity)
        {
            switch (severity)
            {
                case FSMessageSeverity.Information:
                    return MessageBoxImage.Information;
                case FSMessageSeverity.Warning:
                    return MessageBoxImage.Warning;
                case FSMessageSeverity.Error:
                    return MessageBoxImage.Error;
                // Severities that are not mapped get no icon.
                default:
                    return MessageBoxImage.None;
            }
        }

        /// <summary>
        /// This method closes all child windows.
        /// </summary>
        private void CloseChildWindows()
        {
            // Called only from the Closing handler of the main window, so child windows that
            // refuse to close stay registered.
            foreach (Window window in this.childWindows.Values)
            {
                window.Close();
            }
        }

        private void AddTabPageToTransitionPage(IView view, string header)
        {
            System.Windows.Controls.RadioButton tabPageSelection = new System.Windows.Controls.RadioButton
            {
                Content = header,
                Tag = view,
                Style = this.FindResource("TransitionPageRadioButton") as System.Windows.Style
            };
            tabPageSelection.Checked += this.TabPageSelection_Checked;
            _ = this.StackPanelTabPages.Children.Add(tabPageSelection);
        }

        private void RemoveTabPageFromTransitionPage(IView view)
        {
            System.Windows.Controls.RadioButton tabPageToRemove = null;
            foreach (System.Windows.Controls.RadioButton tabPage in this.StackPanelTabPages.Children)
            {
                // Reference comparison of Tag against the view.
                if (tabPage.Tag == view)
                {
                    tabPageToRemove = tabPage;
                    break;
                }
            }

            if (tabPageToRemove != null)
            {
                tabPageToRemove.Checked -= this.TabPageSelection_Checked;
                this.StackPanelTabPages.Children.Remove(tabPageToRemove);
            }
        }

        private void SelectTabPage(IView view)
        {
            foreach (System.Windows.Controls.RadioButton tabPage in this.StackPanelTabPages.Children)
            {
                if (tabPage.Tag == view)
                {
                    tabPage.IsChecked = true;
                    break;
                }
            }
        }

        private void ChangeTabPageEnabled(IView view, bool enable)
        {
            foreach (System.Windows.Controls.RadioButton tabPage in this.StackPanelTabPages.Children)
            {
                if (tabPage.Tag == view)
                {
                    tabPage.IsEnabled = enable;
                    break;
                }
            }
        }

        private void TabPageSelection_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton radioButton = sender as System.Windows.Controls.RadioButton;
            if (radioButton == null)
                return;
            // A button whose Tag is null would throw in ContainsKey before the null check below is
            // ever reached.
            if (!this.tabMapping.ContainsKey((IView)radioButton.Tag))
                return;

            if (radioButton.Tag != null)
                this.tabMapping[(IView)radioButton.Tag].IsSelected = true;
        }

        #endregion
    }
}
