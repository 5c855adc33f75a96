/*
 * Backs a recipe selection view that supplies its IView header and resizable flag, and puts
 * keyboard focus on the OK button once the XAML is initialized.
 */
using JalteVia.View;
using System.Windows;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for RecipeSelectView.xaml
    /// </summary>
    public partial class RecipeSelectView : UserControl, IView
    {
        public RecipeSelectView()
        {
            InitializeComponent();
            okButton.Focus();
        }

        public string Header { get { return "Select Recipe"; } }

        private bool _resizable;
        public bool Resizable { get { return _resizable; } set { _resizable = value; } }

        public event VisibilityChangedHandler VisibilityChanged;
    }
}
