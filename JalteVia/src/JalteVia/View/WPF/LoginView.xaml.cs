namespace JalteVia.View.WPF
{
    using JalteVia.ViewModel;
    using Microsoft.CSharp.RuntimeBinder;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;

    public partial class LoginView : UserControl, IView, IComponentConnector
    {
        private bool resizable;

        public event VisibilityChangedHandler VisibilityChanged;

        public string Header
        {
            get
            {
                return ResourceLoader.GetString(9893);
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

        public LoginView()
        {
            this.InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            object dataContext = this.DataContext;
            if (dataContext == null)
            {
                return;
            }
            if (LoginView.CallSiteCache.SetPasswordSite == null)
            {
                CSharpArgumentInfo[] argumentInfo = new CSharpArgumentInfo[]
                {
                    CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                    CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null)
                };
                CallSiteBinder binder = Binder.SetMember(CSharpBinderFlags.None, ResourceLoader.GetString(9919), typeof(LoginView), argumentInfo);
                LoginView.CallSiteCache.SetPasswordSite = CallSite<Func<CallSite, object, string, object>>.Create(binder);
            }
            LoginView.CallSiteCache.SetPasswordSite.Target(LoginView.CallSiteCache.SetPasswordSite, dataContext, ((PasswordBox)sender).Password);
        }

        private static class CallSiteCache
        {
            public static CallSite<Func<CallSite, object, string, object>> SetPasswordSite;
        }
    }
}
