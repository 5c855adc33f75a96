/*
 * Code-behind for the user editor; it copies the password box's text to the view model by hand,
 * because PasswordBox offers no bindable password.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalteVia.View.WPF
{
    /// <summary>
    /// Edits one user: name, password and access level (UserEditViewModel).
    /// </summary>
    public partial class UserView : UserControl, IView
    {
        public event VisibilityChangedHandler VisibilityChanged;

        public string Header => "User";

        public bool Resizable { get; set; }

        public UserView()
        {
            this.InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Without a UserEditViewModel as data context, the change is dropped.
            if (this.DataContext is UserEditViewModel viewModel)
                viewModel.Password = ((PasswordBox)sender).Password;
        }
    }
}
