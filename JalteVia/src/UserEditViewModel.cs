using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using JalteVia.Model;
using JalteVia.View;
using JalteVia.View.WPF;
using JalteVia.ViewModel;

internal class UserEditViewModel : INotifyPropertyChanged
{
	#region Private Data

	private UserView _view;
	private readonly ApplicationEngine _applicationEngine;
	private readonly UserManagementViewModel _userManagementViewModel;
	private ICommand _okCommand;
	private ICommand _cancelCommand;
	private string _username;
	private string _password;
	private ObservableCollection<string> _accessLevels;
	private UserManagementViewModel.AccessLevel _currentAccessLevel;

	#endregion

	#region Internal Properties

	/// <summary>
	/// The User View.
	/// </summary>
	internal UserView View
	{
		get => this._view;

		set => this._view = value;
	}

	#endregion

	#region Events

	internal event CompletedHandler Completed;

	#endregion

	#region Constructors

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="applicationEngine">Reference to application engine</param>
	/// <param name="userManagementViewModel">Reference to User Management view model</param>
	internal UserEditViewModel(ApplicationEngine applicationEngine, UserManagementViewModel userManagementViewModel)
	{
		this._applicationEngine = applicationEngine;
		this._userManagementViewModel = userManagementViewModel;
	}

	#endregion

	#region Internal Methods

	/// <summary>
	/// Initialises the User View.
	/// </summary>
	internal void InitializeView()
	{
		this.View = new UserView { DataContext = this };

		var accessLevels = new List<string>();

		foreach (UserManagementViewModel.AccessLevel accessLevel in Enum.GetValues(typeof(UserManagementViewModel.AccessLevel)).Cast<UserManagementViewModel.AccessLevel>().Distinct())
		{
			accessLevels.Add(accessLevel.GetDescription());

		}
		this.AccessLevels = new ObservableCollection<string>(accessLevels);
		this.CurrentAccessLevel = UserManagementViewModel.AccessLevel.Operator;
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// A collection of access levels. 
	/// </summary>
	public ObservableCollection<string> AccessLevels
	{
		get => this._accessLevels;

		private set => this._accessLevels = value;
	}

	/// <summary>
	/// The currently selected access level.
	/// </summary>
	public UserManagementViewModel.AccessLevel CurrentAccessLevel
	{
		get => this._currentAccessLevel;

		set => this._currentAccessLevel = value;
	}

	/// <summary>
	/// Determines the state of the Ok ICommand.
	/// </summary>
	public bool IsOk
	{
		get
		{
			var username = this.Username?.Trim();

			var password = this.Password?.Trim();

			return !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password) && this.Username != "anonymous";
		}
	}

	/// <summary>
	/// User Name property.
	/// </summary>
	public string Username
	{
		get => _username;

		set
		{
			_username = value;

			this.OnPropertyChanged(ResourceLoader.GetString(8674));
			this.OnPropertyChanged(ResourceLoader.GetString(8699));
		}
	}

	/// <summary>
	/// Password Name property.
	/// </summary>
	public string Password
	{
		get => _password;

		set
		{
			_password = value;

			this.OnPropertyChanged(ResourceLoader.GetString(8692));
			this.OnPropertyChanged(ResourceLoader.GetString(8589));
		}
	}

	/// <summary>
	/// Gets/sets the SelectedAccessLevel.
	/// </summary>
	public string SelectedAccessLevel
	{
		get => this.CurrentAccessLevel.GetDescription();

		set
		{
			foreach (UserManagementViewModel.AccessLevel accessLevel in Enum.GetValues(typeof(UserManagementViewModel.AccessLevel)))
			{
				if (accessLevel.GetDescription() == value)
				{
					this.CurrentAccessLevel = accessLevel;

					break;
				}
			}
		}
	}

	#endregion

	#region Public Properties Implementing Commands

	/// <summary>
	/// Command that returns to the main part of the application.
	/// </summary>
	public ICommand OkCommand => this._okCommand ?? (this._okCommand =
		                             new RelayCommand(this.OnOkCommand,
			                             this.CanExecuteOk));

	/// <summary>
	/// Cancels editing the user and continues.
	/// </summary>
	public ICommand CancelCommand =>
		this._cancelCommand ?? (this._cancelCommand = new RelayCommand(this.OnCancelCommand, x => true));

	#endregion

	#region Event Handlers

	/// <summary>
	/// Handler for the OK command, which confirms any existing user and returns control.
	/// </summary>
	private void Ok()
	{
		foreach (UserManagementViewModel.User user in this._userManagementViewModel.Users.ToList())
		{
			if (user.Username != this.Username)
				continue;

			// Do you want to replace?
			if (this._applicationEngine.ApplicationView.GetConfirmation("The User Name '" + this.Username + "' is already in use.  Do all changes you wish to make and then close.  To override press OK to replace settings..", 
				    "User Exists", 
				    FSMessageSeverity.Warning))
				continue;

			this.ClearUserData();
		}
		
		((System.Windows.Window)this.View.Parent).DialogResult = true;

		this.Completed?.Invoke();
	}

	/// <summary>
	/// Cancels editing the user and continues.
	/// </summary>
	private void Cancel()
	{
		this.ClearUserData();

		this.Completed?.Invoke();
	}

	/// <summary>
	/// Clears the login data.
	/// </summary>
	private void ClearUserData()
	{
		this.Username = "";
		this.Password = "";
		this.CurrentAccessLevel = UserManagementViewModel.AccessLevel.Operator;
	}

	/// <summary>
	/// Executes the OK command.
	/// </summary>
	/// <param name="parameter">The command parameter</param>
	private void OnOkCommand(object parameter)
	{
		this.Ok();
	}

	/// <summary>
	/// Can the OK command be executed?
	/// </summary>
	/// <param name="parameter">The command parameter</param>
	/// <returns>True if the entered data is valid.</returns>
	private bool CanExecuteOk(object parameter)
	{
		return this.IsOk;
	}

	/// <summary>
	/// Executes the Cancel command.
	/// </summary>
	/// <param name="parameter">The command parameter</param>
	private void OnCancelCommand(object parameter)
	{
		this.Cancel();
	}

	#endregion

	#region INotifyPropertyChanged Event

	/// <summary>
	/// Event for publishing property changes.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Notifies the framework that a property value has changed.
	/// </summary>
	/// <param name="propertyName">Name of the property that has changed.</param>
	protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion
}
