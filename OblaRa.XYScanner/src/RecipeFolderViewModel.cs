/*
 * Backs a folder-export dialog: the user picks a target folder, and OK copies the current recipe
 * files into it under names tagged with the scanner's serial number. A successful copy and Cancel
 * both end by raising Completed. A failed copy shows the error and leaves the dialog open, so the
 * user can pick another folder and retry. SelectedPath is the only state shared between the folder
 * picker and the copy.
 */
using JalteVia.View;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.ViewModel;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

class RecipeFolderViewModel : INotifyPropertyChanged
{
    public event CompletedHandler Completed;
    private Scanner _scanner;
    public RecipeFolderViewModel(Scanner scanner)
    {
        _scanner = scanner;
        // Default target keeps its trailing separator, since the "LDM\\" joins below only form
        // a valid path when the folder ends with a backslash.
        SelectedPath = @"D:\OblaRa_RCP_Import\";
    }
    private ICommand _selectPathCommand;
    public ICommand SelectPathCommand
    {
        get
        {
            if (_selectPathCommand == null)
            {
                _selectPathCommand = new RelayCommand(SelectPathMethod, CanSelectPathMethod);
            }
            return _selectPathCommand;
        }
    }
    private ICommand _okCommand;
    public ICommand OkCommand
    {
        get
        {
            if (_okCommand == null)
            {
                _okCommand = new RelayCommand(OkMethod, CanOkMethod);
            }
            return _okCommand;
        }
    }
    private ICommand _cancelCommand;
    public ICommand CancelCommand
    {
        get
        {
            if (_cancelCommand == null)
            {
                _cancelCommand = new RelayCommand(CancelMethod, CanCancelMethod);
            }
            return _cancelCommand;
        }
    }
    private void CancelMethod(object parameter)
    {
        Completed?.Invoke();
    }
    private bool CanCancelMethod(object parameter) => true;
    private void OkMethod(object parameter)
    {
        CopyFile();
    }
    private bool CanOkMethod(object parameter) => true;
    private void SelectPathMethod(object parameter)
    {
        System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
        if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            SelectedPath = folderDialog.SelectedPath + "\\";
    }
    private bool CanSelectPathMethod(object parameter) => true;
    private string _selectedPath;
    public string SelectedPath
    {
        get { return _selectedPath; }
        set
        {
            _selectedPath = value;
            RaisePropertyChanged();
        }
    }

    private void CopyFile()
    {
        // Sources are built by plain concatenation, so RecipeFolder must end in a separator for
        // these paths to be valid.
        string path = AppServices.Settings.RecipeFolder + "LDM\\LDM_GeneralRecipe_V6.frcp";
        string path0 = AppServices.Settings.RecipeFolder + "LDM\\LDM_PrimitiveList.fprl";
        string fileName = _scanner.GetSerialNumber2();
        // Drops the "XYScanner " prefix from the serial text; for example "XYScanner A01" gives
        // "A01", so dst becomes SelectedPath followed by LDM\LDM_GeneralRecipe_V6_A01.frcp.
        fileName = fileName.Replace("XYScanner ", "");
        string dst = SelectedPath + "LDM\\LDM_GeneralRecipe_V6_" + fileName + ".frcp";
        string dst0 = SelectedPath + "LDM\\LDM_PrimitiveList_" + fileName + ".fprl";
        string path2 = AppServices.Settings.RecipeFolder + "LDM\\LDM_GeneralRecipe_V5.frcp";
        string path1 = AppServices.Settings.RecipeFolder + "LDM\\LDM_PrimitiveList_V5.fprl";
        string path_old_recipe = SelectedPath + "LDM\\LDM_OldRecipe_" + fileName + ".frcp"; // old 버전 obe 호환을 위해 script 값 copy 위치 변경
        string path_old_stage = SelectedPath + "dcp\\stage_" + fileName + ".scp"; // old 버전 obe 호환을 위해 script 값 copy 위치 변경

        // File.Copy does not create folders, so the LDM and dcp subfolders must already exist
        // under SelectedPath; otherwise the copy throws and the catch below reports it.
        try
        {
            // The V5 files are optional and are copied only when present; every copy overwrites an
            // existing target.
            if (File.Exists(path2))
                File.Copy(path2, path_old_recipe, true);
            if (File.Exists(path1))
                File.Copy(path1, path_old_stage, true);

            // The V6 files are required: a missing source throws here, which skips the success
            // message and Completed.
            File.Copy(path, dst, true);
            File.Copy(path0, dst0, true);
            MessageService.Show("Export Complete!", "XYScanner", new FSMessageBoxOptions() { Severity = FSMessageSeverity.Information, SpecialOption = FSMessageBoxSpecialOption.TopMost });
            Completed?.Invoke();
        }
        catch (Exception ex)
        {
            // Any failure, including one after a partial copy, only shows the exception text;
            // files already copied stay in place.
            MessageService.Show("Error : " + ex.ToString(), "XYScanner", new FSMessageBoxOptions() { Severity = FSMessageSeverity.Error, SpecialOption = FSMessageBoxSpecialOption.TopMost });
        }
    }
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void RaisePropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
