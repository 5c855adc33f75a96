using System.Runtime.InteropServices;
using JalteVia.View;
using JalteVia.ViewModel;
using NLog;

namespace JalteVia.Model
{
	/// <summary>
	/// This class is a framework independent class that both the internal and external interface
	/// classes use to handle embedded views.
	/// </summary>
	public class ApplicationEngine
	{
		#region Private Data

		private readonly IApplicationView _applicationView;

		// Store a reference to the logger
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private UserManagementViewModel _userManagementModel;

		private LoginViewModel _loginViewModel;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a reference to the IApplicationView.
		/// </summary>
		public IApplicationView ApplicationView => this._applicationView;

		/// <summary>
		/// Gets a reference to the Logger.
		/// </summary>
		public static Logger Logger => _logger;

		/// <summary>
		/// Gets/sets a reference to the UserManagementModel.
		/// </summary>
		public UserManagementViewModel UserManagementModel { get => this._userManagementModel; private set => this._userManagementModel = value; }

		#endregion

		#region Attaching to the Console

		/// <summary>
		/// A Win32 call, so this class runs only on Windows.
		/// </summary>
		[DllImport( "kernel32.dll" )]
		static extern bool AttachConsole( int dwProcessId );

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for use when width and height is not specified for a view.
		/// </summary>
		/// <param name="framework">An enumeration to indicate the user interface framework that is in use.</param>
		public ApplicationEngine( UiFramework framework )
		{
			// Runs before the view is created because ShowLoginView relies on both view models
			// built here.
			this.Initialize();

			this._applicationView = ApplicationViewFactory.CreateView( framework, null, null );

			// If the login is not confirmed, ApplicationView is left null, and that is how callers
			// learn that startup was cancelled.
			if ( !this.ShowLoginView() )
			{
				// Cancel
				this._applicationView = null;
			}
		}

		/// <summary>
		/// Constructor that allows the width and height to be specified.
		/// </summary>
		/// <param name="framework">An enumeration to indicate the user interface framework that is in use.</param>
		/// <param name="viewWidth">View Width</param>
		/// <param name="viewHeight">View Height</param>
		public ApplicationEngine( UiFramework framework, double viewWidth, double viewHeight )
		{
			this.Initialize();

			this._applicationView = ApplicationViewFactory.CreateView( framework, viewWidth, viewHeight );

			if ( !this.ShowLoginView() )
			{
				// Cancel
				this._applicationView = null;
			}
		}

		#endregion

		/// <summary>
		/// Attaches to the parent console and creates the User Management and Login view models.
		/// </summary>
		private void Initialize()
		{
			// -1 attaches to the parent process's console so console output reaches the launching
			// terminal. The result is ignored, so a start without a parent console carries on.
			AttachConsole( -1 );

			this.UserManagementModel = new UserManagementViewModel( this );

			// Takes the user management model, so that model must be created first.
			this._loginViewModel = new LoginViewModel( this, this.UserManagementModel );
		}

		/// <summary>
		/// Shows the Login view and returns whether it was confirmed.
		/// </summary>
		private bool ShowLoginView()
		{
			this._loginViewModel.CreateLoginView();

			// Subscribed before showing, because OK and Cancel both raise Completed and rely on
			// this handler to close the view.
			this._loginViewModel.Completed += this.OnLoginCompleted;

			// The returned flag decides whether the constructor keeps the view.
			return this.ApplicationView.ShowIndependently( this._loginViewModel.View, true, true, false, null );
		}
		/// <summary>
		/// Event handler for when the Login Completed event is raised, closes the Login view.
		/// </summary>
		private void OnLoginCompleted()
		{
			this.ApplicationView.Close( this._loginViewModel.View );
		}
	}
}
