/*
 * Exposes a scanner recipe's scan and head settings as bindable view-model properties, reading
 * from and writing to the loaded recipe held in recipe2 and scannerRecipe. For most properties,
 * IsMasterJobSelected decides the target: the master BatchParameters, or the batch job that
 * FindBatchJobRecipe looks up by selectedBatchJobName. Setters clamp the input, return early when
 * the stored value would not change, set HasChanges, and raise OnPropertyChanged for the property
 * and for the properties derived from it. Depending on the property, a setter then refreshes the
 * time and file-size estimates, redraws the chart through RecipesPanel.ShowScannerChart, or sends
 * head parameters to the device through ApplyRecipeToHardware. The recipeLength field is shared by
 * both the master and the job branches of RecipeYRes and RecipeLength.
 */
using static JalteVia.ViewModel.UserManagementViewModel;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.ViewModel;
using System;

internal partial class RecipeViewModel : ViewModelBase
{
    /// <summary>
    /// X resolution is stored once in the head parameters' Filtering and copied into every batch
    /// job, so it is the same whether or not a job is selected.
    /// </summary>
    public double RecipeXRes
    {
        get
        {
            // With no recipe loaded, the getter reports 0 and touches nothing.
            if (recipe2 is null)
            {
                return 0;
            }
            // Creates Filtering on first read so that this getter, and later the setter, can
            // dereference it.
            if (recipe2.HeadParameters.Filtering is null)
            {
                recipe2.HeadParameters.Filtering = new Filtering();
            }
            // The getter also writes: a stored resolution below the scanner's native one is raised
            // to it. For example, stored 5 with native 10 becomes 10, is notified, and 10 is
            // returned.
            if (recipe2.HeadParameters.Filtering.XResolution < scanner.NativeXResolution)
            {
                recipe2.HeadParameters.Filtering.XResolution = scanner.NativeXResolution;
                OnPropertyChanged(nameof(RecipeXRes));
            }

            return recipe2.HeadParameters.Filtering.XResolution;
        }
        set
        {
            try
            {
                // Despite its name, oldValue is the distance between the stored and the new
                // resolution. Differences of 0.1 or less are ignored, so setting 10.05 over 10
                // keeps 10.
                double oldValue = Math.Abs(recipe2.HeadParameters.Filtering.XResolution - value);
                double eps = 0.1;
                if (oldValue > eps)
                {
                    HasChanges = true;

                    recipe2.HeadParameters.Filtering.XResolution = value;
                }

                // Also change resolution of batch jobs
                foreach (var job in recipe2.BatchParameters.BatchJobs)
                {
                    // Each batch job gets the same value under the same 0.1 tolerance, so the jobs
                    // follow the master even when the master itself was already equal.
                    if (Math.Abs(job.Value.HeadParameters.Filtering.XResolution - value) > eps)
                    {
                        HasChanges = true;
                        job.Value.HeadParameters.Filtering.XResolution = value;
                    }
                }
                // HasChanges may already be true from an earlier edit, in which case the refresh
                // below runs even if this set stored nothing.
                if (HasChanges)
                {
                    // The sweep width depends on the resolution, so it is reapplied, with the
                    // current half-step setting, before the dependent properties are notified.
                    ApplyHalfStepSweepWidth(recipe2, IsHalfStepScanEnabled);
                    OnPropertyChanged(nameof(RecipeWidth));
                    OnPropertyChanged(nameof(RecipeXRes));
                    OnPropertyChanged(nameof(RecipeStartX));
                    OnPropertyChanged(nameof(RecipeStartY));
                    // These notifications use property names taken from the string table.
                    OnPropertyChanged(StringTableLoader.GetString(12953));

                    OnPropertyChanged(StringTableLoader.GetString(12970));

                    UpdateEstimatedTime();

                    UpdateFileSizeEstimates();
                }
            }
            catch (NullReferenceException ex)
            {
                // A null anywhere along recipe2, Filtering or BatchJobs lands here. Values written
                // before the throw stay, and no notifications are raised.
                Logger.Error("Error reading storned power values" + ex.Message);
            }
        }
    }

    /// <summary>
    /// Lower bound for the Y resolution, read directly from the application settings.
    /// </summary>
    public int RecipeYResMin
    {
        get => AppServices.Settings.YResolutionMin;
    }

