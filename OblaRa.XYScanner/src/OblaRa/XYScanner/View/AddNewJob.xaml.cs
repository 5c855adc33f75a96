/*
 * Hosts the new-job form as an IView, puts keyboard focus on the job name box as soon as it is
 * built, and filters typed text down to letters and digits.
 */
using JalteVia.View;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for AddNewJob.xaml
    /// </summary>
    public partial class AddNewJob : UserControl, IView
    {
        public AddNewJob()
        {
            InitializeComponent();
            Jobname.Focus();
        }

        public string Header => global::OblaRa.XYScanner.Properties.Resources.AddNewJob;
        private bool _resizable;
        public bool Resizable
        {
            get => _resizable;
            set => _resizable = value;
        }
        public event VisibilityChangedHandler VisibilityChanged;

        /// <summary>
        /// Marking the input handled drops it: typing "J" or "7" passes, while "-" or "_" matches
        /// the class and is rejected.
        /// </summary>
        private void TxtOnPreviewTextInput(object sender, TextCompositionEventArgs e)
            => e.Handled = new Regex("[^0-9a-zA-Z]+", RegexOptions.IgnoreCase).IsMatch(e.Text);
    }
}
