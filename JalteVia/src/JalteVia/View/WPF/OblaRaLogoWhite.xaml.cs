namespace JalteVia.View.WPF
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public partial class OblaRaLogoWhite : UserControl, IComponentConnector
    {
        public OblaRaLogoWhite()
        {
            this.InitializeComponent();
        }
    }
}