    /// <summary>
    /// Y resolution is the line height in micrometres, stored per master or per job, unlike the
    /// shared X resolution.
    /// </summary>
    public double RecipeYRes
    {
        get
        {
            if (IsMasterJobSelected)
            {
                BatchParameters batchRecipe = recipe2?.BatchParameters;
                if (batchRecipe is not null)
                {
                    return batchRecipe.LineHeightInMicrometers;
                }
                return 0;
            }
            // If recipe2 is null, the whole chain yields null and the getter falls through to 0.
            BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
            if (batchJobRecipe is not null)
            {
                return batchJobRecipe.LineHeightInMicrometers;
            }
            return 0;
        }
        set
        {
            if (IsMasterJobSelected)
            {
                BatchParameters batchRecipe = recipe2?.BatchParameters;
                if (batchRecipe is not null)
                {
                    // The current length is captured before the line height changes, so that
                    // MaxLines can be recomputed to keep roughly the same scan length.
                    double length = recipeLength;
                    int oldYres = batchRecipe.LineHeightInMicrometers;
                    // The comparison and the stored value both use the value truncated to int, so
                    // 20.7 is treated as 20.
                    if (oldYres != (int)value) HasChanges = true;
                    batchRecipe.LineHeightInMicrometers = (int)value;

                    var headParameters = recipe2?.HeadParameters;
                    if (headParameters is not null)
                    {
                        // PulseDivider is the line height divided by the encoder pulse width,
                        // truncated. For example, 20 µm with a pulse width of 5 gives 4.
                        headParameters.PulseDivider = (int)(batchRecipe.LineHeightInMicrometers / headParameters.EncoderPulseWidth);
                        // MaxLines is the line count that fits the length, rounded down. For
                        // example, a length of 100000 with a 20 µm line height gives 5000.
                        batchRecipe.MaxLines = (long)(int)(length / batchRecipe.LineHeightInMicrometers);
                        // If the lines overshoot LengthMaximum, they are recomputed from
                        // LengthMaximum by integer division. For example, 300000 with 7 µm lines
                        // gives 42857.
                        if (batchRecipe.LineHeightInMicrometers * batchRecipe.MaxLines > LengthMaximum)
                        {
                            batchRecipe.MaxLines = (long)(int)LengthMaximum / batchRecipe.LineHeightInMicrometers;
                        }
                        // RecipeLength is derived from line height and MaxLines, so it must be
                        // refreshed after either changes.
                        OnPropertyChanged(nameof(RecipeLength));
                    }
                }
            }
            else
            {
                BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
                if (batchJobRecipe != null)
                {
                    var length = recipeLength;
                    var oldYres = batchJobRecipe.LineHeightInMicrometers;
                    if (oldYres != (int)value)
                    {
                        HasChanges = true;
                    }
                    batchJobRecipe.LineHeightInMicrometers = (int)value;
                    batchJobRecipe.HeadParameters.PulseDivider = (int)(batchJobRecipe.LineHeightInMicrometers / batchJobRecipe.HeadParameters.EncoderPulseWidth);
                    batchJobRecipe.MaxLines = (long)(int)(length / batchJobRecipe.LineHeightInMicrometers);
                    if (batchJobRecipe.LineHeightInMicrometers * batchJobRecipe.MaxLines > LengthMaximum)
                    {
                        batchJobRecipe.MaxLines = (long)(int)LengthMaximum / batchJobRecipe.LineHeightInMicrometers;
                    }

                    OnPropertyChanged(nameof(RecipeLength));
                }
            }
            // Notification and the time estimate run even when no target recipe was found.
            OnPropertyChanged(nameof(RecipeYRes));
            UpdateEstimatedTime();
        }
    }

    /// <summary>
    /// Layer selection index backed by layerIndex. Setting the same index raises nothing.
    /// </summary>
    public int SelectedIndex
    {
        get => layerIndex;
        set
        {
            if (layerIndex == value) return;
            layerIndex = value;
            OnPropertyChanged(StringTableLoader.GetString(12882));
        }
    }

