/*
 * Backs the recipe editing screen of the XY scanner. The constructor fills the option lists and
 * creates per-layer settings for layers 1 to 9. It then adds one default job, creates a
 * RecipesView whose DataContext is this object, hooks the RecipesPanel events to handlers here,
 * and starts the recipe folder watcher. Each command is built lazily on its first get and routes a
 * button to a method of this class. The X filter and HDR properties read and write the parameters
 * of the selected head, set HasChanges, raise change notification and push the edited parameters
 * to the hardware through ApplyRecipeToHardware.
 */
using NLog;
using Path = System.IO.Path;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using OblaRa.XYScanner.Model;
using System.Windows;
using JalteVia.View;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.ViewModel;
using OblaRa.XYScanner.View;
using System.Windows.Controls;
using System.Collections.Generic;
using JalteVia.Model;
using Properties = OblaRa.XYScanner.Properties;


internal partial class RecipeViewModel : ViewModelBase, INotifyPropertyChanged
{
    /// <summary>
    /// Engine passed to the constructor; ShowZCompensationParameters uses its ApplicationView to
    /// open the compensation window.
    /// </summary>
    private readonly ApplicationEngine applicationEngine;
    private readonly Scanner scanner;
    /// <summary>
    /// Obtained once in the constructor from ScannerLink.GetInstance rather than passed in.
    /// </summary>
    private readonly ScannerLink configuration;

    private ICommand changeMinidocCommand;
    private ICommand browseCsvCommand;
    private ICommand changeNextRecipeCommand;
    private RelayCommand ledPulseWidthCommand;
    private RelayCommand peakThresholdCommand;
    private ICommand saveCommand;
    private ICommand saveAsCommand;
    private ICommand deleteCommand;
    private ICommand exportCommand;
    private ICommand addJobCommand;
    private ICommand removeJobCommand;
    private double recipeLength;
    private RecipeSelectViewModel.RecipeFileItem selectedFile;
    private Setup recipe;
    private OblaRa.Pilot.Recipe.Recipe recipe2;
    private bool cameraPreviewEnabled;
    private string estimatedTimeText;
    private string estimatedTimeHelpText;
    private string fileSizeCsv;
    private string csvFilePath;
    private string fileSizePcd;
    private string fileSizeBmp;
    private string masterExplanationText;
    private ObservableCollection<string> openWithItems;
    private bool hasChanges;
    public string CurrentListItemName;
    private bool autoFitY;
    private RelayCommand ledCurrentCommand;
    private string selectedBatchJobName;
    private int surLayers;
    private int pcdLayers;
    private int bmpLayers;
    private int csvLayers;
    private bool isPreviewVisible;
    private PreviewPointCloud previewPointCloud;
    private string previewStatus;
    private RelayCommand minusStartYCommand;
    private ICommand editZCompensationCommand;
    private ICommand saturationLimitCommand;
    private ICommand minusStartXCommand;
    private ICommand plusStartXCommand;
    private ICommand minusStartWCommand;
    private ICommand plusStartWCommand;
    private ICommand plusStartYCommand;
    private ICommand minusStartLCommand;
    private ICommand plusStartLCommand;
    private ICommand minusStartYRCommand;
    private ICommand plusStartYRCommand;
    private ICommand minusStartZRCommand;
    private ICommand plusStartZRCommand;
    private ICommand previewCommand;
    private ICommand saveEjectCenterCommand;
    private ICommand saveEjectRightCommand;
    private ICommand minusStartXRCommand;
    private ICommand plusStartXRCommand;
    private ICommand editMeasurementRecipesCommand;
    private int layerIndex;
    private int selectedLayer;
    private int intensityIndex;
    private bool isScanning;
    private string currentFilter;
    private bool isPreviewHidden;
    private bool isHalfStepEnabled;
    private bool isDirty;
    private bool confirmationAnswered;
    private bool averageZEnabled;
    private bool averageIntensityEnabled;
    private bool isLedPulseActive;
    private bool isSurfaceLayerActive;
    private bool gapMaxEnabled;
    private bool clusterDistanceXEnabled;
    private bool clusterDistanceZEnabled;
    private bool clusterMinLengthEnabled;
    private bool isJobReady;
    private bool isPreviewReady;
    private bool isSaveEnabled;
    /// <summary>
    /// Keys 1 to 9 are filled by the constructor loop; key 0 is never added.
    /// </summary>
    private Dictionary<int, LayerSettings> layerSettings;
    private readonly ObservableCollection<string> materialTypes;
    private readonly ObservableCollection<string> sensitivities;
    private ObservableCollection<string> sensitivityChoice;
    private readonly ObservableCollection<string> sortingOrderOptions;
    private readonly ObservableCollection<string> headOptions;
    /// <summary>
    /// Static, so one timer is shared by every instance of this view model.
    /// </summary>
    private static System.Timers.Timer refreshTimer;
    public bool IsDirty;
    public bool IsInitializing;
    private bool isSaving;
    private int pendingJobIndex;
    private JobItem activeJob;
    private ObservableCollection<string> gainValueItems;
    private readonly RecipesView recipesView;
    private PropertyChangedEventHandler propertyChangedHandler;
    private double rotationAngle;
    private string hintColor;

