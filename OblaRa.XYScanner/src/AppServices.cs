using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.ViewModel;
using JalteVia.Model;
using NLog;

/// <summary>
/// Holds the application's view models and the global settings.
/// </summary>
internal class AppServices
{
    #region Private fields

    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Created eagerly on first use of the type, so the settings file is loaded or written before
    /// any view model exists.
    /// </summary>
    private static AppServices _instance = new AppServices();

    private ApplicationEngine _applicationEngine;
    private ScannerViewModel _scannerViewModel;
    private AnalysisViewModel _analysisViewModel;
    private RecipeViewModel _recipeViewModel;
    private HeadCalibrationViewModel _calibrationViewModel;
    private ScanFooterViewModel _scanFooterViewModel;
    private HeaderViewModel _headerViewModel;
    private ScanViewModel _scanViewModel;
    private RawImageViewModel _rawImageViewModel;
    private PreviewCameraController _previewCameraController;
    private MotorControlViewModel _motorControlViewModel;
    private MainViewModel _mainViewModel;
    private AboutViewModel _aboutViewModel;
    private HelpBoxViewModel _helpBoxViewModel;
    private GlobalSettings _settings = new GlobalSettings();

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the AppServices class.
    /// </summary>
    private AppServices()
    {
        // load global configuration
        if (_settings.Load()) return;
        // there is not global config file, save the default config
        _settings.Save();
    }
    #endregion

    #region Public functions

    /// <summary>
    /// Creates the view models of the application.
    /// </summary>
    public static void Initialize(ApplicationEngine engine, Scanner scanner)
    {
        // Initialize must run before any static accessor is read; until then every view model
        // property returns null.
        Instance._applicationEngine = engine;
        Instance._mainViewModel = new MainViewModel();
        Instance._scannerViewModel = new ScannerViewModel(scanner);
        Instance._analysisViewModel = new AnalysisViewModel(scanner, engine);
        Instance._recipeViewModel = new RecipeViewModel(scanner, engine);
        Instance._calibrationViewModel = new HeadCalibrationViewModel(scanner, engine);
        Instance._motorControlViewModel = new MotorControlViewModel(scanner, engine);
        Instance._headerViewModel = new HeaderViewModel(engine);
        Instance._rawImageViewModel = new RawImageViewModel(scanner);
        Instance._previewCameraController = new PreviewCameraController();
        Instance._scanViewModel = new ScanViewModel(scanner);
        Instance._aboutViewModel = new AboutViewModel();
        // After the others: its constructor opens the recipe dialog, whose OK path uses the view
        // models above and sets the sensor type.
        Instance._scanFooterViewModel = new ScanFooterViewModel(scanner, engine);
        // Runs last because it goes through the Measure accessor and reads the sensor type that
        // the footer's recipe dialog set.
        InitializeRecipes();
    }

    /// <summary>
    /// Leaves the recipes tab when it is selected and disables it.
    /// </summary>
    public static void DisableTabWhileSelected()
    {
        // The tab is left before it is disabled so the recipes panel is never shown while
        // disabled.
        bool isSelected = Instance._applicationEngine.ApplicationView.IsTabSelected(Measure.RecipesPanel);
        if (isSelected)
        {
            Instance._applicationEngine.ApplicationView.SelectTab(Scan.PreviewView);
        }

        Instance._applicationEngine.ApplicationView.EnableTab(Measure.RecipesPanel, false);
    }

    /// <summary>
    /// Enables the recipes tab when no measurement is running.
    /// </summary>
    public static void EnableTabWhenIdle()
    {
        // Does nothing while a measurement runs; the tab stays disabled until this is called again
        // when idle.
        if (!Measurement.NotMeasuring)
        {
            return;
        }

        Instance._applicationEngine.ApplicationView.EnableTab(Measure.RecipesPanel, true);
    }

    /// <summary>
    /// Opens the given files in the analysis view with the given recipe.
    /// </summary>
    public static void OpenRecipe(ScannerRecipe recipe, string[] files)
    {
        // A null recipe is still passed on; only a recipe whose OpenWithType is the default value
        // is ignored.
        if (recipe != null && recipe.OpenWithType == default)
        {
            return;
        }

        // The analysis tab is selected before the files are opened in it.
        Instance._applicationEngine.ApplicationView.SelectTab(Recipe.AnalysisViewControl);
        Recipe.OpenWithRecipe(recipe, files);
    }

    #region Properties

    public static AppServices Instance => _instance;

    /// <summary>
    /// Accessor names differ from the view model types they return, so go by the type, not the
    /// name.
    /// </summary>
    public static ScannerViewModel Scan => Instance._scannerViewModel;

    public static AnalysisViewModel Recipe => Instance._analysisViewModel;

    public static RecipeViewModel Measure => Instance._recipeViewModel;

    public static HeadCalibrationViewModel Measurement => Instance._calibrationViewModel;

    public static ScanFooterViewModel Image => Instance._scanFooterViewModel;

    public static HeaderViewModel File => Instance._headerViewModel;

    public static ScanViewModel Stage => Instance._scanViewModel;

    public static RawImageViewModel RawImage => Instance._rawImageViewModel;

    public static PreviewCameraController Report => Instance._previewCameraController;

    public static MotorControlViewModel Calibration => Instance._motorControlViewModel;

    public static MainViewModel State => Instance._mainViewModel;

    public static AboutViewModel Theme => Instance._aboutViewModel;

    /// <summary>
    /// Created on first use: its view navigates to the help address when it is built.
    /// </summary>
    public static HelpBoxViewModel HelpBox => Instance._helpBoxViewModel ??= new HelpBoxViewModel();

    public static GlobalSettings Settings => Instance._settings;

    public static Logger Logger => _logger;

    #endregion

    #endregion

    #region Private functions

    private static void InitializeRecipes()
    {
        Measure.InitializeSensorOptions();
    }

    #endregion
}
