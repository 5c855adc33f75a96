namespace JalteVia.View.WPF
{
    using JalteVia.ViewModel;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public partial class FSMessageBox : UserControl, IView, INotifyPropertyChanged, IComponentConnector
    {
        private readonly string header;
        private readonly string message;
        private readonly string ok;
        private readonly string no;
        private readonly string cancel;
        private readonly FSMessageBoxOptions options;
        private FSMessageBoxResult result;
        private readonly bool okDefault;
        private readonly bool noDefault;
        private readonly bool cancelDefault;
        private bool resizable;

        public event VisibilityChangedHandler VisibilityChanged;

        internal event CompletedHandler Completed;

        public string Header
        {
            get
            {
                return this.header;
            }
        }

        public string Message
        {
            get
            {
                return this.message;
            }
        }

        public string Ok
        {
            get
            {
                return this.ok;
            }
        }

        public string No
        {
            get
            {
                return this.no;
            }
        }

        public string Cancel
        {
            get
            {
                return this.cancel;
            }
        }

        public FSMessageBoxOptions Options
        {
            get
            {
                return this.options;
            }
        }

        public FSMessageBoxResult Result
        {
            get
            {
                return this.result;
            }
            set
            {
                this.result = value;
            }
        }

        public bool IsNoVisible
        {
            get
            {
                return !string.IsNullOrEmpty(this.No);
            }
        }

        public bool IsCancelVisible
        {
            get
            {
                return !string.IsNullOrEmpty(this.Cancel);
            }
        }

        public bool OkDefault
        {
            get
            {
                return this.okDefault;
            }
        }

        public bool NoDefault
        {
            get
            {
                return this.noDefault;
            }
        }

        public bool CancelDefault
        {
            get
            {
                return this.cancelDefault;
            }
        }

        public bool Resizable
        {
            get
            {
                return this.resizable;
            }
            set
            {
                this.resizable = value;
            }
        }

        public FSMessageBox(string caption, string message, FSMessageBoxOptions options)
        {
            this.header = caption;
            this.message = message;
            this.options = options;
            this.Result = FSMessageBoxResult.None;
            switch (this.Options.Style)
            {
                case FSMessageBoxStyle.OkCancel:
                    this.ok = ResourceLoader.GetString(9656);
                    this.cancel = ResourceLoader.GetString(9655);
                    break;
                case FSMessageBoxStyle.YesNo:
                    this.ok = ResourceLoader.GetString(9806);
                    this.no = ResourceLoader.GetString(9802);
                    break;
                case FSMessageBoxStyle.YesNoCancel:
                    this.ok = ResourceLoader.GetString(9806);
                    this.no = ResourceLoader.GetString(9802);
                    this.cancel = ResourceLoader.GetString(9655);
                    break;
                default:
                    this.ok = ResourceLoader.GetString(9656);
                    break;
            }
            switch (this.Options.Default)
            {
                case FSMessageBoxDefaultButton.Ok:
                default:
                    this.okDefault = true;
                    this.noDefault = false;
                    this.cancelDefault = false;
                    break;
                case FSMessageBoxDefaultButton.No:
                    this.okDefault = false;
                    this.noDefault = true;
                    this.cancelDefault = false;
                    break;
                case FSMessageBoxDefaultButton.Cancel:
                    this.okDefault = false;
                    this.noDefault = false;
                    this.cancelDefault = true;
                    break;
            }
            this.DataContext = this;
            this.InitializeComponent();
        }

        public ImageSource NotificationIcon
        {
            get
            {
                string bitmap = "";
                switch (this.Options.Bitmap)
                {
                    case FSMessageBoxBitmap.Error:
                        bitmap = ResourceLoader.GetString(9801);
                        break;
                    case FSMessageBoxBitmap.Warning:
                        bitmap = ResourceLoader.GetString(9795);
                        break;
                    case FSMessageBoxBitmap.Information:
                        bitmap = ResourceLoader.GetString(9819);
                        break;
                    case FSMessageBoxBitmap.Question:
                        bitmap = ResourceLoader.GetString(9839);
                        break;
                }
                if (string.IsNullOrEmpty(bitmap))
                {
                    return null;
                }
                return new BitmapImage(new Uri(ResourceLoader.GetString(9828) + bitmap + ResourceLoader.GetString(9764), UriKind.Absolute));
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = this.IsNoVisible ? FSMessageBoxResult.Yes : FSMessageBoxResult.Ok;
            ((Window)this.Parent).DialogResult = new bool?(true);
            if (this.Completed == null)
            {
                return;
            }
            this.Completed();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = FSMessageBoxResult.No;
            ((Window)this.Parent).DialogResult = new bool?(false);
            if (this.Completed == null)
            {
                return;
            }
            this.Completed();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = FSMessageBoxResult.Cancel;
            ((Window)this.Parent).DialogResult = new bool?(false);
            if (this.Completed == null)
            {
                return;
            }
            this.Completed();
        }

        private void RootGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Options.Bitmap == FSMessageBoxBitmap.Default)
            {
                switch (this.Options.Severity)
                {
                    case FSMessageSeverity.Error:
                        this.Options.Bitmap = FSMessageBoxBitmap.Error;
                        break;
                    case FSMessageSeverity.Warning:
                        this.Options.Bitmap = FSMessageBoxBitmap.Warning;
                        break;
                    default:
                        this.Options.Bitmap = FSMessageBoxBitmap.Information;
                        break;
                }
            }
            this.OnPropertyChanged(ResourceLoader.GetString(9761));
            this.OnPropertyChanged(ResourceLoader.GetString(9785));
            this.OnPropertyChanged(ResourceLoader.GetString(9780));
            this.OnPropertyChanged(ResourceLoader.GetString(9779));
            this.OnPropertyChanged(ResourceLoader.GetString(9930));
            this.OnPropertyChanged(ResourceLoader.GetString(9950));
            this.OnPropertyChanged(ResourceLoader.GetString(9966));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (this.PropertyChanged == null)
            {
                return;
            }
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