    /// <summary>
    /// Read straight from scannerRecipe, with no null check.
    /// </summary>
    public bool IsMatlabExportEnabled => scannerRecipe.IsMatlabEnabled;

    /// <summary>
    /// The master job counts as selected when no job name is set or when the name equals a fixed
    /// string-table entry.
    /// </summary>
    public bool IsMasterJobSelected => selectedBatchJobName is null || selectedBatchJobName == StringTableLoader.GetString(12917);

    /// <summary>
    /// Returns a visibility string for binding: empty for the master job and "Hidden" for a batch
    /// job.
    /// </summary>
    public string IsJobSelected => IsMasterJobSelected? "": "Hidden";

    /// <summary>
    /// Visible only when the current user may access service-mode features.
    /// </summary>
    public bool IsSaturationLimitVisible
    {
        get => applicationEngine.UserManagementModel.CanUserAccessFeature(AccessLevel.ServiceMode);
    }
    // ---
    public string RecipeR
    {
        // The rotation is shown with one decimal, so 12.34 displays as "12.3".
        get => scannerRecipe.RotateAfterMeasurement.ToString("#0.0");
        set
        {
            double newR;
            // Unparsable text is dropped without notification, so the stored angle stays as it
            // was.
            if (!double.TryParse(value, out newR))
            {
                return;
            }
            // Ignore values too close to zero
            if (0d < newR && newR < 0.5) { return; }
            // Together with the line above, this rejects nonzero magnitudes below 0.5: 0.3 and
            // -0.2 are ignored, while an exact 0 passes.
            if (-0.5 < newR && newR < -0d) { return; }
            // Return if there was not enough change
            if (Math.Abs(scannerRecipe.RotateAfterMeasurement - newR) <= 0.01) { return; }
            // Project angle into range (-360, 360)
            while (newR < -359.999) newR += 360;
            while (newR > 359.999) newR -= 360;
            // The change check above uses the unreduced angle; the loops then fold it into range.
            // For example, 725 becomes 5 and 360 becomes 0.
            scannerRecipe.RotateAfterMeasurement = newR;
            HasChanges = true;
            OnPropertyChanged(nameof(RecipeR));
        }
    }

    #region Full recipe props
    /// <summary>
    /// The master job has no height of its own, so the getter reports 0 for it and only batch jobs
    /// carry HeightToBase.
    /// </summary>
    public double RecipeZ
    {
        get
        {
            if (IsMasterJobSelected) { return 0; }
            BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
            if (batchJobRecipe != null)
            {
                return batchJobRecipe.HeightToBase;
            }
            return 0;
        }
        set
        {
            // Clamps to ±500000 before any branch is taken.
            if (value > +500_000) value = +500_000; // Keep within allowed range
            if (value < -500_000) value = -500_000;
            // With the master selected, nothing is stored, but the property is still notified and
            // the chart redrawn.
            if (!IsMasterJobSelected)
            {
                var batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
                if (batchJobRecipe is null) return; // Recipe may have changed during service
                if (Math.Abs(batchJobRecipe.HeightToBase - value) > 0.1)
                {
                    batchJobRecipe.HeightToBase = value;
                    HasChanges = true;
                }
            }

            OnPropertyChanged(nameof(RecipeZ));
            // Save Batch recipe and regenerate lut
            RecipesPanel.ShowScannerChart(scanner, recipe2, scannerRecipe, IsStitchingEnabled);
        }
    }

