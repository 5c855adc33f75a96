using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using JalteVia.Model;
using JalteVia.View;
using JalteVia.View.WPF;
using JalteVia.ViewModel;

/// <summary>
/// Backs the login view. The user name, password and anonymous flag are held in the user management
/// model; this class forwards them and raises change notifications.
/// </summary>
internal class LoginViewModel : INotifyPropertyChanged
{
	#region Public Properties

	public LoginView View { get => this._view; set => this._view = value; }

	#endregion

	#region Events

	public event CompletedHandler Completed;

	#endregion

	#region Private Data

	private LoginView _view;
	private readonly ApplicationEngine _applicationEngine;
	private readonly UserManagementViewModel _userManagementViewModel;
	private ICommand _okCommand;
	private ICommand _cancelCommand;
	private ICommand _manageUsersCommand;

	#endregion

	#region Constructor

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="applicationEngine">Reference to application engine</param>
	/// <param name="userManagementViewModel">Reference to User Management view model</param>
	public LoginViewModel(ApplicationEngine applicationEngine, UserManagementViewModel userManagementViewModel)
	{
		this._applicationEngine = applicationEngine;
		this._userManagementViewModel = userManagementViewModel;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Initialises the Login View.
	/// </summary>
	public void CreateLoginView()
	{
		// View must be set before Cancel runs or IsAnonymous is set to true, because clearing
		// Password reaches View.PasswordBox.
		this.View = new LoginView { DataContext = this };
		// Every login starts in named mode, even if the previous session was anonymous.
		this.IsAnonymous = false;
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// Is the User Name and associated Password valid to allow access to User Management?
	/// </summary>
	public bool CanManageUsers => this._userManagementViewModel.HasUserAdminRights(this.Username, this.Password) || !this._userManagementViewModel.UsersCreated;

	/// <summary>
	/// Is this combination of Username and Password valid?
	/// </summary>
	public bool CanLogin => this._userManagementViewModel.CheckLogin();

	/// <summary>
	/// Is Anonymous Login allowed?
	/// </summary>
	public bool AnonymousAllowed => this._userManagementViewModel.AnonymousAllowed;

	/// <summary>
	/// Is it possible to enter a Username?
	/// </summary>
	public bool UsernameEnabled => !this.IsAnonymous || !this.AnonymousAllowed;

	/// <summary>
	/// Gets/sets the IsAnonymous property in the view model.
	/// </summary>
	public bool IsAnonymous
	{
		get => this._userManagementViewModel.IsAnonymous;

		set
		{
			this._userManagementViewModel.IsAnonymous = value;

			// Anonymous login clears both credentials. This does not recurse, because the Username
			// setter writes IsAnonymous back only for a non-empty name.
			if (value)
			{
				this.Username = "";
				this.Password = "";
			}

			// Property names come from ResourceLoader rather than literals, so renaming a property
			// also means changing its resource string.
			this.OnPropertyChanged(ResourceLoader.GetString(8374));
			this.OnPropertyChanged(ResourceLoader.GetString(8527));
			this.OnPropertyChanged(ResourceLoader.GetString(8516));
			this.OnPropertyChanged(ResourceLoader.GetString(8532));
		}
	}

	/// <summary>
	/// Gets/sets the Username property in the view model.
	/// </summary>
	public string Username
	{
		get => this._userManagementViewModel.CurrentUser;

		set
		{
			this._userManagementViewModel.CurrentUser = value;

			// Typing a name always ends anonymous mode, so a non-empty user name and IsAnonymous
			// never hold at the same time.
			if (!string.IsNullOrEmpty(value))
			{
				this.IsAnonymous = false;
			}

			this.OnPropertyChanged(ResourceLoader.GetString(8557));
			this.OnPropertyChanged(ResourceLoader.GetString(8546));
			this.OnPropertyChanged(ResourceLoader.GetString(8566));
			this.OnPropertyChanged(ResourceLoader.GetString(8457));
		}
	}

	/// <summary>
	/// Gets/sets the Password property in the view model.
	/// </summary>
	public string Password
	{
		get => this._userManagementViewModel.CurrentPassword;

		set
		{
			this._userManagementViewModel.CurrentPassword = value;

			// WPF's PasswordBox.Password cannot be bound, so an empty value is pushed to the
			// control directly. View must already be set.
			if (string.IsNullOrEmpty(value))
			{
				this.View.PasswordBox.Clear();
			}

			this.OnPropertyChanged(ResourceLoader.GetString(8478));
			this.OnPropertyChanged(ResourceLoader.GetString(8471));
			this.OnPropertyChanged(ResourceLoader.GetString(8486));
		}
	}

	#endregion

	#region Public Properties Implementing Commands

	/// <summary>
	/// Instructs the Login command handler to return control to the main part of the engine.
	/// </summary>
	public ICommand OkCommand => this._okCommand ?? (this._okCommand = new RelayCommand(this.OnOkCommand, x => this.CanLogin));

	/// <summary>
	/// Cancels the use of Login and continues with the application from before.
	/// </summary>
	public ICommand CancelCommand => this._cancelCommand ?? (this._cancelCommand = new RelayCommand(this.OnCancelCommand, x => true));

	/// <summary>
	/// Instructs the command handler for Manage Users to display the User Manager View.
	/// </summary>
	public ICommand ManageUsersCommand => this._manageUsersCommand ?? (this._manageUsersCommand = new RelayCommand(this.OnManageUsersCommand, x => true));

	#endregion

	#region Private Methods

	/// <summary>
	/// Handler for the OK command causes control to be returned to the main part of the engine.
	/// </summary>
	private void Ok()
	{
		// Checked again because Execute can be called without a prior CanExecute.
		if (!this.CanLogin)
		{
			return;
		}

		ApplicationEngine.Logger.Info(this.IsAnonymous ? "Logged in anonymously." : "Logged in as " + this._userManagementViewModel.CurrentUser);

		((System.Windows.Window)this.View.Parent).DialogResult = true;

		// OK sets the window's DialogResult to true and Cancel does not. Both then raise Completed
		// so that the engine closes the view.
		this.Completed?.Invoke();
	}

	/// <summary>
	/// Handler for the Cancel command returns control the the main part of the engine.
	/// Causes the use of Login to be cancelled.
	/// </summary>
	private void Cancel()
	{
		// Clears the credentials held in the shared user management model before leaving anonymous
		// mode.
		this.Username = "";
		this.Password = "";
		this.IsAnonymous = false;

		ApplicationEngine.Logger.Debug("Login Cancelled");

		this.Completed?.Invoke();
	}

	/// <summary>
	/// Causes the User Manager to be displayed and control interacts with that View from now on.
	/// </summary>
	private void ManageUsers()
	{
		this._userManagementViewModel.InitializeView();
		this._userManagementViewModel.Completed += this.OnUserManagementCompleted;
		// The result is ignored. OnUserManagementCompleted closes this view.
		this._applicationEngine.ApplicationView.ShowIndependently(this._userManagementViewModel.View, true, true, false, null);
	}

	# endregion

	#region INotifyPropertyChanged Event

	/// <summary>
	/// Event for publishing property changes.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;

	#endregion

	#region Protected Methods

	/// <summary>
	/// Method required for INotifyPropertyChanged Event - allows notifying the framework
	/// that a property value has changed.
	/// </summary>
	/// <param name="propertyName">Name of the property that has changed.</param>
	protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Executes the OK command.
	/// </summary>
	/// <param name="parameter">The command parameter</param>
	private void OnOkCommand(object parameter)
	{
		this.Ok();
	}

	/// <summary>
	/// Cancels the use of login and continues.
	/// </summary>
	/// <param name="parameter">The command parameter</param>
	private void OnCancelCommand(object parameter)
	{
		this.Cancel();
	}

	/// <summary>
	/// Manages the users.
	/// </summary>
	/// <param name="parameter">The command parameter</param>
	private void OnManageUsersCommand(object parameter)
	{
		this.ManageUsers();
	}
	/// <summary>
	/// Events handler for the Completed event of the User Management view, which causes the view to
	/// be closed.
	/// </summary>
	private void OnUserManagementCompleted()
	{
		this._applicationEngine.ApplicationView.Close(this._userManagementViewModel.View);
		// Lets the login view's bindings re-read state that user management may have changed.
		this.OnPropertyChanged(ResourceLoader.GetString(8661));
	}

	#endregion
}
