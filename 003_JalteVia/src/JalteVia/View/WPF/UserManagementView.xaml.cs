namespace JalteVia.View.WPF
{
    using JalteVia.ViewModel;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;

    public class UserManagementView : UserControl, IView, IComponentConnector
    {
        private bool resizable;

        public event VisibilityChangedHandler VisibilityChanged;

        public event SelectUser SelectUserEvent;

        public string Header
        {
            get
            {
                return ResourceLoader.GetString(10111);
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

        public UserManagementView()
        {
            this.InitializeComponent();
        }

        private void ListUserItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
            {
                return;
            }
            UserManagementViewModel.User addedItem = (UserManagementViewModel.User)e.AddedItems[0];
            if (this.SelectUserEvent == null)
            {
                return;
            }
            this.SelectUserEvent(addedItem);
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri(ResourceLoader.GetString(9999), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.ListUserItems = (ListView)target;
                this.ListUserItems.SelectionChanged += (SelectionChangedEventHandler)ListUserItems_SelectionChanged;
            }
            else
            {
                this._contentLoaded = true;
            }
        }

        internal ListView ListUserItems;

        private bool _contentLoaded;
    }
}