    /// <summary>
    /// Created with the object but only started by StartRecipeWatcher at the end of the
    /// constructor.
    /// </summary>
    private readonly FileSystemWatcher recipeFolderWatcher = new FileSystemWatcher();
    private readonly ObservableCollection<RecipeSelectViewModel.RecipeFileItem> files = new ObservableCollection<RecipeSelectViewModel.RecipeFileItem>();
    /// <summary>
    /// Only even lengths from 2 to 16 are offered.
    /// </summary>
    private ObservableCollection<int> firLengthChoices = new ObservableCollection<int> { 2, 4, 6, 8, 10, 12, 14, 16 };
    private ObservableCollection<int> intensityLevels = new ObservableCollection<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

    private ObservableCollection<string> scanModes = new ObservableCollection<string>
    {
        "Standard",
        "High Speed",
        "Alpha 1",
        "Alpha 2",
    };

    private ScannerRecipe scannerRecipe = new ScannerRecipe();
    /// <summary>
    /// Starts with only the first of the four flags set.
    /// </summary>
    private bool[] enabledFlags = new bool[] {true,false,false,false};
    private bool _newfile_save_check = true;
    /// <summary>
    /// Built once at construction from the configured recipe folder, so a later change of that
    /// folder setting does not affect an existing instance.
    /// </summary>
    public string recipePath = AppServices.Settings.RecipeFolder + @"\Measurement_Recipe.json";

    private ObservableCollection<JobItem> jobItems = new ObservableCollection<JobItem>();
    /// <summary>
    /// All four file size colours start from the same string table entry.
    /// </summary>
    private string fileSizeSurColor = StringTableLoader.GetString(14671);
    private string fileSizeBmpColor = StringTableLoader.GetString(14671);
    private string fileSizePcdColor = StringTableLoader.GetString(14671);
    private string fileSizeCsvColor = StringTableLoader.GetString(14671);

    private Logger Logger
    {
        get { return AppServices.Logger; }
    }

    /// <summary>
    /// A plain flag with no change notification; the XFilter and IsHdrEnabled setters set it after
    /// an edit.
    /// </summary>
    public bool HasChanges
    {
        get { return hasChanges; }
        set { hasChanges = value; }
    }

