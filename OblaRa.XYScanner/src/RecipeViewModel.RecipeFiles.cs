/*
 * Manages recipe files and the estimates shown for the active recipe. A FileSystemWatcher keeps
 * the files list of .xys recipes in the settings folder current, and the user can load, delete or
 * save those files. RebuildJobs takes recipe2 from the first head and calls
 * NotifyAllPropertiesChanged, which refreshes bindings and layer counts, then calls
 * UpdateEstimatedTime. That in turn runs UpdateFileSizeEstimates and NotifyRecipeChanged. The
 * methods share recipe, recipe2, scannerRecipe, selectedFile and the dirty and change flags.
 * StartRecipeWatcher must set the watcher Path before ReloadRecipeFiles runs, because the reload
 * lists that path.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Linq;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using JalteVia.View;

internal partial class RecipeViewModel : ViewModelBase, INotifyPropertyChanged
{
    /// <summary>
    /// Refreshes every recipe-bound value: it syncs scanner state, raises change notifications,
    /// recounts the selected layers per output type, re-pushes the Z range, recomputes the
    /// estimates and redraws the chart.
    /// </summary>
    public void NotifyAllPropertiesChanged()
    {
        // The scanner step and native resolution are synced, and RecipeLength is copied into its
        // field, before any notification is raised, so handlers reading them during the
        // notifications see the updated values.
        scanner.SetStepX();
        SyncNativeResolution();
        recipeLength = RecipeLength;

        // Property names are read from the string table by index, so a bound property renamed
        // elsewhere needs its table entry to match, not just this list.
        OnPropertyChanged(StringTableLoader.GetString(12183));
        OnPropertyChanged(StringTableLoader.GetString(12204));
        OnPropertyChanged(StringTableLoader.GetString(12217));
        OnPropertyChanged(StringTableLoader.GetString(12213));
        OnPropertyChanged(StringTableLoader.GetString(12096));
        OnPropertyChanged(StringTableLoader.GetString(12124));
        OnPropertyChanged(StringTableLoader.GetString(12142));
        OnPropertyChanged(StringTableLoader.GetString(12135));
        OnPropertyChanged(StringTableLoader.GetString(12146));
        OnPropertyChanged(StringTableLoader.GetString(12047));
        OnPropertyChanged(StringTableLoader.GetString(12056));
        OnPropertyChanged(StringTableLoader.GetString(12074));
        OnPropertyChanged(StringTableLoader.GetString(12091));
        OnPropertyChanged(StringTableLoader.GetString(12086));
        OnPropertyChanged(StringTableLoader.GetString(11969));
        OnPropertyChanged(StringTableLoader.GetString(11996));
        OnPropertyChanged(StringTableLoader.GetString(12014));
        OnPropertyChanged(StringTableLoader.GetString(12024));
        OnPropertyChanged(StringTableLoader.GetString(11914));
        OnPropertyChanged(StringTableLoader.GetString(11929));
        OnPropertyChanged(StringTableLoader.GetString(11945));
        OnPropertyChanged(StringTableLoader.GetString(11954));
        OnPropertyChanged(StringTableLoader.GetString(11846));
        OnPropertyChanged(StringTableLoader.GetString(11861));
        OnPropertyChanged(StringTableLoader.GetString(11897));
        OnPropertyChanged(StringTableLoader.GetString(11784));
        OnPropertyChanged(StringTableLoader.GetString(11783));
        OnPropertyChanged(StringTableLoader.GetString(11805));
        OnPropertyChanged(StringTableLoader.GetString(11815));
        OnPropertyChanged(StringTableLoader.GetString(12135));
        OnPropertyChanged(StringTableLoader.GetString(8654));
        OnPropertyChanged(StringTableLoader.GetString(12146));
        OnPropertyChanged(StringTableLoader.GetString(8658));
        OnPropertyChanged(StringTableLoader.GetString(8684));
        OnPropertyChanged(StringTableLoader.GetString(8585));
        OnPropertyChanged(StringTableLoader.GetString(8605));
        OnPropertyChanged(StringTableLoader.GetString(8597));
        OnPropertyChanged(StringTableLoader.GetString(8634));
        OnPropertyChanged(StringTableLoader.GetString(12074));
        OnPropertyChanged(StringTableLoader.GetString(8527));
        OnPropertyChanged(StringTableLoader.GetString(8528));
        OnPropertyChanged(StringTableLoader.GetString(8552));
        OnPropertyChanged(StringTableLoader.GetString(8573));
        OnPropertyChanged(StringTableLoader.GetString(8478));
        OnPropertyChanged(StringTableLoader.GetString(8487));
        OnPropertyChanged(StringTableLoader.GetString(8392));
        OnPropertyChanged(StringTableLoader.GetString(8427));
        OnPropertyChanged(StringTableLoader.GetString(8444));
        OnPropertyChanged(StringTableLoader.GetString(8329));
        OnPropertyChanged(StringTableLoader.GetString(8332));
        OnPropertyChanged(StringTableLoader.GetString(12142));
        OnPropertyChanged(StringTableLoader.GetString(8344));
        OnPropertyChanged(StringTableLoader.GetString(8354));
        OnPropertyChanged(StringTableLoader.GetString(8372));
        OnPropertyChanged(StringTableLoader.GetString(8258));
        OnPropertyChanged(StringTableLoader.GetString(8280));
        OnPropertyChanged(StringTableLoader.GetString(8295));
        OnPropertyChanged(StringTableLoader.GetString(8304));
        OnPropertyChanged(StringTableLoader.GetString(8195));
        OnPropertyChanged(StringTableLoader.GetString(8198));
        OnPropertyChanged(StringTableLoader.GetString(8235));
        OnPropertyChanged(StringTableLoader.GetString(8240));
        OnPropertyChanged(StringTableLoader.GetString(9160));
        OnPropertyChanged(StringTableLoader.GetString(9157));
        OnPropertyChanged(StringTableLoader.GetString(9180));
        OnPropertyChanged(StringTableLoader.GetString(9185));
        OnPropertyChanged(StringTableLoader.GetString(9200));
        OnPropertyChanged(StringTableLoader.GetString(9102));
        OnPropertyChanged(StringTableLoader.GetString(9094));
        OnPropertyChanged(StringTableLoader.GetString(9108));
        OnPropertyChanged(StringTableLoader.GetString(9124));
        OnPropertyChanged(StringTableLoader.GetString(9139));
        OnPropertyChanged(StringTableLoader.GetString(9140));
        OnPropertyChanged(StringTableLoader.GetString(9024));
        OnPropertyChanged(StringTableLoader.GetString(9040));
        OnPropertyChanged(StringTableLoader.GetString(9056));
        OnPropertyChanged(StringTableLoader.GetString(9077));
        OnPropertyChanged(StringTableLoader.GetString(8964));
        OnPropertyChanged(StringTableLoader.GetString(9001));
        OnPropertyChanged(StringTableLoader.GetString(9016));
        OnPropertyChanged(StringTableLoader.GetString(8909));
        OnPropertyChanged(StringTableLoader.GetString(8924));
        OnPropertyChanged(StringTableLoader.GetString(8935));
        OnPropertyChanged(StringTableLoader.GetString(8843));
        OnPropertyChanged(StringTableLoader.GetString(8838));
        OnPropertyChanged(StringTableLoader.GetString(8848));
        OnPropertyChanged(StringTableLoader.GetString(8867));
        OnPropertyChanged(StringTableLoader.GetString(8887));
        OnPropertyChanged(StringTableLoader.GetString(8794));
        OnPropertyChanged(StringTableLoader.GetString(8788));
        OnPropertyChanged(StringTableLoader.GetString(8804));
        OnPropertyChanged(StringTableLoader.GetString(8714));
        OnPropertyChanged(StringTableLoader.GetString(8721));
        OnPropertyChanged(StringTableLoader.GetString(8748));
        OnPropertyChanged(StringTableLoader.GetString(8758));
        OnPropertyChanged(StringTableLoader.GetString(9690));
        OnPropertyChanged(StringTableLoader.GetString(9704));
        OnPropertyChanged(StringTableLoader.GetString(9715));
        OnPropertyChanged(StringTableLoader.GetString(9600));
        OnPropertyChanged(StringTableLoader.GetString(9635));
        OnPropertyChanged(StringTableLoader.GetString(9544));
        OnPropertyChanged(StringTableLoader.GetString(9553));
        OnPropertyChanged(StringTableLoader.GetString(9598));
        OnPropertyChanged(StringTableLoader.GetString(9499));
        OnPropertyChanged(StringTableLoader.GetString(9508));

        // Calibration listeners are told the position changed after the bulk notifications have
        // been raised.
        AppServices.Calibration.NotifyPositionChanged();

        if (recipe2 != null)
        {
            // Update the resulting calculated value.
            SurLayersSelected = recipe2.CountNumberOfSelectedLayers<SurOut>();
            // These four counts also drive SaveRecipeToPath, which adds one Bmp output to each
            // head when all of them are zero.
            PcdLayersSelected = recipe2.CountNumberOfSelectedLayers<PcdOut>();
            BmpLayersSelected = recipe2.CountNumberOfSelectedLayers<BmpOut>();
            CsvLayersSelected = recipe2.CountNumberOfSelectedLayers<CSVOut>();
        }

        // Update the estimated scan time, otherwise the dependent parameters are not updated when change.
        MasterExplanation = IsMasterJobSelected ? string.Empty : "Scan time is only estimated for master job";
        // Assigning ZRange to itself runs its setter again with the current value.
        ZRange = ZRange;
        PushZRangeToController();
        UpdateEstimatedTime();

        if (recipe2 != null)
        {
            // The chart is drawn only when a head recipe is present.
            RecipesPanel.ShowScannerChart(scanner, recipe2, scannerRecipe, IsStitchingEnabled);
        }
        // Writes the scanner's support flag for the keyed parameter into isHalfStepEnabled through
        // the out argument.
        Scanner.GetParameterSupport(StringTableLoader.GetString(9439), out isHalfStepEnabled);
    }

    public void ReleaseScanner()
    {
        // Only asks the panel's chart factory to refresh the chart.
        RecipesPanel.chartFactory.RefreshChart();
    }

    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name =
        "FullTrust")]
    private void StartRecipeWatcher()
    {
        // The recipe section is expanded and the list emptied before the folder is checked, so a
        // failed Path assignment leaves an empty list on display.
        IsRecipeExpanded = true;

        files.Clear();

        try
        {
            // FileSystemWatcher.Path throws when the folder does not exist. In that case the
            // method returns without subscribing handlers or enabling events, so no reload ever
            // happens.
            recipeFolderWatcher.Path = AppServices.Settings.RecipeFolder;
        }
        catch (Exception)
        {
            return;
        }

        /* Watch for changes in LastAccess and LastWrite times, and
            for renaming/creating/deleting files or directories. */
        recipeFolderWatcher.NotifyFilter =
            NotifyFilters.FileName | NotifyFilters.DirectoryName
                                   | NotifyFilters.LastWrite | NotifyFilters.LastAccess;

        // Only .xys files raise events, which matches the pattern ReloadRecipeFiles lists.
        recipeFolderWatcher.Filter = "*.xys";

        // Created, Changed and Deleted all share one handler that reloads the whole list, so a
        // single save that raises several events reloads several times.
        recipeFolderWatcher.Changed += OnRecipeFolderChanged;
        recipeFolderWatcher.Created += OnRecipeFolderChanged;
        recipeFolderWatcher.Deleted += OnRecipeFolderChanged;

        // Add files.
        ReloadRecipeFiles();

        // Monitor recipe folder.
        recipeFolderWatcher.EnableRaisingEvents = true;
    }

    /// <summary>
    /// Define actions that shall happen if the folder content change.
    /// </summary>
    /// <param name="sender">Ignored data.</param>
    /// <param name="e">Ignored data.</param>
    private void OnRecipeFolderChanged(object sender, FileSystemEventArgs e)
    {
        // Refresh the view that nested in the visual branch.
        var uiDispatcher = Dispatcher;
        // With no dispatcher the change cannot be marshalled to the UI thread, so the event is
        // dropped.
        if (uiDispatcher == null)
        {
            return;
        }

        try
        {
            // Watcher events arrive on a background thread. Invoke runs the reload synchronously
            // on the UI thread, where the bound files collection can be changed.
            uiDispatcher.Invoke(new Action(ReloadRecipeFiles));
        }
        catch (Exception exception)
        {
            // A failed reload, for example a folder that has vanished, is written to the console
            // instead of escaping into the watcher thread.
            Console.WriteLine(exception);
        }
    }

    private void ReloadRecipeFiles()
    {
        string fileNameWithoutExtension;
        // A null selection makes the lifted comparison false, so nothing is reselected later; an
        // empty name is treated the same way.
        if (SelectedListViewItem?.Name.Length > 0)
        {
            fileNameWithoutExtension = Path.GetFileNameWithoutExtension(SelectedListViewItem?.Name);
        }
        else
        {
            fileNameWithoutExtension = null;
        }

        files.Clear();

        var directoryInfo = new DirectoryInfo(recipeFolderWatcher.Path);
        // Files are sorted by name with the default string comparer; the list shows names without
        // extension and times formatted as yyyy-MM-dd-HH:mm:ss.
        var fileInfo = directoryInfo.GetFiles("*.xys").OrderBy(p => p.Name).ToArray();
        for (int i = 0; i < fileInfo.Length; i++)
        {
            RecipeSelectViewModel.RecipeFileItem model = new RecipeSelectViewModel.RecipeFileItem
            {
                Name = Path.GetFileNameWithoutExtension(fileInfo[i].Name),
                Time = fileInfo[i].LastWriteTime.ToString("yyyy-MM-dd-HH:mm:ss"),
                FullPath = fileInfo[i].DirectoryName + "\\" + fileInfo[i].Name
            };
            files.Add(model);
        }

        // Restores the earlier selection by a case-sensitive match on the name without extension.
        // If the file is gone, SelectedListViewItem is left untouched.
        if (fileNameWithoutExtension == null)
        {
            return;
        }
        foreach (var L in FilesCollection)
        {
            if (!fileNameWithoutExtension.Equals(Path.GetFileNameWithoutExtension(L.Name)))
            {
                continue;
            }
            SelectedListViewItem = L;
            break;
        }
    }

    /// <summary>
    /// Deletes the selected .xys file and any .txt file beside it with the same base name, after a
    /// Yes/No prompt that defaults to No.
    /// </summary>
    private void DeleteSelectedRecipe()
    {
        if (selectedFile?.FullPath == null)
        {
            return;
        }

        // The exact, case-sensitive name defaultsettings is protected and only gets an information
        // box.
        if (!selectedFile.Name.Equals("defaultsettings"))
        {
            if (MessageService.ShowMessageBox("Are you sure that you want to delete recipe " + selectedFile.Name + "?", "", new FSMessageBoxOptions { Style = FSMessageBoxStyle.YesNo, Severity = FSMessageSeverity.Warning, Default = FSMessageBoxDefaultButton.No }) != FSMessageBoxResult.Yes)
            {
                return;
            }
            // The field isDirty is raised for the duration of the delete and cleared at the end,
            // bypassing the IsDirty property. An exception from File.Delete leaves it set.
            isDirty = true;
            HasChanges = false;
            File.Delete(selectedFile.FullPath);
            // For example C:\r\a.xys maps to C:\r\a.txt; File.Exists keeps the second delete from
            // running when there is no companion file.
            string recipeToDelete = Path.ChangeExtension(selectedFile.FullPath, ".txt");
            if ((recipeToDelete != null) && File.Exists(recipeToDelete))
            {
                File.Delete(recipeToDelete);
            }

            ResetUI(false);
            // recipePath is the field value, not the deleted file, so the settings point back at
            // it and are saved before measurement is reinitialised.
            AppServices.Settings.RecipePath = recipePath;
            AppServices.Settings.Save();

            SelectedJob = StringTableLoader.GetString(9291);
            AppServices.Image.InitializeMeasurement(false, true);
            PushZRangeToController();
            isDirty = false;
        }
        else
        {
            MessageService.ShowMessageBox("Is not possible to delete this firsts recipes.", "", null);
        }
    }

    /// <summary>
    /// Writes the in-memory recipe into the selected file, then, if that file differs from the one
    /// in settings, asks whether to make it the settings recipe path.
    /// </summary>
    private void LoadSelectedRecipe2()
    {
        // Set first so the dirty state covers the whole operation; the error paths clear it again.
        IsDirty = true;

        if (selectedFile?.FullPath == null)
        {
            return;
        }
        if (selectedFile.Name.Equals("defaultsettings"))
        {
            MessageService.ShowMessageBox("Is not possible to select this firsts recipes.", "", new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
            IsDirty = false;
            return;
        }

        try
        {
            // Any exception from the write, including from calibration or XML output, shows the
            // error box and ends the load.
            SaveRecipeToPath(selectedFile.FullPath);
            AppServices.Scan.ShowRecipeInfo = true;
        }
        catch (Exception)
        {
            MessageService.ShowMessageBox("Is not possible to select this firsts recipes.", "", new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
            IsDirty = false;
            return;
        }

        string oldRecipeName = Path.GetFileNameWithoutExtension(AppServices.Settings.RecipePath);
        string newSelectRecipeName = Path.GetFileNameWithoutExtension(selectedFile.FullPath);

        // When the selected file is already the settings recipe, measurement is reinitialised
        // without a prompt.
        if ((oldRecipeName != null) && oldRecipeName.Equals(newSelectRecipeName))
        {
            AppServices.Image.InitializeMeasurement(false, true);
            HasChanges = false;
            IsDirty = false;
            ResetUI(false);
            return;
        }
        // Answering No clears HasChanges but keeps the old settings path, and the selected file
        // has already been overwritten.
        if (MessageService.ShowMessageBox("Write the " + newSelectRecipeName + " recipe on the hard drive?", "", new FSMessageBoxOptions { Style = FSMessageBoxStyle.YesNo, Severity = FSMessageSeverity.Warning, Default = FSMessageBoxDefaultButton.No }) != FSMessageBoxResult.Yes)
        {
            HasChanges = false;
            return;
        }

        AppServices.Settings.RecipePath = selectedFile.FullPath;
        AppServices.Settings.Save();
        AppServices.Image.InitializeMeasurement(false, true);
        HasChanges = false;
        IsDirty = false;
        ResetUI(false);
    }

    /// <summary>
    /// Writes recipe and scannerRecipe to path after normalising head and job parameters. It
    /// returns without writing when the directory contains the string-table text.
    /// </summary>
    public void SaveRecipeToPath(string path)
    {
        string directory = Path.GetDirectoryName(path);
        if (directory != null && directory.Contains(StringTableLoader.GetString(10156)))
        {
            return;
        }

        UpdateSystemCalibration(recipe2.BatchParameters);

        // This is set on recipe2's product, while the loop below updates every head of recipe.
        recipe2.Product.ChangeDelayNoMovement = 2;
        foreach (var head in recipe.Heads)
        {
            // Integer division: a line height of 10 gives 200 extra lines at both start and end, a
            // height of 3 gives 666, and a height of 0 throws DivideByZeroException.
            int extraLines = 2000 / head.Value.BatchParameters.LineHeightInMicrometers;
            head.Value.BatchParameters.ExtraLinesStart = extraLines;
            head.Value.BatchParameters.ExtraLinesEnd = extraLines;

            int firLength = head.Value.HeadParameters.PeakCore.FirLength;
            // A zero AveragingFirLength is filled from FirLength; otherwise AveragingFirLength is
            // the source for DetectionFilterLength. For example FirLength 7 with both others 0
            // makes both 7, while Averaging 5 with Detection 0 sets Detection to 5.
            if (head.Value.HeadParameters.PeakCore.AveragingFirLength == 0)
            {
                head.Value.HeadParameters.PeakCore.AveragingFirLength = firLength;
            }
            else
            {
                firLength = head.Value.HeadParameters.PeakCore.AveragingFirLength;
            }
            if (head.Value.HeadParameters.PeakCore.DetectionFilterLength == 0)
            {
                head.Value.HeadParameters.PeakCore.DetectionFilterLength = firLength;
            }

            // recipe2's jobs are rewritten on every head iteration with the same formula, so the
            // result does not depend on the head count.
            foreach (var job in recipe2.BatchParameters.BatchJobs)
            {
                extraLines = 2000 / job.Value.LineHeightInMicrometers;
                job.Value.ExtraLinesStart = extraLines;
                job.Value.ExtraLinesEnd = extraLines;
            }

            // When no output of any type is selected, each head gets one Bmp output, so the
            // written recipe always has an output.
            if (BmpLayersSelected == 0 && PcdLayersSelected == 0 && SurLayersSelected == 0 && CsvLayersSelected == 0)
            {
                head.Value.SetOutputs<BmpOut>(1, default(Value));
            }
        }

        bool restoreXRes = false;
        //Since the UI temporarily uses zero XRes for some calculations we need to take care with the correct X-Res for the recipe
        //We save the value we want the X-Res to have initially, we create the document without the Unusable X-Resolution value
        //and then restore the old value after the recipe has been created.

        var oldXRes = recipe2.HeadParameters.Filtering.XResolution;
        // First() on an empty Heads collection throws InvalidOperationException before the null
        // check is reached.
        if (RecipeXRes <= MinimumXRes && recipe.Heads?.Values.First()?.HeadParameters.Filtering.XResolution != null)
        {
            foreach (var head in recipe.Heads.Values)
            {
                head.HeadParameters.Filtering.XResolution = 0;
            }
            restoreXRes = true;
        }

        // Both writers receive the same path, with recipe written first.
        recipe.ToXml(path);

        scannerRecipe.Save(path);

        // The restore runs only after both writes return; an exception from either leaves
        // XResolution at 0. Every head gets recipe2's earlier value, not its own.
        if (restoreXRes)
        {
            // Update to the recipe X-Resolution
            foreach (var head in recipe.Heads.Values)
            {
                head.HeadParameters.Filtering.XResolution = oldXRes;
            }
        }
    }

    /// <summary>
    ///   Save a file with a new name based on the once loaded.
    /// </summary>
    private void ShowRecipeSaveAs()
    {
        // The save-as dialog works on the live recipe and scannerRecipe objects. When it
        // completes, its Completed event hands control to context.ApplyRecipeSaveAs.
        RecipeSaveAsContext context = new RecipeSaveAsContext { Owner = this };
        confirmationAnswered = true;
        RecipeSaveViewModel saveAsViewModel = new RecipeSaveViewModel(AppServices.Settings.RecipeFolder, recipe, scannerRecipe);
        context.RecipeSaveAsView = new RecipeSaveAs
        {
            DataContext = saveAsViewModel
        };

        saveAsViewModel.Completed += context.ApplyRecipeSaveAs;
        applicationEngine.ApplicationView.ShowIndependently(context.RecipeSaveAsView, true, true, false, null);
    }

    /// <summary>
    /// Builds the EstimatedTime text and its help text from the scanner duration estimates, and
    /// refreshes the file sizes along the way.
    /// </summary>
    private void UpdateEstimatedTime()
    {
        if (recipe2 == null)
        {
            return;
        }

        RecipesPanel.ShowScannerChart(scanner, recipe2, scannerRecipe, IsStitchingEnabled);
        TimeSpan duration = ScannerLink.EstimateTotalDuration(recipe2, scanner);

        string durationText;
        // TimeSpan.Hours is the hours component (0 to 23), so 1:30:00 uses the first format and
        // 0:45:00 the second. One day and five minutes also has Hours 0 and uses the second
        // format.
        if (duration.Hours != 0)
        {
            durationText = string.Format(StringTableLoader.GetString(10168), duration);
        }
        else
        {
            durationText = string.Format(StringTableLoader.GetString(10057), duration);
        }
        EstimatedTime = StringTableLoader.GetString(10054) + durationText;

        // Only the two flags are used from the estimate for SelectedJob; its returned duration is
        // ignored.
        ScannerLink.EstimateBatchDuration(recipe2, scanner, out bool isFrameRateLimited, out bool isEstimateExact, SelectedJob);
        UpdateFileSizeEstimates();

        string help = StringTableLoader.GetString(10069);
        // The help text gets one suffix for an inexact estimate, then exactly one of three further
        // suffixes. An exact estimate always ends in 9985. An inexact one ends in 9985 when
        // frame-rate limited with a pulse width under 1.1, in 10005 when frame-rate limited with a
        // wider pulse, and in 10044 when not limited.
        if (!isEstimateExact)
        {
            help += StringTableLoader.GetString(10085);
        }

        if (isFrameRateLimited)
        {
            if (isEstimateExact || recipe2.HeadParameters.LedPulseWidth < 1.1)
            {
                help += StringTableLoader.GetString(9985);
            }
            else
            {
                help += StringTableLoader.GetString(10005);
            }
        }
        else if (isEstimateExact)
        {
            help += StringTableLoader.GetString(9985);
        }
        else
        {
            help += StringTableLoader.GetString(10044);
        }
        EstimatedTimeHelp = help;
    }

    private void MarkRecipeEdited()
    {
        // Also raises NotifyRecipeChanged, through UpdateFileSizeEstimates.
        HasChanges = true;
        UpdateFileSizeEstimates();
    }

    /// <summary>
    /// Estimates the per-file size for each output type from the point count and sets a display
    /// text and a color string for each.
    /// </summary>
    private void UpdateFileSizeEstimates()
    {
        const int sizeWarningLimitGb = 5;

        BatchParameters batchParameters = recipe2?.BatchParameters;
        if (batchParameters == null)
        {
            return;
        }

        long numberOfPoints = batchParameters.EstimateNumberOfPoints();

        int layers = recipe2.CountNumberOfSelectedLayers<SurOut>();
        // Sur uses 8 bytes per point plus 2000. For example 200,000,000 points gives 1,600,002,000
        // bytes.
        long fileSize = numberOfPoints * 8 + 2000;
        // A disabled output counts as zero layers; its size text is then the "none" string and its
        // color never warns.
        if (!IsSur1OutputEnabled)
        {
            layers = 0;
        }
        FileSizeSur = FormatFileSize(layers, fileSize);
        // The warning is checked only when one file exceeds 1e9 bytes. Truncation happens before
        // multiplying: 1,600,002,000 bytes gives 1, and with 6 layers 6 exceeds the limit of 5 and
        // selects 9946, while 4 layers gives 4 and keeps 9920.
        if (fileSize > 1000000000)
        {
            long totalSizeGb = fileSize / 1000 / 1000 / 1000;
            totalSizeGb *= layers;
            FileSizeSurColor = totalSizeGb > sizeWarningLimitGb ? StringTableLoader.GetString(9946) : StringTableLoader.GetString(9920);
        }
        else
        {
            FileSizeSurColor = StringTableLoader.GetString(9920);
        }

        layers = recipe2.CountNumberOfSelectedLayers<BmpOut>();
        // Bmp uses 1 byte per point plus 2000.
        fileSize = numberOfPoints + 2000;
        if (!IsBmp1OutputEnabled)
        {
            layers = 0;
        }
        FileSizeBmp = FormatFileSize(layers, fileSize);
        if (fileSize > 1000000000)
        {
            long totalSizeGb = fileSize / 1000 / 1000 / 1000;
            totalSizeGb *= layers;
            FileSizeBmpColor = totalSizeGb > sizeWarningLimitGb ? StringTableLoader.GetString(9946) : StringTableLoader.GetString(9920);
        }
        else
        {
            FileSizeBmpColor = StringTableLoader.GetString(9920);
        }

        layers = recipe2.CountNumberOfSelectedLayers<PcdOut>();
        // Pcd uses 16 bytes per point plus 500.
        fileSize = numberOfPoints * 4 * 4 + 500;
        if (!IsPcd1OutputEnabled)
        {
            layers = 0;
        }
        FileSizePcd = FormatFileSize(layers, fileSize);
        if (fileSize > 1000000000)
        {
            long totalSizeGb = fileSize / 1000 / 1000 / 1000;
            totalSizeGb *= layers;
            FileSizePcdColor = totalSizeGb > sizeWarningLimitGb ? StringTableLoader.GetString(9946) : StringTableLoader.GetString(9920);
        }
        else
        {
            FileSizePcdColor = StringTableLoader.GetString(9920);
        }

        layers = recipe2.CountNumberOfSelectedLayers<CSVOut>();
        // Csv uses 40 bytes per point with no fixed overhead.
        fileSize = numberOfPoints * 10 * 4;
        if (!IsCsv1OutputEnabled)
        {
            layers = 0;
        }
        FileSizeCsv = FormatFileSize(layers, fileSize);
        if (fileSize > 1000000000)
        {
            long totalSizeGb = fileSize / 1000 / 1000 / 1000;
            totalSizeGb *= layers;
            FileSizeCsvColor = totalSizeGb > sizeWarningLimitGb ? StringTableLoader.GetString(9946) : StringTableLoader.GetString(9920);
        }
        else
        {
            FileSizeCsvColor = StringTableLoader.GetString(9920);
        }

        // Raised after all eight size and color properties are updated, so listeners see a
        // consistent set.
        NotifyRecipeChanged();
    }

    /// <summary>
    /// Returns the "none" string for zero layers. Otherwise it returns the size alone for one
    /// layer, or a layer-count prefix followed by the size for two or more. A negative size is
    /// shown as 0.
    /// </summary>
    private string FormatFileSize(int layerCount, long fileSize)
    {
        if (layerCount == 0)
        {
            return StringTableLoader.GetString(9950);
        }

        if (fileSize < 0)
        {
            fileSize = 0;
        }

        string text;
        if (layerCount == 1)
        {
            text = FormatByteCount(fileSize);
        }
        else
        {
            text = string.Format(StringTableLoader.GetString(9948), layerCount) + FormatByteCount(fileSize);
        }
        return text;
    }

    /// <summary>
    /// Picks the unit by strict thresholds with truncating division. For example 1,600,002,000
    /// shows 1 in the GB format, 5,000,000 shows 5 in the MB format, 1,000,000 shows 1000 in the KB
    /// format and 999 shows 0.
    /// </summary>
    private static string FormatByteCount(long byteCount)
    {
        string text;
        if (byteCount > 1000000000)
        {
            text = string.Format(StringTableLoader.GetString(9941), byteCount / 1000 / 1000 / 1000);
        }
        else if (byteCount > 1000000)
        {
            text = string.Format(StringTableLoader.GetString(9959), byteCount / 1000 / 1000);
        }
        else
        {
            text = string.Format(StringTableLoader.GetString(9969), byteCount / 1000);
        }
        return text;
    }

    private void ShowMinidoc()
    {
        // The handler owns both the view model and the view; its confirm and cancel methods are
        // wired before the view is shown.
        MiniDocSelectHandler handler = new MiniDocSelectHandler { Owner = this };
        handler.MiniDocViewModel = new MiniDocSelectViewModel();
        handler.SelectMiniDocView = new SelectMinidocView { DataContext = handler.MiniDocViewModel };

        handler.MiniDocViewModel.OkCompleted += handler.ConfirmMiniDoc;
        handler.MiniDocViewModel.CancelCompleted += handler.CancelMiniDoc;

        applicationEngine.ApplicationView.ShowIndependently(handler.SelectMiniDocView, true, true, false, null);
    }

    private void BrowseResultsFolder()
    {
        var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
        // Cancelling leaves ResultsCsvFolder unchanged.
        if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return;
        }
        ResultsCsvFolder = folderDialog.SelectedPath;
        // The notification is raised explicitly with a literal name after the assignment.
        OnPropertyChanged("ResultsCsvFolder");
    }

    private void ShowAddNewJob()
    {
        AddJobContext context = new AddJobContext { Owner = this };
        // The new-job dialog works on the live recipe and scannerRecipe; context.AddJob runs when
        // it completes.
        BatchJobViewModel addNewJobViewModel = new BatchJobViewModel(recipe, scannerRecipe);
        context.AddNewJobView = new AddNewJob()
        {
            DataContext = addNewJobViewModel
        };
        addNewJobViewModel.Completed += context.AddJob;

        try
        {
            applicationEngine.ApplicationView.ShowIndependently(context.AddNewJobView, true, true, false, null);
        }
        catch (NullReferenceException nullReferenceException)
        {
            // A NullReferenceException while showing the view is logged at info level and the job
            // is not added; other exceptions propagate.
            Logger.Info("Unexpected scenario occured while trying to add a new job: " + nullReferenceException.Message);
        }
    }

    private void DeleteSelectedJob()
    {
        // The prompt defaults to No, and only Yes removes the job named by selectedBatchJobName.
        var answer = MessageService.ShowMessageBox(StringTableLoader.GetString(9890) + selectedBatchJobName + " to be deleted. Are you sure you want to delete?", "", new FSMessageBoxOptions { Style = FSMessageBoxStyle.YesNo, Severity = FSMessageSeverity.Warning, Default = FSMessageBoxDefaultButton.No });
        if (answer != FSMessageBoxResult.Yes)
        {
            return;
        }

        recipe2.BatchParameters.BatchJobs.Remove(selectedBatchJobName);
        HasChanges = true;
        // The selection is moved to the table-string entry before the job list is rebuilt, so it
        // never points at the removed job.
        SelectedJob = StringTableLoader.GetString(9822);
        RebuildJobs();
        ResetUI(false);
    }

    /// <summary>
    /// Makes the first head of recipe the active recipe2 and rebuilds Jobs from its batch jobs. The
    /// return inside the loop means later heads are never used, and with no heads nothing changes.
    /// </summary>
    private void RebuildJobs()
    {
        if (recipe == null)
        {
            return;
        }

        foreach (var L in recipe.Heads)
        {
            recipe2 = L.Value;
            ApplyHalfStepSweepWidth(recipe2, IsHalfStepScanEnabled);

            // An X resolution with magnitude below 0.1, such as 0 or 0.05, is replaced by the
            // scanner's native value. The two dependent properties are then notified.
            if (Math.Abs(recipe2.HeadParameters.Filtering.XResolution) < 1e-1)
            {
                recipe2.HeadParameters.Filtering.XResolution = scanner.NativeXResolution;
                OnPropertyChanged("DisableStitch");
                OnPropertyChanged("X1Start");
            }

            Jobs.Clear();
            // The fixed table-string entry always comes first, followed by one item per batch-job
            // key in the dictionary's enumeration order.
            Jobs.Add(new JobItem(StringTableLoader.GetString(9848)));
            foreach (var job in recipe2.BatchParameters.BatchJobs)
            {
                Jobs.Add(new JobItem(job.Key));
            }
            // The full refresh runs after Jobs is rebuilt, so estimates use the new recipe2.
            NotifyAllPropertiesChanged();
            return;
        }
    }

    private void SetSelectedJob(string job)
    {
        // Goes through the SelectedJob property so its setter runs.
        SelectedJob = job;
    }

    public void ShowCameraPreview()
    {
        // This is checked before InitializeViews, so the image is added to the grid only the
        // first time. Later calls do not add it again.
        bool isPreviewMissing = AppServices.Report.previewCameraSignalView == null;
        // InitializeViews runs on every call, but the preview view is added to the grid only when
        // it was null beforehand.
        AppServices.Report.InitializeViews();

        if (isPreviewMissing)
        {
            // The height view is switched to intensity only on the first add, together with the
            // grid insertion.
            AppServices.Stage.HeightView.IsIntensity = true;
            RecipesPanel.GridCameraSignalPreview.Children.Add(AppServices.Report.previewCameraSignalView);
            OnPropertyChanged(StringTableLoader.GetString(9841));
        }

        // Preview mode is applied on every call, before the intensity and LED handlers are
        // attached.
        ApplyPreviewMode(true);

        AppServices.Stage.HeightView.IntensityChangedEvent += OnIntensityChanged;
        AppServices.Stage.LedDurationChanged += OnLedPulseWidthChanged;
    }

    private void OnLedPulseWidthChanged(double ledDuration)
    {
        // Copies the stage's LED duration into LedPulseWidth, whose value also selects one of the
        // help texts in UpdateEstimatedTime.
        LedPulseWidth = ledDuration;
    }
}