    /// <summary>
    /// Length is not stored directly: it is line height times MaxLines, capped at LengthMaximum.
    /// </summary>
    public double RecipeLength
    {
        get
        {
            if (IsMasterJobSelected)
            {
                BatchParameters batchParameters = recipe2?.BatchParameters;
                if (batchParameters is not null)
                {
                    double result = batchParameters.LineHeightInMicrometers * batchParameters.MaxLines;
                    // The getter also writes: an overlong length sets HasChanges and shrinks
                    // MaxLines. For example, with a 20 µm height and 20000 lines (400000), a
                    // maximum of 300000 gives 15000 lines.
                    if (result > LengthMaximum)
                    {
                        result = LengthMaximum;
                        HasChanges = true;
                        // The division is skipped when the line height is zero, leaving MaxLines
                        // untouched.
                        if (batchParameters.LineHeightInMicrometers > 0)
                        {
                            batchParameters.MaxLines = (long)(int)(result / batchParameters.LineHeightInMicrometers);
                        }
                    }
                    return result;
                }
                return 0;
            }
            BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
            if (batchJobRecipe is not null)
            {
                double result = batchJobRecipe.LineHeightInMicrometers * batchJobRecipe.MaxLines;
                if (result > LengthMaximum)
                {
                    result = LengthMaximum;
                    HasChanges = true;
                    batchJobRecipe.MaxLines = (long)(int)(result / batchJobRecipe.LineHeightInMicrometers);
                }
                return result;
            }
            return 0;
        }
        set
        {
            // Lengths are clamped to the range 2000 to LengthMaximum before any comparison.
            if (value < 2000)
            {
                value = 2000;
            }
            if (value > LengthMaximum)
            {
                value = LengthMaximum;
            }
            if (IsMasterJobSelected)
            {
                // Compares against the shared recipeLength field, not against the length computed
                // from MaxLines.
                if (Math.Abs(recipeLength - value) < 0.1) return; // No change
                HasChanges = true;
                recipeLength = value;

                BatchParameters batchRecipe = recipe2?.BatchParameters;
                if (batchRecipe is not null)
                {
                    if (batchRecipe.LineHeightInMicrometers > 0)
                    {
                        // Rounds up so the requested length is covered; if that overshoots the
                        // maximum, one line is dropped. For example, 100010 with 20 µm gives 5001
                        // lines.
                        batchRecipe.MaxLines = (long)(int)(Math.Ceiling(value / batchRecipe.LineHeightInMicrometers));
                        if (batchRecipe.MaxLines * batchRecipe.LineHeightInMicrometers > LengthMaximum)
                        {
                            batchRecipe.MaxLines -= 1;
                        }
                    }
                }
            }
            else
            {
                BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
                if (batchJobRecipe is null) { return; } // Recipe may have changed during service
                // The job lookup comes first, so a missing job leaves recipeLength unchanged.
                if (Math.Abs(recipeLength - value) < 0.1) return; // No change
                HasChanges = true;
                recipeLength = value;
                batchJobRecipe.MaxLines = (long)(int)Math.Ceiling(value / batchJobRecipe.LineHeightInMicrometers);
                if (batchJobRecipe.MaxLines * batchJobRecipe.LineHeightInMicrometers > LengthMaximum)
                {
                    batchJobRecipe.MaxLines -= 1;
                }
            }

            // Time estimate follows every stored length change.
            OnPropertyChanged(nameof(RecipeLength));
            UpdateEstimatedTime();
        }
    }

    /// <summary>
    /// For the master, Y is stored mirrored against 350000, while batch jobs store it as shown.
    /// </summary>
    public double RecipeStartY
    {
        get
        {
            if (IsMasterJobSelected)
            {
                BatchParameters batchRecipe = recipe2?.BatchParameters;
                if (batchRecipe is not null)
                {
                    // A stored 0 is reported as 0 rather than 350000. Otherwise the value is
                    // mirrored, for example stored 50000 shows as 300000.
                    return batchRecipe.StartPosY == 0? 0: 350000 - batchRecipe.StartPosY;
                }
                return 0;
            }
            BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
            if (batchJobRecipe is not null)
            {
                return batchJobRecipe.StartPosY;
            }
            return 0;
        }
        set
        {
            // Keep within allowed range
            if (value > StartYMaximum) value = StartYMaximum;
            // Clamped to the range 0 to StartYMaximum.
            if (value < 0) value = 0;
            if (IsMasterJobSelected)
            {
                // Mirrors the shown value back: 300000 is stored as 50000.
                int valueToSave = 350000 - (int)value;
                BatchParameters batchRecipe = recipe2?.BatchParameters;
                if (batchRecipe is not null)
                {
                    if (batchRecipe.StartPosY == valueToSave) return; // No actual change
                    HasChanges = true;
                    batchRecipe.StartPosY = valueToSave;
                    // Going through the RecipeLength setter reclamps the length and recomputes
                    // MaxLines when the current lines overshoot the maximum.
                    if (batchRecipe.MaxLines * batchRecipe.LineHeightInMicrometers > LengthMaximum)
                    {
                        RecipeLength = batchRecipe.MaxLines * batchRecipe.LineHeightInMicrometers;
                    }
                }
            }
            else
            {
                BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
                if (batchJobRecipe is null) { return; } // Recipe may have changed during service
                int valueToSave = (int)value;
                if (batchJobRecipe.StartPosY == valueToSave) return; // No actual change
                HasChanges = true;
                batchJobRecipe.StartPosY = valueToSave;
            }
            // Called after a stored change in either branch, before the notifications and the
            // chart redraw.
            LimitJobLengths();
            OnPropertyChanged(nameof(RecipeWidth));
            OnPropertyChanged(nameof(RecipeStartX));
            OnPropertyChanged(nameof(RecipeStartY));

            RecipesPanel.ShowScannerChart(scanner, recipe2, scannerRecipe, IsStitchingEnabled);
        }
    }