    /// <summary>
    /// Order matters here: each option list is filled before its default selection is taken from
    /// it, and the layer dictionary is filled before SelectedLayer is set.
    /// </summary>
    public RecipeViewModel(Scanner scanner, ApplicationEngine coreApplicationEngine)
    {
        applicationEngine = coreApplicationEngine;
        this.scanner = scanner;

        configuration = ScannerLink.GetInstance();

        // With IsOblaRaMap set the list has five material entries, including the spiky one;
        // otherwise it has four.
        if (AppServices.State.IsOblaRaMap)
        {
            openWithItems = new ObservableCollection<string>
            {
                Properties.Resources.SampleSelectMt_clear,
                Properties.Resources.SampleSelectMt_opaque,
                Properties.Resources.SampleSelectMt_semi_translucent,
                Properties.Resources.SampleSelectMt_spiky,
                Properties.Resources.SampleSelectMt_shiny
            };
        }
        else
        {
            openWithItems = new ObservableCollection<string>
            {
                Properties.Resources.SampleSelectMt_clear,
                Properties.Resources.SampleSelectMt_opaque,
                Properties.Resources.SampleSelectMt_semi_translucent,
                Properties.Resources.SampleSelectMt_shiny
            };
        }

        materialTypes = new ObservableCollection<string>
        {
            StringTableLoader.GetString(14708),
            StringTableLoader.GetString(14605),
            StringTableLoader.GetString(14598),
            StringTableLoader.GetString(14623)
        };

        // Takes the first material entry as the default selection, which is why it follows the
        // list setup.
        SelectedMaterialType = MaterialTypes[0];

        sensitivities = new ObservableCollection<string>
        {
            Properties.Resources.SampleSelectSN_normal,
            Properties.Resources.SampleSelectSN_high
        };

        SelectedSensitivity = Sensitivities[0];

        sortingOrderOptions = new ObservableCollection<string>
        {
            StringTableLoader.GetString(14644),
            StringTableLoader.GetString(14534),
            StringTableLoader.GetString(14554)
        };

        SelectedSortingOrder = SortingOrders[0];

        headOptions = new ObservableCollection<string>()
        {
            StringTableLoader.GetString(14547),
            StringTableLoader.GetString(14561)
        };

        layerSettings = new Dictionary<int, LayerSettings>();
        // i runs from 1 to 9, which gives nine layers numbered from 1.
        for (int i = 1; i < 10; i++)
        {
            layerSettings[i] = new LayerSettings();
        }

        SelectedLayer = 1;

        //IntensityTypes
        SelectedIntensityType = 0;

        // A new editor always starts with exactly one job under the default job name.
        Jobs.Add(new JobItem(Properties.Resources.Job_name_default));

        // The view binds to this object; the handlers after it are attached to RecipesPanel
        // events.
        recipesView = new RecipesView() { DataContext = this };
        RecipesPanel.chartFactory.JobSelected += SetSelectedJob;
        RecipesPanel.GridRootSizeChangedEvent += RefreshPreview;
        RecipesPanel.VisibilityChanged += OnVisibilityChanged;
        RecipesPanel.CloseDialogHost += EnableGridRoot;
        RecipesPanel.OpenDialogHost += DisableGridRoot;
        RecipesPanel.ClosePeakDetectionHost += OnPeakDetectionClosed;
        RecipesPanel.OpenPeakDetectionHost += OnPeakDetectionOpened;

        StartRecipeWatcher();

        SelectedSurfaceLayer = 1;
    }

    public void RefreshAll()
    {
        NotifyAllPropertiesChanged();
    }

    /// <summary>
    /// The visible argument is not used; the handler only raises the three stitching-dependent
    /// properties so bindings read them again.
    /// </summary>
    public void OnVisibilityChanged(bool visible)
    {
        OnPropertyChanged(nameof(IsBatchMeasurementVisibleByStitching));
        OnPropertyChanged(nameof(IsUsingMeasurementRecipesByStitching));
        OnPropertyChanged(nameof(IsSinglePageMeasurementVisibleByStitching));
    }

    /// <summary>
    /// Attached to OpenDialogHost in the constructor, so the recipe grid cannot be edited while a
    /// dialog host is open.
    /// </summary>
    public void DisableGridRoot()
    {
        RecipesPanel.GridRoot.IsEnabled = false;
    }

    /// <summary>
    /// Attached to CloseDialogHost; besides enabling the grid again it calls ApplySurfaceSelection.
    /// </summary>
    public void EnableGridRoot()
    {
        RecipesPanel.GridRoot.IsEnabled = true;
        ApplySurfaceSelection();
    }

    /// <summary>
    /// Both peak detection handlers are attached in the constructor but have empty bodies.
    /// </summary>
    public void OnPeakDetectionOpened()
    {
    }

    public void OnPeakDetectionClosed()
    {
    }

    /// <summary>
    /// Each of these commands is created on its first get and reused afterwards; a null canExecute
    /// is passed.
    /// </summary>
    public ICommand EditZCompensationParameters
    {
        get
        {
            return editZCompensationCommand ??
                   (editZCompensationCommand = new RelayCommand(_ => ShowZCompensationParameters(), null));
        }
    }

    public ICommand SaturationLimit
    {
        get
        {
            return saturationLimitCommand ??
                   (saturationLimitCommand = new RelayCommand(_ => ApplyLedPulseSettings(), null));
        }
    }

