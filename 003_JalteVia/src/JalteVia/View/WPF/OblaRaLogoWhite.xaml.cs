namespace JalteVia.View.WPF
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public class OblaRaLogoWhite : UserControl, IComponentConnector
    {
        public OblaRaLogoWhite()
        {
            this.InitializeComponent();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri(ResourceLoader.GetString(9720), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.Oblara_logo_final_nega = (Canvas)target;
                return;
            }
            this._contentLoaded = true;
        }

        internal Canvas Oblara_logo_final_nega;

        private bool _contentLoaded;
    }
}
