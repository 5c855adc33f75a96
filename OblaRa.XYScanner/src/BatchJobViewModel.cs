/*
 * Backs a dialog that names a new batch job. OK looks at the first head in the setup: if a batch
 * job of that name already exists it shows an error and returns without raising Completed.
 * Otherwise it adds a BatchJobsRecipe built from that head's parameters, marks the batch-job setup
 * as initialized and raises Completed. Cancel clears the name and also raises Completed.
 */
using OblaRa.Pilot.Recipe;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using OblaRa.XYScanner.Model;

internal class BatchJobViewModel : INotifyPropertyChanged
{
    #region Fields
    /// <summary>
    /// Raised after a successful OK, after Cancel, and after OK when the setup has no heads; not
    /// raised when the name already exists.
    /// </summary>
    public event JalteVia.ViewModel.CompletedHandler Completed;
    private ICommand _okCommand;
    private ICommand _cancelCommand;
    /// <summary>
    /// Starts empty rather than null because CanOK calls Trim on it.
    /// </summary>
    private string _jobName = "";

    private Setup _setup;
    private ScannerRecipe _recipe;
    #endregion

    public BatchJobViewModel(Setup setup, ScannerRecipe recipe)
    {
        _setup = setup;
        _recipe = recipe;
    }

    public string JobName
    {
        get { return _jobName; }
        set
        {
            _jobName = value;
            OnPropertyChanged();
        }
    }

    #region Read-Only Properties
    public ICommand OkCommand
    {
        get
        {
            // Created on first read; OK stays disabled while the name is only whitespace, e.g. "
            // " trims to length 0.
            return _okCommand ?? (_okCommand = new OblaRa.XYScanner.ViewModel.RelayCommand(p => this.OnOKCommand(p), p => this.CanOK(p)));
        }
    }

    public ICommand CancelCommand
    {
        get
        {
            return _cancelCommand ?? (_cancelCommand = new OblaRa.XYScanner.ViewModel.RelayCommand(p => this.OnCancelCommand(p), p => this.CanCancel(p)));
        }
    }
    #endregion

    #region Command Methods
    private void FireOkEvent()
    {
        // Only the first head is handled: the body either returns on a duplicate name or breaks
        // after adding the job.
        foreach (var pair in _setup.Heads)
        {
          // The lookup uses JobName untrimmed, so leading or trailing spaces make a different
          // name.
          if(pair.Value.BatchParameters.FindBatchJobRecipe(JobName)!=null)
            {
                MessageService.ThreadError("Sorry, Job name already exists. Please try again with different name", "", null);
                return;
            }

            // Integer division: a line height of 50 gives 40 extra lines at each end, 300 gives 6
            // (6.67 truncated), and a line height of 0 throws DivideByZeroException.
            int overScanForZeroResolution = 2000 / pair.Value.BatchParameters.LineHeightInMicrometers;
            BatchJobsRecipe jobsRec = new BatchJobsRecipe
            {
                HeightToBase = AppServices.Calibration.ZMovementGroupBoxVisibility ? 3000 : 0,
                HeadParameters = new HeadParameters(pair.Value.HeadParameters),
                MaxLines = pair.Value.BatchParameters.MaxLines,
                LineHeightInMicrometers = pair.Value.BatchParameters.LineHeightInMicrometers,
                SweepCount = pair.Value.BatchParameters.SweepCount,
                ExtraLinesStart = overScanForZeroResolution,
                ExtraLinesEnd = overScanForZeroResolution
            };
            // X resolution is zeroed on the recipe's head parameters after they are built from the
            // head's.
            jobsRec.HeadParameters.Filtering.XResolution = 0;
            // The name check above guarantees the name is not already found on this head before it
            // is added.
            pair.Value.BatchParameters.BatchJobs.Add(JobName, jobsRec);
            AppServices.Measure.IsBatchJobsSetupInitialized = true;

            break;
        }
        Completed?.Invoke();
    }

    private void FireCancelCompletedEvent()
    {
        // Clears the backing field directly, so no PropertyChanged is raised and a bound text box
        // keeps showing the old name.
        _jobName = "";
        Completed?.Invoke();
    }

    private void OnOKCommand(object parameter)
    {
        FireOkEvent();
    }

    private void OnCancelCommand(object parameter)
    {
        FireCancelCompletedEvent();
    }
    #endregion

    #region CanExecute
    private bool CanOK(object parameter)
    {
        return JobName.Trim().Length > 0;
    }


    private bool CanCancel(object parameter)
    {
        return true;
    }
    #endregion

    #region Property Changed Event
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

}