    /// <summary>
    /// Switches between two stage modes on each call. From any stage other than Standard it sets
    /// Standard, shows an information message, sets LedPulseWidth to 10 and returns. From Standard
    /// it turns off the raw image, sets LedPulseWidth to 0.5 and moves to High. So a first call
    /// from High gives Standard with width 10, and a second call gives High with width 0.5.
    /// </summary>
    private void ApplyLedPulseSettings()
    {
        if (AppServices.Stage.CurrentStage != ScanViewModel.FindStage.Standard)
        {
            AppServices.Stage.CurrentStage = ScanViewModel.FindStage.Standard;
            MessageService.ShowMessage("Since LED intelisity is 'Standard' mode, the exposure time will be increased.", "XYAligner",
                new FSMessageBoxOptions { Severity = FSMessageSeverity.Information });
            LedPulseWidth = 10;
            return;
        }
        IsRawImageEnabled = false;
        LedPulseWidth = 0.5;
        AppServices.Stage.CurrentStage = ScanViewModel.FindStage.High;
    }

    /// <summary>
    /// Returns without showing anything when no head is selected. The window is closed by either
    /// the Completed or the Cancelled event of its view model.
    /// </summary>
    private void ShowZCompensationParameters()
    {
        var headParameters = GetSelectedHeadParameters();
        if (headParameters == null)
        {
            return;
        }

        var compensationSettings = new ZCompensationViewModel(headParameters);
        var view = new ZCompensationParametersView()
        {
            DataContext = compensationSettings,
        };

        compensationSettings.Completed += () =>
        {
            view.Close();
        };

        compensationSettings.Cancelled += () =>
        {
            view.Close();
        };

        applicationEngine.ApplicationView.ShowIndependently(view, true, true, false);
    }

    /// <summary>
    /// Width, start X, start Y and length commands each call one adjust method of this class.
    /// </summary>
    public ICommand MinusStartW
    {
        get
        {
            return minusStartWCommand ?? (minusStartWCommand = new RelayCommand(_ => ReduceRecipeWidth(), null));
        }
    }
    public ICommand PlusStartW
    {
        get
        {
            return plusStartWCommand ?? (plusStartWCommand = new RelayCommand(_ => ExtendRecipeWidth(), null));
        }
    }

    public ICommand MinusStartx
    {
        get
        {
            return minusStartXCommand ?? (minusStartXCommand = new RelayCommand(_ => ReduceStartX(), null));
        }
    }
    public ICommand PlusStartx
    {
        get
        {
            return plusStartXCommand ?? (plusStartXCommand = new RelayCommand(_ => ExtendStartX(), null));
        }
    }
    public ICommand MinusStartY
    {
        get
        {
            return minusStartYCommand ?? (minusStartYCommand = new RelayCommand(_ => ReduceStartY(), null));
        }
    }
    public ICommand PlusStartY
    {
        get
        {
            return plusStartYCommand ?? (plusStartYCommand = new RelayCommand(_ => ExtendStartYToMaximum(), null));
        }
    }

    public ICommand MinusStartL
    {
        get
        {
            return minusStartLCommand ?? (minusStartLCommand = new RelayCommand(_ => DecreaseLength(), null));
        }
    }
    public ICommand PlusStartL
    {
        get
        {
            return plusStartLCommand ?? (plusStartLCommand = new RelayCommand(_ => ExtendRecipeLength(), null));
        }
    }
    #region Rear
    /// <summary>
    /// Y resolution, X resolution and Z range commands follow the same lazy pattern.
    /// </summary>
    public ICommand MinusStartYR
    {
        get
        {
            return minusStartYRCommand ?? (minusStartYRCommand = new RelayCommand(_ => DecreaseYResolution(), null));
        }
    }
    public ICommand PlusStartYR
    {
        get
        {
            return plusStartYRCommand ?? (plusStartYRCommand = new RelayCommand(_ => IncreaseYResolution(), null));
        }
    }
    public ICommand MinusStartXR
    {
        get
        {
            return minusStartXRCommand ?? (minusStartXRCommand = new RelayCommand(_ => DecreaseXResolution(), null));
        }
    }
    public ICommand PlusStartXR
    {
        get
        {
            return plusStartXRCommand ?? (plusStartXRCommand = new RelayCommand(_ => IncreaseXResolution(), null));
        }
    }
    public ICommand MinusStartZR
    {
        get
        {
            return minusStartZRCommand ?? (minusStartZRCommand = new RelayCommand(_ => DecreaseZRange(), null));
        }
    }
    public ICommand PlusStartZR
    {
        get
        {
            return plusStartZRCommand ?? (plusStartZRCommand = new RelayCommand(_ => IncreaseZRange(), null));
        }
    }
    #endregion