    /// <summary>
    /// Without stitching, the master uses a free single-sweep offset and jobs report 0. With
    /// stitching, X is the start sweep index times WidthInterval.
    /// </summary>
    public double RecipeStartX
    {
        get
        {
            if (IsMasterJobSelected)
            {
                BatchParameters batchRecipe = recipe2?.BatchParameters;
                if (batchRecipe is not null)
                {
                    if (!IsStitchingEnabled)
                    {
                        return scannerRecipe.xOffsetForSingleSweep;
                    }
                    else
                    {
                        return batchRecipe.StartPosSweep * WidthInterval;
                    }
                }
                return 0;
            }

            if (!IsStitchingEnabled) { return 0; }

            BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
            if (batchJobRecipe is not null)
            {
                return batchJobRecipe.StartPosSweep * WidthInterval;
            }
            return 0;
        }
        set
        {
            // Clamped to the range 0 to StartXMaximum for both modes.
            if (value > StartXMaximum) value = StartXMaximum;
            if (value < 0) value = 0;
            // In single-sweep mode, only the master stores an offset, and HasChanges is set
            // without a comparison. The method returns before LimitJobSweeps.
            if (!IsStitchingEnabled)
            {
                if (IsMasterJobSelected)
                {
                    scannerRecipe.xOffsetForSingleSweep = value;
                }
                HasChanges = true;
                OnPropertyChanged(nameof(RecipeStartX));
                OnPropertyChanged(nameof(RecipeStartY));
                OnPropertyChanged(nameof(RecipeWidth));
                RecipesPanel.ShowScannerChart(scanner, recipe2, scannerRecipe, IsStitchingEnabled);
                return;
            }

            // StartXPos is given in globale file-coordinates (0 is center of line 0) 
            //           but inside batchparameters in sweep-file coordinates (0 is left-most pixel)
            if (IsMasterJobSelected)
            {
                BatchParameters batchRecipe = recipe2?.BatchParameters;
                if (batchRecipe is not null)
                {
                    // Converts the position to a sweep index; the extra 0.1 keeps a value just
                    // under a multiple from dropping an index. For example, 2999.95 with an
                    // interval of 1000 gives 3.
                    int valueToSave = (int)((value + 0.1)/ WidthInterval);
                    if (batchRecipe.StartPosSweep == valueToSave) return; // No actual change
                    HasChanges = true;
                    batchRecipe.StartPosSweep = valueToSave;
                    // If the start plus the sweeps' pixel width exceeds WidthMaximum, assigning
                    // RecipeWidth runs its setter to recompute SweepCount.
                    if (batchRecipe.StartPosSweep + batchRecipe.SweepCount * batchRecipe.SweepInPixels * recipe2.HeadParameters.Filtering.XResolution
                        > WidthMaximum)
                    {
                        RecipeWidth = WidthMaximum;
                    }
                }
            }
            else
            {
                BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
                if (batchJobRecipe is null) { return; } // Recipe may have changed during service
                int valueToSave = (int)((value + 0.1) / WidthInterval);
                if (batchJobRecipe.StartPosSweep == valueToSave) return; // No actual change
                HasChanges = true;
                batchJobRecipe.StartPosSweep = valueToSave;
            }
            // Runs after any stitched change and before the notifications.
            LimitJobSweeps();
            OnPropertyChanged(nameof(RecipeStartX));
            OnPropertyChanged(nameof(RecipeStartY));
            OnPropertyChanged(nameof(RecipeWidth));

            RecipesPanel.ShowScannerChart(scanner, recipe2, scannerRecipe, IsStitchingEnabled);
        }
    }

