/*
 * Shows the about box as an IView whose header comes from the AboutBox resource. Clicking the
 * version area builds a three-line text of camera, motor and height versions, puts it on the
 * clipboard and logs it with a localized prefix.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalteVia.View;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for AboutBoxView.xaml
    /// </summary>
    public partial class AboutBoxView : UserControl, IView
    {
        public AboutBoxView()
        {
            InitializeComponent();
        }

        public string Header => global::OblaRa.XYScanner.Properties.Resources.AboutBox;
        private bool _resizable;
        public bool Resizable
        {
            get => _resizable;
            set => _resizable = value;
        }

        public event VisibilityChangedHandler VisibilityChanged;

        private void CopyVersionClick(object sender, MouseButtonEventArgs e)
        {
            // The height line is not checked, so with camera and motor filled but height empty the
            // copied text ends in a bare newline.
            if (CameraVersion.Text == String.Empty ||
                MotorVersion.Text == String.Empty) return;
            try
            {
                string textToCopy = CameraVersion.Text + "\n" +
                                    MotorVersion.Text + "\n" +
                                    HeightVersion.Text;

                Clipboard.SetText(textToCopy);
                MessageService.LogInfo(Properties.Resources.CopyVersionToClipboard + ": " + textToCopy, "", null);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