    /// <summary>
    /// Adding a job is always allowed; removing a job is gated by CanExecuteCrl.
    /// </summary>
    public ICommand AddJobCommand =>
        addJobCommand ?? (addJobCommand = new RelayCommand(_ => ShowAddNewJob(), obj => true));

    public ICommand RemoveJobCommand =>
        removeJobCommand ?? (removeJobCommand = new RelayCommand(_ => DeleteSelectedJob(), CanExecuteCrl));

    /// <summary>
    /// Bound as the save command, but it executes LoadSelectedRecipe2 when
    /// CanExecuteListItemCommand allows it.
    /// </summary>
    public ICommand SaveCommand =>
        saveCommand ?? (saveCommand = new RelayCommand(_ => LoadSelectedRecipe2(), CanExecuteListItemCommand));

    public ICommand ChangeMinidoc =>
        changeMinidocCommand ?? (changeMinidocCommand = new RelayCommand(_ => ShowMinidoc(), obj => true));

    public ICommand BrowseCsv
    {
        get
        {
            return browseCsvCommand ??
                   (browseCsvCommand = new RelayCommand(_ => BrowseResultsFolder(), obj => true));
        }
    }

    public ICommand EditMeasurementRecipes
    {
        get
        {
            return editMeasurementRecipesCommand ??
                   (editMeasurementRecipesCommand = new RelayCommand(_ => ShowSaveRecipeDialog(), obj => true));
        }
    }

    public ICommand ChangeNextRecipe
    {
        get
        {
            return changeNextRecipeCommand ??
                   (changeNextRecipeCommand = new RelayCommand(_ => ShowRecipeSelectDialog(), obj => true));
        }
    }

    /// <summary>
    /// Save As and Delete are each enabled only by their own selection check.
    /// </summary>
    public ICommand SaveAsCommand =>
        saveAsCommand ?? (saveAsCommand = new RelayCommand(_ => ShowRecipeSaveAs(), CanExecuteSelectedItem));

    public ICommand DeleteCommand =>
        deleteCommand ?? (deleteCommand = new RelayCommand(_ => DeleteSelectedRecipe(), CanExecuteSelectedItemAlt));

    /// <summary>
    /// False unless a master job is selected and stitching is on. With half-step scanning the
    /// allowed width doubles. For example, with WidthInterval 50 and RecipeWidth 80, half-step
    /// gives 80 &gt; 100, which is false, while a normal scan gives 80 &gt; 50, which is true.
    /// </summary>
    public bool IsWidthOverInterval
    {
        get
        {
            if (!IsMasterJobSelected || !IsStitchingEnabled)
            {
                return false;
            }
            return IsHalfStepScanEnabled ? RecipeWidth > 2d * WidthInterval : RecipeWidth > WidthInterval;
        }
    }

    public bool IsEditMeasurementVisible => AppServices.Settings.EditBatchMeasurements;

    #region view properties

    /// <summary>
    /// Backed by isPreviewHidden. The setter has no equality check, so every assignment collapses
    /// or expands the expander, raises the notifications, adjusts the report preview height and
    /// sets whether the raw image maximize control is visible.
    /// </summary>
    public bool IsViewMaximized
    {
        get
        {
            return isPreviewHidden;
        }
        set
        {
            isPreviewHidden = value;

            RecipesPanel.CollapseRecipeExpander(isPreviewHidden);

            OnPropertyChanged(StringTableLoader.GetString(14342));
            OnPropertyChanged(StringTableLoader.GetString(14358));
            OnPropertyChanged(StringTableLoader.GetString(14398));
            AppServices.Report.AdjustPreviewHeight(isPreviewHidden, PreviewHeight);
            AppServices.RawImage.IsMaximizeVisible = isPreviewHidden;
            OnPropertyChanged(StringTableLoader.GetString(15301));
        }
    }

    #endregion

    #region Hdr

    /// <summary>
    /// Reads isHalfStepEnabled; the setter does not keep the assigned value and only makes bindings
    /// re-query IsHdrEnabled.
    /// </summary>
    public bool IsHdrAvailable
    {
        get => isHalfStepEnabled;
        set
        {
            OnPropertyChanged(nameof(IsHdrEnabled));
        }
    }

