using OblaRa.XYScanner.View;
using NLog;
using System;
using System.Linq;

namespace OblaRa.XYScanner.ViewModel
{
    /// <summary>
    /// Owns the map view and its exporter, unless the process was started in demo mode.
    /// </summary>
    class MainViewModel : ViewModelBase
    {
        private OblaRaMapView _oblaraMapView;
        public readonly ResultExporter MountainsControl;
        public bool IsCommandLineMode;

        public OblaRaMapView MapView
        {
            get => _oblaraMapView;
            set => _oblaraMapView = value;
        }

        private static Logger Logger => AppServices.Logger;

        public MainViewModel()
        {
            var args = Environment.GetCommandLineArgs();
            // When the demo argument is present the constructor returns early, so MapView and
            // MountainsControl stay null; IsOblaRaMap and the null-conditional in OpenFile rely
            // on this.
            if (args.Length > 1 && args.FirstOrDefault(x=> x == "demo") != null)
            {
                Logger.Info("Start scanner automatically");
                this.IsCommandLineMode = true;
                return;
            }

            this.MapView = new OblaRaMapView()
            {
                DataContext = this
            };

            // The mountains control has to exist before its ActiveX control can be handed to
            // ResultExporter.
            this.MapView.CreateMountains();

          
            this.MountainsControl = new ResultExporter(MapView.GetMountainsActiveXControl());
        }

        public bool IsOblaRaMap => this.MapView != null;

        /// <summary>
        /// The analysis control is registered on this machine, under the class id AxMountainX
        /// creates it by.
        /// </summary>
        public bool IsOblaRaMapInstalled
        {
            get
            {
                var clsid = (System.Windows.Forms.AxHost.ClsidAttribute)Attribute.GetCustomAttribute(
                    typeof(AxmountainsLib.AxMountainX), typeof(System.Windows.Forms.AxHost.ClsidAttribute));
                using (var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid.Value))
                {
                    return key != null;
                }
            }
        }

        public void OpenFile(string path, bool showSettingDialog = false, string autoName = null)
        {
            this.MapView?.OpenSurFile(path, showSettingDialog, autoName);
        }

        
    }

}
