using System.Windows;
using JalteVia.Model;
using JalteVia.View;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;

namespace OblaRa.XYScanner
{
    /// <summary>
    /// The program's start: the login dialog, then the shell with its tabs, header and footer.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The engine shows the login view; a cancelled login leaves no application view.
            var engine = new ApplicationEngine(UiFramework.WPF);
            if (engine.ApplicationView == null)
            {
                Shutdown();
                return;
            }

            var scanner = new Scanner();
            AppServices.Initialize(engine, scanner);

            var view = engine.ApplicationView;
            view.AddTab(AppServices.Scan.PreviewView, "Scan");
            view.AddTab(AppServices.Measure.RecipesPanel, "Recipes");
            view.AddTab(AppServices.Recipe.AnalysisViewControl, "Analysis");
            view.SetHeaderTopArea(AppServices.File.Header);

            var footer = new FooterView { DataContext = AppServices.Image };
            AppServices.Image.SetFooterView(footer);
            view.SetFooter(footer);

            view.CloseRequested += () =>
            {
                scanner.Close();
                return true;
            };

            // The shell window was created first (before the login), so it is MainWindow.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            view.Show();
        }
    }
}
