/*
 * Runs three repeating scanner test loops, XY, Z and R, from UI commands. Each loop is a chain: a
 * step starts a move or acquisition, a background task waits, and then the step runs again on the
 * dispatcher until it is stopped. Each loop has its own stop flag and current Task. The flag is
 * cleared on start, set by the stop command, and checked before and after the task's sleep. The
 * task id check on the dispatcher lets only the most recently started task continue, so a replaced
 * chain dies out. The Z and R loops first need the link to accept rotation mode, and each of their
 * steps alternates between two targets.
 */
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OblaRa.XYScanner.ViewModel
{
    class MeasureSequenceViewModel : ViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Field
        private readonly ScannerLink scannerLink;
        private ICommand measureSequenceXYCommand;
        private ICommand measureSequenceZCommand;
        private ICommand measureSequenceRCommand;
        private ICommand measureSequenceStopCommand;
        private Scanner scanner;
        /// <summary>
        /// Last Z target sent. It starts at 0, so the first step moves to -50000, and later steps
        /// alternate between 10000 and -50000.
        /// </summary>
        private int zAxisTarget;
        /// <summary>
        /// Last focus target sent. From 0 the first step sets -4000, and later steps alternate with
        /// 4000.
        /// </summary>
        private int focusTarget;
        /// <summary>
        /// Stop flags are written on the UI side and read by the background tasks at their
        /// checkpoints.
        /// </summary>
        private bool xyStopRequested;
        private bool zStopRequested;
        private bool rStopRequested;
        private Task xyTask;
        private Task zTask;
        private Task rTask;
        private readonly MeasureSequenceView sequenceView;
        #endregion

        #region Property
        public MeasureSequenceView SequenceView => sequenceView;

        #region Command
        public ICommand MeasureSequenceXYCommand => measureSequenceXYCommand ?? (measureSequenceXYCommand = new RelayCommand(OnMeasureSequenceXY));

        public ICommand MeasureSequenceZCommand => measureSequenceZCommand ?? (measureSequenceZCommand = new RelayCommand(OnMeasureSequenceZ));

        public ICommand MeasureSequenceRCommand => measureSequenceRCommand ?? (measureSequenceRCommand = new RelayCommand(OnMeasureSequenceR));

        public ICommand MeasureSequenceStopCommand => measureSequenceStopCommand ?? (measureSequenceStopCommand = new RelayCommand(OnMeasureSequenceStop));
        #endregion

        /// <summary>
        /// Reads and writes the persisted setting directly. Every set saves the settings and raises
        /// a change, including the assignment made in the constructor.
        /// </summary>
        public bool MeasureSequenceVisible
        {
            get => AppServices.Settings.SequenceTestingEnabled;
            set
            {
                AppServices.Settings.SequenceTestingEnabled = value;
                AppServices.Settings.Save();
                OnPropertyChanged(nameof(MeasureSequenceVisible));
            }
        }
        #endregion

        #region Constructor
        internal MeasureSequenceViewModel(Scanner e)
        {
            scannerLink = ScannerLink.GetInstance();
            sequenceView = new MeasureSequenceView() { DataContext = this };
            MeasureSequenceVisible = AppServices.Settings.SequenceTestingEnabled;
            scanner = e;
        }
        #endregion

        #region Method

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region ViewModelBase
        #region Command, Executed
        private void OnMeasureSequenceXY(object obj) => StartXYSequence();

        private void OnMeasureSequenceZ(object obj) => StartZSequence();

        private void OnMeasureSequenceR(object obj) => StartRSequence();

        private void OnMeasureSequenceStop(object obj) => ResetRunState();

        #endregion

        /// <summary>
        /// Only raises the stop flags. A running task ends at its next check, which can come after
        /// its current sleep of up to 15 s, and nothing here tells the hardware to halt a move
        /// already sent.
        /// </summary>
        public void ResetRunState()
        {
            xyStopRequested = true;
            zStopRequested = true;
            rStopRequested = true;
        }
        #endregion

        #region MeasureSequenceHandler
        private void StartXYSequence()
        {
            xyStopRequested = false;
            RunXYStep();
        }

        /// <summary>
        /// The batch-ready flag is cleared before the task starts polling it, so only a batch
        /// signalled after this point ends the wait.
        /// </summary>
        private void RunXYStep()
        {
            scanner.WaitBatchReady = false;
            scannerLink.VerifyTriggerMode();
            xyTask = Task.Run(XYSequenceTask);
        }

        private void StartZSequence()
        {
            zStopRequested = false;
            // If rotation mode is refused, the loop does not start.
            if (scannerLink.SetRotationMode(true))
            {
                RunZStep();
            }
        }

        private void RunZStep()
        {
            if (zAxisTarget < 0)
            {
                zAxisTarget = 10000;
            }
            else
            {
                zAxisTarget = -50000;
            }

            // A failed move ends the chain, and only a new start command resumes it.
            if (!scannerLink.MoveZAxis(zAxisTarget, 80000))
                return;

            zTask = Task.Run(ZSequenceTask);
        }

        private void StartRSequence()
        {
            rStopRequested = false;
            if (scannerLink.SetRotationMode(true))
            {
                RunRStep();
            }
        }

        private void RunRStep()
        {
            if (focusTarget < 0)
            {
                focusTarget = 4000;
            }
            else
            {
                focusTarget = -4000;
            }

            // A failed focus change ends the chain, and it does not retry.
            if (!scannerLink.SetFocusPosition(focusTarget))
            {
                return;
            }

            rTask = Task.Run(RSequenceTask);
        }
        #endregion
        #region Task
        /// <summary>
        /// Polls every 10 ms for up to 90000 tries, which is about 15 minutes. On success it
        /// consumes the flag by resetting it and returns true. On timeout it returns false.
        /// </summary>
        private bool WaitForBatchReady()
        {
            for (int i = 0; i < 90000; i++)
            {
                if (scanner.WaitBatchReady)
                {
                    scanner.WaitBatchReady = false;
                    return true;
                }

                System.Threading.Thread.Sleep(10);
            }

            return false;
        }

        private void XYSequenceTask()
        {
            // The result is not checked, so after a timeout the loop still goes on to its pause
            // and the next step unless it has been stopped.
            WaitForBatchReady();

            if (xyStopRequested)
            {
                return;
            }

            System.Threading.Thread.Sleep(10000);
            if (xyStopRequested)
            {
                return;
            }

            // Task.CurrentId inside this task matches xyTask.Id only if no newer start has
            // replaced xyTask. The check runs on the dispatcher, when there is one, so it is
            // ordered with the commands handled there.
            int? taskId = Task.CurrentId;
            Dispatcher?.Invoke(() =>
            {
                if (!xyStopRequested && xyTask?.Id == taskId)
                {
                    RunXYStep();
                }
            });
        }

        private void ZSequenceTask()
        {
            if (zStopRequested)
            {
                return;
            }

            System.Threading.Thread.Sleep(10000);
            if (zStopRequested)
            {
                return;
            }

            int? taskId = Task.CurrentId;
            // As in the XY loop, an older Z task whose id no longer matches zTask ends here
            // instead of starting another move.
            Dispatcher?.Invoke(() =>
            {
                if (!zStopRequested && zTask?.Id == taskId)
                {
                    RunZStep();
                }
            });
        }

        private void RSequenceTask()
        {
            if (rStopRequested)
            {
                return;
            }

            // The R loop pauses 15 s between focus changes, while the other two loops pause 10 s.
            System.Threading.Thread.Sleep(15000);
            if (rStopRequested)
            {
                return;
            }

            int? taskId = Task.CurrentId;
            Dispatcher?.Invoke(() =>
            {
                if (!rStopRequested && rTask?.Id == taskId)
                {
                    RunRStep();
                }
            });
        }
        #endregion
        #endregion
    }
}