    /// <summary>
    /// Both flags ask the scanner whether a named parameter is supported; their setters only raise
    /// a notification for XFilter.
    /// </summary>
    public bool IsFeatureSupported { get => Scanner.IsParameterSupported("KR_FocusAchieve"); set => OnPropertyChanged(nameof(XFilter)); }

    public bool IsXFilterAvailable { get => Scanner.IsParameterSupported("KR_PeakCore"); set => OnPropertyChanged(nameof(XFilter)); }
    /// <summary>
    /// Maps PeakCore.XFilter values 0, 3, 5 and 7 to XFilterList entries 0 to 3. An unsupported
    /// parameter, no selected head or any other stored number gives the first entry; for example, a
    /// stored 4 shows as the first entry.
    /// </summary>
    public string XFilter
    {
        get
        {
            if (!Scanner.IsParameterSupported(StringTableLoader.GetString(15170)))
            {
                return XFilterList[0];
            }

            var headParam = GetSelectedHeadParameters();
            if (headParam == null)
            {
                return XFilterList[0];
            }
            switch (headParam.PeakCore.XFilter)
            {
                case 3:
                    return XFilterList[1];
                case 5:
                    return XFilterList[2];
                case 7:
                    return XFilterList[3];
                default:
                    return XFilterList[0];
            }
        }
        set
        {
            var headParam = GetSelectedHeadParameters();
            if (headParam == null)
            {
                return;
            }

            // Starts at 0, so a string that matches none of the four entries is stored as 0, the
            // same as the first entry.
            int val = 0;
            if (value == XFilterList[0])
            {
                val = 0;
            }
            else if (value == XFilterList[1])
            {
                val = 3;
            }
            else if (value == XFilterList[2])
            {
                val = 5;
            }
            else if (value == XFilterList[3])
            {
                val = 7;
            }

            // An unchanged value returns early, so the recipe is not marked as changed and nothing
            // is sent to the hardware.
            if (headParam.PeakCore.XFilter == val)
            {
                return;
            }

            headParam.PeakCore.XFilter = val;
            HasChanges = true;
            OnPropertyChanged(nameof(XFilter));
            ApplyRecipeToHardware(headParam);
        }
    }

    /// <summary>
    /// HDR reads as off whenever IsHdrAvailable is false or no head is selected, whatever the head
    /// parameters hold.
    /// </summary>
    public bool IsHdrEnabled
    {
        get
        {
            if (!IsHdrAvailable)
            {
                return false;
            }
            var headParam = GetSelectedHeadParameters();
            if (headParam != null)
            {
                return headParam.HDR.Enabled;
            }
            return false;
        }

        set
        {
            // With no selected head the assignment is ignored.
            var headParam = GetSelectedHeadParameters();
            if (headParam != null)
            {
                // Default HDR coefficients are filled in before the Enabled comparison, so they
                // can change even when the final equality check returns early. Such a change is
                // not followed by HasChanges or a hardware write.
                if (Scanner.SensorTypeHighSpeed)
                {
                    // A high-speed sensor needs Kp1 set and Kp2 at 0. For example, Kp1 10 with Kp2
                    // 25 fails this test, so the values are reset to 95, 0, 33 and 0.
                    if (headParam.HDR.Kp1 == 0 || headParam.HDR.Kp2 > 0)
                    {
                        headParam.HDR.Kp1 = 95;
                        headParam.HDR.Kp2 = 0;
                        headParam.HDR.VLow2 = 33;
                        headParam.HDR.VLow3 = 0;
                    }
                }
                else
                {
                    // Other sensors are seeded only when Kp2 is 0; any nonzero Kp2 keeps the
                    // existing four values.
                    if (headParam.HDR.Kp2 == 0)
                    {
                        headParam.HDR.Kp1 = 10;
                        headParam.HDR.Kp2 = 25;
                        headParam.HDR.VLow2 = 114;
                        headParam.HDR.VLow3 = 116;
                    }
                }

                // A repeated value stops here, after the seeding, without marking changes or
                // writing to the hardware.
                if (headParam.HDR.Enabled == value)
                    return;

                headParam.HDR.Enabled = value;
                HasChanges = true;
                OnPropertyChanged(nameof(IsHdrEnabled));
                ApplyRecipeToHardware(headParam);
            }
        }
    }
    #endregion
}
