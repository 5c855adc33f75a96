/*
 * Shows the files saved for one chosen day under the scanner's data folder and opens the selected
 * one in the matching viewer. Changing AnalysisDate rebuilds the watched folder path and refills
 * FilesCollection, and file system events refill the list again on the UI thread. Commands and
 * OpenWithRecipe both go through ThumbnailView, which routes by extension to the bitmap viewer,
 * the point cloud viewer, the OblaRa Map view or the system's associated application. Errors come
 * back as a message string, not as exceptions.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Path = System.IO.Path;
using JalteVia.Model;
using JalteVia.View;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using NLog;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;

internal class AnalysisViewModel : ViewModelBase, INotifyPropertyChanged
{
    /// <summary>
    /// One watcher is reused for the life of the view model; only its Path changes when the date
    /// changes.
    /// </summary>
    private readonly FileSystemWatcher _analysisFilesWatcher = new FileSystemWatcher();
    private readonly ObservableCollection<FileItem> _filesCollection = new ObservableCollection<FileItem>();
    private DateTime _analysisDate = DateTime.Now;
    private ICommand _openCommand;
    private ICommand _openInCloudCompareCommand;
    private FileItem _selectedListViewItem;
    private ICommand _substituteCommand;
    private ICommand _openFolderCommand;
    private Scanner _scanner;
    private readonly ApplicationEngine _applicationEngine;
    private readonly PcdViewModel _pcdViewModel;
    private readonly BitmapViewModel _bitmapViewModel;
    private Logger Logger => AppServices.Logger;

    public class FileItem
    {
        public string FullPath { get; set; }
        public string Name { get; set; }
        public string Time { get; set; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The scanner must be stored before SetupAnalysisWatcher runs, because the watched folder
    /// comes from its data path.
    /// </summary>
    public AnalysisViewModel(Scanner scanner, ApplicationEngine ae)
    {
        _scanner = scanner;
        _applicationEngine = ae;
        _pcdViewModel = new PcdViewModel(ae);
        _bitmapViewModel = new BitmapViewModel();
        // The view is built around the two viewer controls and binds to this instance.
        AnalysisViewControl = new AnalysisView(_bitmapViewModel.View, _pcdViewModel.View) { DataContext = this };

        SetupAnalysisWatcher();
    }

    public void ResetScale()
    {
        _pcdViewModel.ResetScale();
    }


    public DateTime AnalysisDate
    {
        get => _analysisDate;
        // Setting the date repoints the watcher and reloads the file list for the new day.
        set
        {
            void Action()
            {
                RaisePropertyChanged("AnalysisDate");
            }

            _analysisDate = value;
            Action();
            SetupAnalysisWatcher();
        }
    }

    public FileItem SelectedListViewItem
    {
        get => _selectedListViewItem;
        set
        {
            void Action()
            {
                RaisePropertyChanged("SelectedListViewItem");
                RaisePropertyChanged(nameof(IsPcd));
            }

            // IsPcd is raised as well because it derives from the selection, and the command
            // states that depend on it follow from it.
            _selectedListViewItem = value;
            Action();
            RaisePropertyChanged(StringTableLoader.GetString(7633));
        }
    }

    public ObservableCollection<FileItem> FilesCollection => _filesCollection;

    /// <summary>
    /// Matches the lower-cased path, so both ".PCD" and ".pcd" count; a null selection gives false.
    /// </summary>
    public bool IsPcd => SelectedListViewItem?.FullPath.ToLower().EndsWith(".pcd") ?? false;

    /// <summary>
    /// The .sur check applies only while the OblaRa Map state is on, so SubstituteCommand stays
    /// disabled otherwise.
    /// </summary>
    public bool IsSur => AppServices.State.IsOblaRaMap && SelectedListViewItem != null &&
                         SelectedListViewItem.FullPath.ToLower().EndsWith(".sur");

    /// <summary>
    /// Each command is created on first access and cached, so bindings always get the same
    /// instance.
    /// </summary>
    public ICommand OpenCommand
    {
        get
        {
            if (_openCommand == null)
            {
                _openCommand = new RelayCommand(
                    _ => OpenFileCore(),
                    _ => SelectedListViewItem != null);
            }

            return _openCommand;
        }
    }

    public ICommand OpenInCloudCompareCommand
    {
        get
        {
            if (_openInCloudCompareCommand == null)
            {
                _openInCloudCompareCommand = new RelayCommand(
                    _ => OpenCloudCompareCore(),
                    _ => SelectedListViewItem != null && IsPcd);
            }

            return _openInCloudCompareCommand;
        }
    }

    public ICommand SubstituteCommand
    {
        get
        {
            if (_substituteCommand == null)
            {
                // Substitution is the Map open with minidocUnconditional set to true.
                _substituteCommand = new RelayCommand(
                    _ => OpenSubstitueCore(),
                    _ => SelectedListViewItem != null && IsSur);
            }

            return _substituteCommand;
        }
    }

    public ICommand OpenFolderCommand
    {
        get
        {
            if (_openFolderCommand == null)
            {
                _openFolderCommand = new RelayCommand(_ => OpenFolderCore(),
                    _ => SelectedListViewItem != null);
            }

            return _openFolderCommand;
        }
    }

    public AnalysisView AnalysisViewControl { get; }

    public void RaisePropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    private void SetupAnalysisWatcher()
    {
        // The day folder is DataPath + year\month\day\ with no zero padding, so March gives "3\"
        // rather than "03\".
        var path = _scanner.GetDataPath();

        path += AnalysisDate.Year.ToString();
        path += "\\";
        path += AnalysisDate.Month.ToString();
        path += "\\";
        path += AnalysisDate.Day.ToString();
        path += "\\";
        // The list is cleared before the path changes so entries from the previous day never
        // remain.
        _filesCollection.Clear();
        try
        {
            // If setting Path throws, as for a folder that does not exist yet, the day folder is
            // created and the assignment is retried.
            _analysisFilesWatcher.Path = path;
        }
        catch (Exception)
        {
            Directory.CreateDirectory(path);
            _analysisFilesWatcher.Path = path;
        }

        _analysisFilesWatcher.NotifyFilter = NotifyFilters.LastWrite
                                             | NotifyFilters.FileName
                                             | NotifyFilters.DirectoryName
                                             | NotifyFilters.LastAccess;
        _analysisFilesWatcher.Filter = "*.*";
        _analysisFilesWatcher.Changed += OnAnalysisFileChanged;
        _analysisFilesWatcher.Deleted += OnAnalysisFileChanged;
        // The list is filled once before events are enabled, so the first view does not wait for a
        // change.
        DisplayFiles();
        _analysisFilesWatcher.EnableRaisingEvents = true;
    }

    private void DisplayFiles()
    {
        FilesCollection.Clear();
        var directory = new DirectoryInfo(_analysisFilesWatcher.Path);

        // Newest first: sorted by last write time ascending, then reversed.
        var files = directory.GetFiles("*.*")
            .OrderBy(f => f.LastWriteTime).Reverse().ToArray();

        foreach (var file in files)
            _filesCollection.Add(new FileItem
            {
                Name = file.Name,
                Time = file.LastWriteTime.ToString("yyyy'/'MM'/'dd' 'HH':'mm':'ss"),
                FullPath = file.DirectoryName + "\\" + file.Name
            });
    }


    /// <summary>ファイルの変更イベントが発生した時にUIスレッドで実行される処理</summary>
    private void OnAnalysisFileChanged(object sender, FileSystemEventArgs e)
    {
        // Watcher events arrive off the UI thread, and the bound ObservableCollection has to be
        // changed on the dispatcher thread. Any failure is only written to the console.
        try
        {
            void displayFilesLambda() => DisplayFiles();
            Dispatcher?.Invoke(displayFilesLambda);
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }
    }

    private void OpenFileCore(bool minidocUnconditional = false, string overrideMinidocFolder = null,
        bool openInCloudCompare = false)
    {
        // Works on the current selection, so callers must make sure an item is selected, as every
        // command's CanExecute does.
        if (!ThumbnailView(_selectedListViewItem.FullPath, out var message, minidocUnconditional,
                overrideMinidocFolder, openInCloudCompare)) OpenFileError(message);
    }

    /// <summary>
    /// Returns true only while message stays empty. Each failure path sets message instead of
    /// throwing, and the catch turns any exception into its text.
    /// </summary>
    private bool ThumbnailView(string filePath, out string message, bool minidocUnconditional = false,
        string overrideMinidocFolder = null, bool openInCloudCompare = false)
    {
        message = string.Empty;
        Cursor.Current = Cursors.WaitCursor;
        var extension = Path.GetExtension(filePath);
        try
        {
            // A CloudCompare request skips the extension checks and hands the file to the
            // associated application.
            if (extension == null || openInCloudCompare)
            {
                OpenWithAssociatedApplication(filePath);
            }
            else if (extension.ToLower().EndsWith(StringTableLoader.GetString(7580)))
            {
                AnalysisViewControl.ShowBitmapViewer();
                _bitmapViewModel.ShowBitmap(filePath);
            }
            else if (extension.ToLower().EndsWith(StringTableLoader.GetString(7575)))
            {
                AnalysisViewControl.ShowPcdViewer();
                _pcdViewModel.LoadImage(filePath);
            }
            else if (extension.ToLower().EndsWith(StringTableLoader.GetString(7594)))
            {
                // Map files open in the embedded Map only when the Map state is on; otherwise
                // message distinguishes "installed but not active" from "not installed".
                if (AppServices.State.IsOblaRaMap)
                {
                    AnalysisViewControl.ShowOblaRaMap();
                    AppServices.State.OpenFile(filePath, minidocUnconditional,
                        overrideMinidocFolder);
                }
                else if (AppServices.State.IsOblaRaMapInstalled)
                {
                    message = StringTableLoader.GetString(7597);
                }
                else
                {
                    message = StringTableLoader.GetString(7449);
                }
            }
            else
            {
                OpenWithAssociatedApplication(filePath);
            }
        }
        catch (Exception exception)
        {
            message = exception.Message;
        }

        // Reached after the catch too, so the wait cursor is always restored.
        Cursor.Current = Cursors.Default;
        return message == string.Empty;
    }

    private void OpenWithAssociatedApplication(string filePath)
    {
        // Both embedded viewers are cleared so they do not keep showing an older file while the
        // external program opens this one.
        _bitmapViewModel.View.Reset();
        _pcdViewModel.View.Reset();
        Process.Start(filePath);
    }

    private void OpenFolderCore()
    {
        // GetDirectoryName returns null for a root path; that case throws instead of starting a
        // process with null.
        Process.Start(Path.GetDirectoryName(SelectedListViewItem.FullPath) ??
                      throw new InvalidOperationException());
    }

    public void OpenWithRecipe(ScannerRecipe scannerRecipe, string[] filelist)
    {
        // Posted asynchronously, so the caller returns before any file is opened.
        Dispatcher?.BeginInvoke(new Action(OpenFile));
        return;

        void OpenFile()
        {
            // The return in each case leaves the whole loop, so at most one file per call is
            // opened: the first whose name matches the recipe's type. Non-matching files only
            // break out of the switch and the loop moves on. A null recipe matches no case, so
            // nothing opens.
            foreach (var filepath in filelist)
                // スキャナ毎の指示に従うか、拡張子ベースで付け焼刃的にファイルを開く
                switch (scannerRecipe?.OpenWithType)
                {
                    case OpenWithType.OblaRaMap:
                        if (filepath.ToLower().EndsWith(StringTableLoader.GetString(7457)))
                        {
                            if (AppServices.State.IsOblaRaMap)
                            {
                                Logger.Info($"OblaRa Map対象ファイル「{filepath}」がValid OblaRa Map License Key探索下にあるので、Map起動");
                                // The recipe's substitute flag becomes minidocUnconditional, and
                                // the minidoc folder is passed only when the recipe enables it.
                                var loaded = ThumbnailView(filepath, out var loadMessage, scannerRecipe.OblaRaMapSubstitute,
                                    scannerRecipe.OblaRaMapMinidocEnabled
                                        ? scannerRecipe.OblaRaMapMinidoc
                                        : null);
                                if (!loaded)
                                    Logger.Error($"OblaRa Map file \"{filepath}\" could not be loaded: {loadMessage}");
                                // The results CSV runs after a successful Map load and is named
                                // from the file name without its extension.
                                else if (scannerRecipe.OblaRaMapResultsCSVEnabled)
                                    AppServices.State.MountainsControl.WriteReport(
                                        scannerRecipe.OblaRaMapResultsCSVFolder,
                                        Path.GetFileNameWithoutExtension(filepath));
                            }
                            else
                            {
                                Logger.Error($"OblaRa Map対象ファイル「{filepath}」であるが、OblaRa Map Key非探索下であるため起動しません。");
                            }

                            return;
                        }

                        break;

                    case OpenWithType.BitmapViewer:
                        if (filepath.ToLower().EndsWith(StringTableLoader.GetString(7347)))
                        {
                            Logger.Info($"OblaRa Map対象ファイル「{filepath}」がValid OblaRa Map License Key探索下にあるので、Map起動");
                            ThumbnailView(filepath, out _);
                            return;
                        }

                        break;

                    case OpenWithType.PcdViewer:
                        if (filepath.ToLower().EndsWith(StringTableLoader.GetString(7350)))
                        {
                            Logger.Info($"OblaRa Map対象ファイル「{filepath}」がValid OblaRa Map License Key探索下にあるので、Map起動");
                            ThumbnailView(filepath, out _);
                            return;
                        }

                        break;

                    case OpenWithType.CloudCompare:
                        // Tests the same string table entry as the PcdViewer case, but opens
                        // through the associated application path.
                        if (filepath.ToLower().EndsWith(StringTableLoader.GetString(7350)))
                        {
                            Logger.Info($"OblaRa Map対象ファイル「{filepath}」がValid OblaRa Map License Key探索下にあるので、Map起動");
                            ThumbnailView(filepath, out _, false, null, true);
                            return;
                        }

                        break;
                }
        }
    }

    private void OpenFileError(string message)
    {
        // The table text is placed before the specific message returned by ThumbnailView.
        MessageService.Show(StringTableLoader.GetString(7670) + message, "",
            new FSMessageBoxOptions { Severity = FSMessageSeverity.Warning });
    }

    private void OpenCloudCompareCore()
    {
        OpenFileCore(false, null, true);
    }

    private void OpenSubstitueCore()
    {
        OpenFileCore(true);
    }
}
