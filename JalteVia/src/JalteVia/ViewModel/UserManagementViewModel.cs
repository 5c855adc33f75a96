/*
 * Keeps the list of login accounts and the anonymous access level, loading them from an encrypted
 * JSON file when constructed and writing them back when the screen closes. The list always starts
 * with a built-in Installer administrator, and stored users are appended after it. InitializeView
 * must run before the view is shown, because it fills the anonymous-level choices, picks the
 * defaults and binds the view. CheckLogin and CanUserAccessFeature read the shared Users list
 * together with CurrentUser, CurrentPassword and IsAnonymous, which callers set first. Adding a
 * user goes through a separate edit view whose Completed event writes its result back into Users.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using JalteVia.Model;
using JalteVia.View;
using JalteVia.View.WPF;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NLog;

namespace JalteVia.ViewModel
{
    public class UserManagementViewModel : INotifyPropertyChanged
    {
        private readonly ApplicationEngine engine;
        /// <summary>
        /// Set only when a version 1 file was read; it tells InitializeView not to overwrite the
        /// anonymous level that came from the file.
        /// </summary>
        private readonly bool isAppliJsonFileExist;
        /// <summary>
        /// Path of the encrypted user file, used both for reading in the constructor and for
        /// writing in OnClose.
        /// </summary>
        private readonly string applicationIndx;
        private ICommand closeCommand;
        private ICommand addCommand;
        private ICommand removeCommand;

        #region Properties

        public UserManagementView View { get; set; }

        /// <summary>
        /// Holds only the Installer entry when there is no file or loading fails; the constructor
        /// replaces it once a version 1 file is read.
        /// </summary>
        private readonly ObservableCollection<User> users = new ObservableCollection<User> { new User("Installer", "Install1234!", AccessLevel.Admin) };
        public ObservableCollection<User> Users
        {
            get { return this.users; }
        }

        public ObservableCollection<string> AnonymousLevels { get; private set; }

        #endregion
        #region Events
        public event CompletedHandler Completed;
        #endregion
                
        /// <summary>
        /// The version is taken by text search before full deserialization, and only version 1 is
        /// loaded. For any other version, or when no version is found, the default Installer-only
        /// list is kept.
        /// </summary>
        public UserManagementViewModel(ApplicationEngine engine)
        {
            this.engine = engine;
            applicationIndx = HiddenFolderLocator.CreateHiddenDataPath();
            if (!File.Exists(applicationIndx))
            {
                ApplicationEngine.Logger.Info("User file not found, using 'Installer' as default");
                return;
            }

            try
            {
                var fileData = CipherHolder.StringCipher.Decrypt(File.ReadAllText(applicationIndx));
                int version = 0;
                if (fileData.Length > 12 && fileData.Contains("Version\":")) // At minimum we need "Version":n
                {
                    // The 8 + 1 skips the nine characters of Version":, so for
                    // {"Version":1,"Users":... the substring between that point and the next comma
                    // is "1". This works because JsonData serializes Version first and follows it
                    // with a comma.
                    int versionIndxStart = fileData.IndexOf("Version\":", 0, StringComparison.Ordinal) + 8 + 1;
                    int versionIndxNext = fileData.IndexOf(",", versionIndxStart, StringComparison.Ordinal);
                    version = int.Parse(fileData.Substring(versionIndxStart, versionIndxNext - versionIndxStart));
                }

                if (version == 1)
                {
                    ExpandoObjectConverter expandoObjectConverter = new ExpandoObjectConverter();

                    var jsonData = JsonConvert.DeserializeObject<JsonData>(fileData, expandoObjectConverter);

                    // Installer is put back at the front here because OnClose leaves it out of the
                    // file.
                    var obj = new List<User>()
                    {
                        new User("Installer", "Install1234!", AccessLevel.Admin)
                    };
                    foreach (var item in jsonData.Users)
                    {
                        obj.Add(item);
                    }

                    users = new ObservableCollection<User>(obj);
                    SelectedAnonymousLevel = jsonData.AnonymousLevel;
                    isAppliJsonFileExist = true;
                }
            }
            catch (Exception e)
            {
                // Any failure in decrypting, version parsing or deserializing ends up here,
                // leaving Users as the Installer-only default.
                ApplicationEngine.Logger.Error($"Failed parsing appli.json file - {e}");
            }
        }

        public void InitializeView()
        {
            View = new UserManagementView();

            View.SelectUserEvent += UserSelected;

            // The choices are Disabled plus one description for each distinct numeric AccessLevel.
            // Distinct drops the alias values such as Power, so there are four entries in all.
            var anonymousLevelList = new List<string> { "Disabled" };
            foreach (AccessLevel anonymousAccessLevel in Enum.GetValues(typeof (AccessLevel)).Cast<AccessLevel>().Distinct())
            {
                anonymousLevelList.Add(anonymousAccessLevel.GetDescription());
            }
            AnonymousLevels = new ObservableCollection<string>(anonymousLevelList);
            // With no saved file, anonymous access starts as Disabled.
            if (!isAppliJsonFileExist)
            {
                SelectedAnonymousLevel = AnonymousLevels.First();
            }
            // Installer is always first, so the view opens with it selected.
            SelectedUser = Users.First();
            // Bound last: the lists above raise no change notification.
            View.DataContext = this;
        }

        #region User

        /// <summary>
        /// A plain data holder that is serialized as-is into the user file. The parameterless
        /// constructor is what Json.NET uses to rebuild entries on load.
        /// </summary>
        public class User
        {
            private string username;
            private string password;
            private AccessLevel accessLevel;

            public User()
            {
                
            }

            public User(string username, string password, AccessLevel accessLevel)
            {
                Username = username;
                Password = password;
                UserAccessLevel = accessLevel;
            }

            public User(User another)
            {
                Username = another.Username;
                Password = another.Password;
                UserAccessLevel = another.UserAccessLevel;
            }

            public string Username
            {
                get { return username; }
                set { username = value; }
            }

            public string Password
            {
                get { return password; }
                set { password = value; }
            }

            public AccessLevel UserAccessLevel
            {
                get { return accessLevel; }
                set { accessLevel = value; }
            }

            /// <summary>
            /// Read-only text for display; it is derived from UserAccessLevel, so it needs no
            /// storage of its own.
            /// </summary>
            public string DisplayAccessLevel
            {
                get { return UserAccessLevel.GetDescription(); }
            }
        }

        /// <summary>
        /// Field order matters: Version must come first so the constructor's text search finds it
        /// followed by a comma. UserAccessLevel is stored by Json.NET as its number, so renumbering
        /// AccessLevel changes the meaning of stored users.
        /// </summary>
        public struct JsonData
        {
            public int Version;
            public List<User> Users;
            public string AnonymousLevel;
        }
        #endregion // User

        #region User Methods

        private string currentUser;
        private string currentPassword;

        /// <summary>
        /// Determine if the specified username/password is allowed to view the "Users" screen. The username/password must the administrator account or contain
        /// administrator privileges.
        /// </summary>
        public bool HasUserAdminRights(string current, string password)
        {
            // The username and password must both match exactly and case-sensitively, and the
            // level must be Admin. The built-in Installer account passes this check.
            return Users.Any(u => u.UserAccessLevel == AccessLevel.Admin && u.Username == current && u.Password == password);
        }

        public string CurrentUser
        {
            get { return currentUser; }
            set { currentUser = value; }
        }

        public string CurrentPassword
        {
            get { return currentPassword; }
            set { currentPassword = value; }
        }

        public string SelectedAnonymousLevel { get; set; }

        private User selectedUser;

        public User SelectedUser
        {
            get { return selectedUser; }
            set { selectedUser = value; }
        }

        public bool IsAnonymous { get; set; }

        public bool CheckLogin()
        {
            // Anonymous login succeeds only when the anonymous level is not Disabled. Otherwise
            // some user must match both username and password exactly.
            return (IsAnonymous && AnonymousAllowed) || Users.Any(u => u.Username == CurrentUser && u.Password == CurrentPassword);
        }

        public bool CanUserAccessFeature(AccessLevel featureLevel)
        {
            if (IsAnonymous)
            {
                // A Disabled level yields -1, which is below Operator (0), so anonymous users are
                // then denied every feature.
                return GetSelectedAnonymousLevel() >= (int)featureLevel;
            }

            // The match is by username only; the password is checked earlier, in CheckLogin.
            var user = Users.FirstOrDefault(u => u.Username == CurrentUser);

            if (user == null)
            {
                ApplicationEngine.Logger.Error("Invalid User selected!");
                // An unknown user still gets Operator-level features and nothing higher.
                return featureLevel == AccessLevel.Operator;
            }

            // Relies on the numeric order Operator 0 < AdvancedOperator 1 < Admin 2. For example,
            // an AdvancedOperator user passes for Manufacturing (1) but fails for Power (2).
            return user.UserAccessLevel >= featureLevel;
        }
		/// <summary>
		/// Only the Installer entry is protected; a null selection yields true.
		/// </summary>
		public bool CanRemove
		{
			get { return SelectedUser?.Username != "Installer"; }
		}
        /// <summary>
        /// More than one entry means at least one user exists besides the always-present Installer.
        /// </summary>
        public bool UsersCreated
        {
            get { return Users.Count > 1; }
        }
        public bool AnonymousAllowed
        {
            get
            {
                return this.SelectedAnonymousLevel != "Disabled";
            }
        }

        /// <summary>
        /// Each command is created on first access and reused afterwards; all three can always
        /// execute.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return closeCommand 
                    ?? (closeCommand = new RelayCommand(o => OnClose(), o => true));
            }
        }
        public ICommand AddCommand
        {
            get
            {
                return addCommand 
                    ?? (addCommand = new RelayCommand(o => AddUser(), o => true));
            }
        }
        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand 
                    ?? (removeCommand = new RelayCommand(o => RemoveUser(), o => true));
            }
        }
        
        /// <summary>
        /// Raises CanRemove only when the selection actually changes, because the SelectedUser
        /// setter does not raise change notification itself.
        /// </summary>
        public void UserSelected(User user)
        {
            if (SelectedUser == user)
                return;

            SelectedUser = user;
            OnPropertyChanged("CanRemove");
        }

        /// <summary>
        /// Installer is left out of the saved file and re-added on load. Completed is raised
        /// whether or not saving succeeds.
        /// </summary>
        public void OnClose()
        {
            //Save Users
            try
            {
                var list = new List<User>();
                foreach (var user in Users)
                {
                    if (user.Username != "Installer")
                    {
                        list.Add(user);
                    }
                }

                var fileString = CipherHolder.StringCipher.Encrypt(JsonConvert.SerializeObject(new JsonData
                {
                    Version = 1,
                    Users = list,
                    AnonymousLevel = SelectedAnonymousLevel
                }));

                File.WriteAllText(applicationIndx, fileString);
            }
            catch (Exception e)
            {
                ApplicationEngine.Logger.Error($"Failed saving application.indx - {e}");
            }
            Completed?.Invoke();
        }
        private void AddUser()
        {
            UserEditViewModel userEditViewModel = new UserEditViewModel(engine, this);
            userEditViewModel.InitializeView();
            // An existing user with the same name is removed before adding the new one, so saving
            // under an existing name replaces that entry. If the name is Installer, the
            // replacement lasts only for this session, since OnClose never saves that name. The
            // edit view is closed whether or not a username was given.
            userEditViewModel.Completed += delegate
            {
                if (!string.IsNullOrEmpty(userEditViewModel.Username))
                {
                    var existing = Users.SingleOrDefault(u => u.Username == userEditViewModel.Username);
                    if (existing != null)
                    {
                        Users.Remove(existing);
                    }
                    Users.Add(new User(userEditViewModel.Username, userEditViewModel.Password, userEditViewModel.CurrentAccessLevel));
                }
                engine.ApplicationView.Close(userEditViewModel.View);
            };
            engine.ApplicationView.ShowIndependently(userEditViewModel.View, true, true, false, null);
        }

        private void RemoveUser()
        {
            // The user is looked up by name, so the entry removed is the one in Users that has the
            // selected user's name.
            var user = Users.SingleOrDefault(u => u.Username == SelectedUser.Username);
            if (user != null)
            {
                Users.Remove(user);
            }
            // Selection falls back to the first entry, which is Installer while it is still
            // present.
            SelectedUser = Users.First();
            OnPropertyChanged("UsersCreated");

        }
        /// <summary>
        /// Maps the stored description text back to its number. Each description belongs to only
        /// one numeric value, so aliases cannot give different results: Advanced Operator gives 1
        /// whether it matches AdvancedOperator, ProcessEngineer or Manufacturing. It returns -1
        /// when anonymous access is Disabled or no description matches.
        /// </summary>
        private int GetSelectedAnonymousLevel()
        {
            if (AnonymousAllowed)
            {
                foreach (AccessLevel anonymousAccessLevel in Enum.GetValues(typeof(AccessLevel)))
                {
                    if (anonymousAccessLevel.GetDescription() == SelectedAnonymousLevel)
                    {
                        return (int)anonymousAccessLevel;
                    }
                }
            }
            return -1;
        }

        #endregion // User Methods

        #region Command

        /// <summary>
        /// The numeric order is what access checks compare, and the description text is both shown
        /// to users and saved as the anonymous level. Changing either one alters existing files and
        /// checks.
        /// </summary>
        public enum AccessLevel
        {
            [Description("Operator")]
            Operator,
            [Description("Advanced Operator")]
            AdvancedOperator,
            [Description("Admininstrator")]
            Admin,
            // Names the program gates its features with, each at the level its use implies.
            [Description("Admininstrator")]
            Power = Admin,
            [Description("Admininstrator")]
            ServiceMode = Admin,
            [Description("Admininstrator")]
            MaintananceUser = Admin,
            [Description("Advanced Operator")]
            ProcessEngineer = AdvancedOperator,
            [Description("Advanced Operator")]
            Manufacturing = AdvancedOperator
        }

        #endregion // Command

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers in this class pass the property name explicitly; the CallerMemberName default
        /// fills in the name only when it is called from inside a property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
