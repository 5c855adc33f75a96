using JalteVia.View;
using MntAxLib;
using mountainsLib;
using NLog;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Shapes;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for OblaRaMapView.xaml
    /// </summary>
    public partial class OblaRaMapView : UserControl, IView
    {
        private bool _resizable;

        private static Logger Log
        {
            get { return AppServices.Logger; }
        }

        private MntAxControl _mountains;
        public event VisibilityChangedHandler VisibilityChanged;

        public WindowsFormsHost Mountains;

        public string Header
        {
            get
            {
                return StringTableLoader.GetString(20976);
            }
        }

        public bool Resizable
        {
            get { return _resizable; }
            set { _resizable = value; }
        }

        public OblaRaMapView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This function sets up the mountainsMap COM control.
        /// </summary>
        public void CreateMountains()
        {
            // Already created? Do nothing.
            if (Mountains != null)
                return;

            // The host is assigned before the control exists, so a second call returns early even
            // if this one fails; the failure paths exit the process anyway.
            Mountains = new WindowsFormsHost();

            // Create an instance of Mountains
            try
            {
                _mountains = new MntAxControl();

                // In case the Mountains license could not be initialized, e.g. because the dongle is not attached, the _mountains object is null.
                if (_mountains == null)
                {
                    FSMessageBoxResult result = FSMessageBox.Show(StringTextDatabase.GetTextById("XYSW_Scanner_Mountains_error"), "", new FSMessageBoxOptions() { Severity = FSMessageSeverity.Critical });
                    Log.Error("Mountains license not found.");
                    Environment.Exit(1);
                }
                _mountains.axMountainX1.ShowUIElement(mountainsLib.UIElement.UI_EXPLORER, false);
            }
            catch (Exception ex)
            {
                // An exception text holding 80040154 selects the install prompt, any other text
                // the class-not-registered message; both are appended to the missing-library text.
                FSMessageBoxResult result = FSMessageBox.Show(StringTextDatabase.GetTextById("XYSW_Scanner_Mountains_MissingLibrary") + (ex.Message.Contains("80040154") ? StringTextDatabase.GetTextById("XYSW_Scanner_Mountains_install_error_prompt"): StringTextDatabase.GetTextById("XYSW_Scanner_Mountains_class_not_registered")), "", new FSMessageBoxOptions() { Severity = FSMessageSeverity.Critical });
                Log.Error(ex, "Could not initialize Mountains COM library. Error: " + ex.Message);
                Environment.Exit(1);
            }

            Mountains.Child = _mountains;

            this.GridOblaRaMap.Children.Add(Mountains);
        }

        /// <summary>
        /// Loads the data with specified path and filename into Mountains.
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadMountains(string fileName)
        {
            // Double quotes are stripped because the path is wrapped in quotes for the command
            // string; a null name becomes an empty path.
            string safeFileName = (fileName ?? string.Empty).Replace("\"", string.Empty);

            if (_mountains != null)
            {
                // The command is "@" followed by the quoted path, e.g. C:\a b.sur becomes @"C:\a
                // b.sur".
                _mountains.axMountainX1.ApplyCommand("@" + "\"" + safeFileName + "\"");
                _mountains.axMountainX1.ShowUIElement(mountainsLib.UIElement.UI_EXPLORER, false);
            }
            else
            {
                CreateMountains();
                _mountains.axMountainX1.ApplyCommand("@" + "\"" + safeFileName + "\"");
                _mountains.axMountainX1.ShowUIElement(mountainsLib.UIElement.UI_EXPLORER, false);
            }

            _mountains.axMountainX1.ShowUIElement(mountainsLib.UIElement.UI_STATUS_BAR, false);
        }

        /// <summary>
        /// Get a reference to the mountains object.
        /// </summary>
        /// <returns></returns>
        public MntAxControl GetMountainsActiveXControl()
        {
            return _mountains;
        }

        /// <summary>
        /// Open a Scanning White Light Microscope Surface File.
        /// </summary>
        /// <param name="file">File Path of FIle</param>
        public void OpenSurFile(string file, bool substitute = false, string miniDoc = null)
        {
            if (_mountains == null)
                CreateMountains();

            // Stays 0 when no studiable node matches the current studiable; 0 forces a plain load
            // instead of a substitution and is also what ApplyMinidoc receives.
            int id = GetCurrentStudiableId();

            //If there is already a document, substitute active one
            if ((id > 0) && substitute)
                _mountains.axMountainX1.SubstituteStudiable(file, id, FileFormat.IDFF_DS_SURF, MultiLayerOpeningMode.ML_LOAD_ALL_LAYERS);
            else
            {
                LoadMountains(file);
                id = GetCurrentStudiableId();
            }

            // The minidoc is applied after either the substitution or the plain load, to the id
            // of the studiable that is current after it.
            if (!String.IsNullOrEmpty(miniDoc))
                _mountains.axMountainX1.ApplyMinidoc(miniDoc, id);
        }

        private int GetCurrentStudiableId()
        {
            int id = 0;

            //Search through all Nodes
            for (int i = 0; i < _mountains.axMountainX1.Document.NodeArray.count; i++)
            {
                // Get a reference to the node and see if it is a studiablenode
                IXDocumentNode node = (_mountains.axMountainX1.Document.NodeArray.GetNode(i));

                if (node is IXStudiableNode)
                {
                    IXStudiableNode studiableNode = (IXStudiableNode)node;
                    if (studiableNode.Studiable == _mountains.axMountainX1.Document.CurrentStudiable)
                        id = studiableNode.BankID;
                }
            }
            return id;
        }

        /// <summary>
        /// Opens up a new Mountains document without saving. 
        /// </summary>
        public void OpenMountainsDocument()
        {
            _mountains.axMountainX1.NewDocument();
        }

        /// <summary>
        /// Shows the about box for the Mountains document. 
        /// </summary>
        public void ShowAboutBox()
        {
            _mountains.axMountainX1.AboutBox();
        }

        /// <summary>
        /// Get the MiniDocs associated with Mountains documents.
        /// </summary>
        /// <returns></returns>
        public void GetMiniDocs(out string[] miniDocs)
        {
            // Only surface-type minidocs are requested.
            _mountains.axMountainX1.Minidocs.GetMinidocs(DSStudiableType.kDSStudiableSurface, out miniDocs);
        }
    }
}
