/*
 * Delegate type that accepts one UserManagementViewModel.User and returns nothing.
 */
using JalteVia.ViewModel;

namespace JalteVia.View.WPF
 {
     public delegate void SelectUser(UserManagementViewModel.User user);
 }
