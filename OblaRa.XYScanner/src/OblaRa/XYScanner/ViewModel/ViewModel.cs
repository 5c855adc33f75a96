// ReSharper disable once CheckNamespace
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Arction.Wpf.BindableCharting;
using OblaRa.XYScanner.ViewModel;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;


namespace OblaRa.XYScanner.ViewModel
{
    public class ViewModelBase : DependencyObject
    {
        /// <summary>
        /// Returns a new instance only when the type derives from ViewModelBase, and any other type
        /// or null yields null. Activator.CreateInstance needs a public parameterless constructor
        /// on that type, which the protected one here does not supply.
        /// </summary>
        internal static ViewModelBase CreateViewModel(System.Type viewModelType)
        {
            if (typeof(ViewModelBase).IsAssignableFrom(viewModelType))
            {
                return System.Activator.CreateInstance(viewModelType) as ViewModelBase;
            }
            return null;
        }
        /// <summary>
        /// Walks the element tree depth first, recording every LightningChartUltimate with its
        /// parent. Recursion enters only Panel children, so charts inside other containers such as
        /// a ContentControl are not found. Dictionary.Add throws if the same chart is reached
        /// twice.
        /// </summary>
        protected static void GetCharts(UIElement uiElemet, ref Dictionary<LightningChartUltimate, DependencyObject> charts)
        {
            LightningChartUltimate chart = uiElemet as LightningChartUltimate;

            if (chart != null)
            {



                charts.Add(chart, chart.Parent);
            }


            System.Windows.Controls.Panel panel = uiElemet as System.Windows.Controls.Panel;

            if (panel != null)
            {
                foreach (UIElement child in panel.Children)
                {
                    GetCharts(child, ref charts);
                }
            }
        }
        internal delegate void ChartsCreatedCallback(List<object> charts);

        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Tells the garbage collector not to run this object's finalizer.
        /// </summary>
        protected void DisposedOf()
        {
            System.GC.SuppressFinalize(this);
        }

        protected void ChartsCreated(object chart)
        {
        }

        protected void ChartsCreated(List<object> charts)
        {
        }
    }
}

internal class MiniDocSelectViewModel : INotifyPropertyChanged
{
    #region Field Declarations
    private System.Windows.Input.ICommand _okCommand;
    private System.Windows.Input.ICommand _cancelCommand;
    public event CompletedHandler OkCompleted;
    public event CompletedHandler CancelCompleted;
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Constructors

    public MiniDocSelectViewModel()
    {
        // Fills the list from the map view's mini-doc names, and each name becomes one entry in
        // the bound collection.
        this._MiniDocs.Clear();
        AppServices.State.MapView.GetMiniDocs(out string[] miniDocs);
        foreach (string name in miniDocs)
        {
            _MiniDocs.Add(name);
        };
    }
    #endregion

    #region Data
    #region Command

    public System.Windows.Input.ICommand OkCommand
    {
        get
        {
            // Created on first read and cached, so bindings always get the same command. The null
            // predicate leaves it always enabled.
            return _okCommand ?? (_okCommand = new RelayCommand(OkCommandExecute, null));
        }
    }
    public System.Windows.Input.ICommand CancelCommand
    {
        get
        {
            return _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelCommandExecute, null));
        }
    }
    private void OkCommandExecute(Object obj)
    {
        // Nothing happens when no handler is attached, and the event carries no arguments.
        if (OkCompleted != null)
        {
            OkCompleted();
        }
    }
    private void CancelCommandExecute(Object obj)
    {
        if (CancelCompleted != null)
        {
            CancelCompleted();
        }
    }
    #endregion

    private System.Collections.ObjectModel.ObservableCollection<String> _MiniDocs = new System.Collections.ObjectModel.ObservableCollection<string>();
    public System.Collections.ObjectModel.ObservableCollection<String> MiniDocs
    {
        get => _MiniDocs;
        // Replacing the whole collection raises PropertyChanged so bindings switch to the new
        // instance. Adding to it notifies through the collection itself.
        set { _MiniDocs = value; OnPropertyChanged(); }
    }

    private string _selectedMiniDoc;
    public string SelectedMiniDoc
    {
        get => _selectedMiniDoc;
        set { _selectedMiniDoc = value; }
    }
    #endregion

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters can call this with no
    /// argument.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

}
