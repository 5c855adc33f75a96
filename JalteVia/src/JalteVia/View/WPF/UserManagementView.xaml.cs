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

    public partial class UserManagementView : UserControl, IView, IComponentConnector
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
    }
}