    /// <summary>
    /// Width is SweepCount times WidthInterval, capped at WidthMaximum.
    /// </summary>
    public double RecipeWidth
    {
        get
        {
            if (IsMasterJobSelected)
            {
                BatchParameters batchParameters = recipe2?.BatchParameters;
                if (batchParameters is not null)
                {
                    double width = batchParameters.SweepCount * WidthInterval;
                    if (width > WidthMaximum)
                    {
                        width = WidthMaximum;
                    }
                    // A zero sweep count falls back to one interval for the master.
                    if (width < 1) // compensate for file-coordinated too wide for sweep
                    {
                        width = WidthInterval;
                    }
                    return width;
                }
                return 0;
            }
            BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
            if (batchJobRecipe is not null)
            {
                double width = batchJobRecipe.SweepCount * WidthInterval;
                if (width > WidthMaximum)
                {
                    width = WidthMaximum;
                }
                if (width < 1)
                {
                    // For a job, a zero sweep count falls back to the scanner's maximum pixel
                    // count per sweep instead.
                    width = scanner.MaxPixelCountInSweep();
                }
                return width;
            }
            return 0;
        }
        set
        {
            // Negative widths become 0, which the conversion below still turns into one sweep.
            if (value < 0) value = 0;
            if (IsMasterJobSelected)
            {
                BatchParameters batchRecipe = recipe2?.BatchParameters;
                if (batchRecipe is not null)
                {
                    // Reading RecipeXRes runs its getter, which can raise the resolution to the
                    // native value and notify. SweepCount is only saved when that getter returns a
                    // positive value.
                    if (RecipeXRes > 0)
                    {
                        // Sweep count is the width over the interval, at least 1. For example,
                        // 2500 with an interval of 1000 gives 2.
                        int valueToSave = (int)((value + 0.1) / WidthInterval);
                        if (valueToSave < 1) { valueToSave = 1; }
                        if (batchRecipe.SweepCount == valueToSave) return; // No actual change
                        HasChanges = true;
                        batchRecipe.SweepCount = valueToSave;
                    }
                }
            }
            else
            {
                BatchJobsRecipe batchJobRecipe = recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName);
                if (batchJobRecipe is null) { return; } // Recipe may have changed during service
                int valueToSave = (int)((value + 0.1) / WidthInterval);
                if (valueToSave < 1) { valueToSave = 1; }
                if (batchJobRecipe.SweepCount == valueToSave) return; // No actual change
                HasChanges = true;
                batchJobRecipe.SweepCount = valueToSave;
            }
            // Besides the sweep limits, the start positions, the string-table-named properties and
            // the sweep count are refreshed, since all depend on SweepCount.
            LimitJobSweeps();
            OnPropertyChanged(nameof(RecipeWidth));
            OnPropertyChanged(nameof(RecipeStartX));
            OnPropertyChanged(nameof(RecipeStartY));
            OnPropertyChanged(StringTableLoader.GetString(13647));
            OnPropertyChanged(StringTableLoader.GetString(13648));

            OnPropertyChanged(nameof(RecipeSweepCount));

            RecipesPanel.ShowScannerChart(scanner, recipe2, scannerRecipe, IsStitchingEnabled);
            UpdateEstimatedTime();
        }
    }

    public string LedCurrent
    {
        get
        {
            // Edits go to whichever head parameters GetSelectedHeadParameters returns; without
            // them a string-table text is shown.
            OblaRa.Pilot.Recipe.HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters == null)
            {
                return StringTableLoader.GetString(13580);
            }
            // Formats with up to three decimals, so 0.25 shows as "0.25".
            return headParameters.PulseCurrentMiddle.ToString("0.###");
        }
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters == null)
            {
                return;
            }
            // Trailing 'A' characters are stripped so "0.5A" parses. The value is clamped to the
            // range 0.01 to 1 and written to both the middle and the edge currents; for example,
            // "1.5A" stores 1.
            if (Double.TryParse(value.TrimEnd('A'), out double dvalue))
            {
                if (dvalue < 0.01) { dvalue = 0.01; }
                if (dvalue > 1) { dvalue = 1; }
                headParameters.PulseCurrentMiddle = dvalue;
                headParameters.PulseCurrentEdges = dvalue;
            }
            // Runs even when parsing failed, so HasChanges is set and the hardware is sent the
            // unchanged parameters.
            HasChanges = true;
            OnPropertyChanged(nameof(LedCurrent));
            ApplyRecipeToHardware(headParameters);
        }
    }

    public double LedPulseWidth
    {
        get
        {
            // Reports 0 when no head parameters are selected.
            return GetSelectedHeadParameters()?.LedPulseWidth ?? 0;
        }
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters != null)
            {
                // Only an upper bound applies. Changes under 0.001 return early, and the value is
                // stored as float.
                if (value > 20_000) value = 20_000; // Keep value in allowed range
                if (Math.Abs(headParameters.LedPulseWidth - value) < 0.001) { return; } // No change
                HasChanges = true;
                headParameters.LedPulseWidth = (float)value;
                OnPropertyChanged(nameof(LedPulseWidth));
            }

            // An unchanged value returns before this point, so the hardware update and the time
            // estimate follow only a stored edit or the case with no head parameters.
            ApplyRecipeToHardware(headParameters);
            UpdateEstimatedTime();
        }
    }

    public bool IsAgcEnabled
    {
        // AgcEnabled is stored as an int: only 1 reads as enabled, and an absent recipe reads as
        // disabled.
        get => GetSelectedHeadParameters()?.AgcEnabled == 1;
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters == null)
            {
                return;
            }
            // Maps the bool to 1 or 0 so the comparison is against the stored representation.
            int valueToSave = value? 1: 0;
            if (valueToSave == headParameters.AgcEnabled) return; // No actual change
            HasChanges = true;
            headParameters.AgcEnabled = valueToSave;

            OnPropertyChanged(nameof(IsAgcEnabled));
            ApplyRecipeToHardware(headParameters);
        }
    }

    public int AgcPulseWidthLimit
    {
        get => GetSelectedHeadParameters()?.AgcPulseWidthLimit ?? 0;
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters != null)
            {
                // Capped at 20000 with no lower bound. An equal value returns before the hardware
                // is touched.
                if (value > 20_000) value = 20_000; // Keep value in allowed range
                if (value == headParameters.AgcPulseWidthLimit) return; // No change
                HasChanges = true;
                headParameters.AgcPulseWidthLimit = value;
                OnPropertyChanged(nameof(AgcPulseWidthLimit));
            }

            ApplyRecipeToHardware(headParameters);
            OnPropertyChanged(nameof(AgcPulseWidthLimit));
        }
    }
    public int PeakThreshold
    {
        get => GetSelectedHeadParameters()?.PeakCore.Threshold ?? 0;
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters != null)
            {
                // Equality is checked before clamping. A stored 255 with an input of 300 therefore
                // clamps to 255, rewrites the same value and sets HasChanges.
                if (value == headParameters.PeakCore.Threshold) { return; } // No change
                // Thresholds are kept in the range 0 to 255.
                if (value > 255) value = 255; // Keep value in allowed range
                if (value < 0) value = 0;
                HasChanges = true;
                headParameters.PeakCore.Threshold = value;
                OnPropertyChanged(nameof(PeakThreshold));
            }
            
            ApplyRecipeToHardware(headParameters);
            OnPropertyChanged(nameof(PeakThreshold));
        }
    }
    public int FirLength
    {
        get => GetSelectedHeadParameters()?.PeakCore.FirLength ?? 0;
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters != null)
            {
                // FirLength is stored exactly as given, with no range check; only an equal value
                // returns early.
                if (value == headParameters.PeakCore.FirLength) return; // No actual change
                HasChanges = true;
                headParameters.PeakCore.FirLength = value;
                OnPropertyChanged(nameof(FirLength));
            }

            ApplyRecipeToHardware(headParameters);
            OnPropertyChanged(nameof(FirLength));
        }
    }
    #endregion
}
