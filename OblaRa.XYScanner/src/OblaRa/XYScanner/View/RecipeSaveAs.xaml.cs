/*
 * Backs a recipe Save As view. It exposes a fixed header through IView, puts focus on the
 * NewRecipeName box when created, and filters keystrokes typed into that box.
 */
using JalteVia.View;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for RecipeSaveAs.xaml
    /// </summary>
    public partial class RecipeSaveAs : UserControl, IView
    {
        public RecipeSaveAs()
        {
            InitializeComponent();
            NewRecipeName.Focus();
        }

        public string Header { get { return "Recipe Save As"; } }

        private bool _resizable;
        public bool Resizable { get { return _resizable; } set { _resizable = value; } }

        public event VisibilityChangedHandler VisibilityChanged;

        private void NewRecipeName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk must match the pattern in full: "a" or "7" passes, while "." is
            // marked handled and never reaches the box.
            Regex re = new Regex("^[a-zA-Z0-9-_]{1,}$", RegexOptions.IgnoreCase);

            if (!re.IsMatch(e.Text))
                e.Handled = true;
        }
    }
}
