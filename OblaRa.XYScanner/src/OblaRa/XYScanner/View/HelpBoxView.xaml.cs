using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using JalteVia.View;
using NLog;
using Application = System.Windows.Application;

namespace OblaRa.XYScanner.View
{
	public partial class HelpBoxView : UserControl, IView, IComponentConnector
	{
		public HelpBoxView()
		{
			this.InitializeComponent();
			this.Browser.Navigate(new Uri(StringTableLoader.GetString(18878)));
		}

		private Logger Log
		{
			get
			{
				return AppServices.Logger;
			}
		}

		public string Header
		{
			get
			{
				return StringTableLoader.GetString(18771);
			}
		}

		public bool Resizable
		{
			get
			{
				return this.resizable;
			}
			set
			{
				this.resizable = value;
			}
		}

		public event VisibilityChangedHandler VisibilityChanged;

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Window window = Window.GetWindow(this);
			this.Browser.Dispose();
			if (window == null)
			{
				return;
			}
			window.Close();
		}

		private void LogSystemInfo()
		{
			try
			{
				this.Log.Info<OperatingSystem>(StringTableLoader.GetString(18791), Environment.OSVersion);
				this.Log.Info(Environment.Is64BitOperatingSystem ? StringTableLoader.GetString(18708) : StringTableLoader.GetString(18696));
				this.Log.Info(StringTableLoader.GetString(18736), Environment.SystemDirectory);
				this.Log.Info(StringTableLoader.GetString(18650), Environment.ProcessorCount);
				this.Log.Info(StringTableLoader.GetString(18669), Environment.UserDomainName);
				this.Log.Info(StringTableLoader.GetString(18672), Environment.UserName);
				this.Log.Info(StringTableLoader.GetString(18562));
				foreach (DriveInfo drive in DriveInfo.GetDrives())
				{
					try
					{
						this.Log.Info(StringTableLoader.GetString(18579), new object[]
						{
							drive.Name,
							drive.VolumeLabel,
							drive.DriveType,
							drive.DriveFormat,
							drive.TotalSize,
							drive.AvailableFreeSpace
						});
					}
					catch
					{
					}
				}
				this.Log.Info<Version>(StringTableLoader.GetString(18439), Environment.Version);
			}
			catch
			{
			}
		}

		private void ExportButton_Click(object sender, RoutedEventArgs e)
		{
			this.CreateSupportPackage();
		}

		private static string CopyToFolder(string folder, string sourceFile)
		{
			string target = folder + Path.GetFileName(sourceFile);
			try
			{
				File.Copy(sourceFile, target);
			}
			catch (Exception)
			{
			}
			return target;
		}

		private void CreateSupportPackage()
		{
			this.Cursor = Cursors.Wait;
			this.LogSystemInfo();
			string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
			string packageFolder = baseDirectory + StringTableLoader.GetString(18449);
			try
			{
				DirectoryInfo existingFolder = new DirectoryInfo(packageFolder);
				foreach (FileInfo file in existingFolder.GetFiles())
				{
					file.Delete();
				}
			}
			catch (Exception)
			{
			}
			Directory.CreateDirectory(packageFolder);
			HelpBoxView.CopyToFolder(packageFolder, AppServices.Settings.RecipeFolder);
			HelpBoxView.CopyToFolder(packageFolder, Path.ChangeExtension(AppServices.Settings.RecipeFolder, StringTableLoader.GetString(18476)));
			HelpBoxView.CopyToFolder(packageFolder, baseDirectory + StringTableLoader.GetString(18470));
			HelpBoxView.CopyToFolder(packageFolder, Path.GetDirectoryName(AppServices.Settings.RecipeFolder) + StringTableLoader.GetString(18480));
			HelpBoxView.CopyToFolder(packageFolder, Path.GetDirectoryName(AppServices.Settings.RecipeFolder) + StringTableLoader.GetString(19397));
			DirectoryInfo logFolder = new DirectoryInfo(baseDirectory + StringTableLoader.GetString(19434));
			foreach (FileInfo logFile in logFolder.GetFiles())
			{
				DateTime lastWrite = File.GetLastWriteTime(logFile.FullName);
				DateTime limit = DateTime.Today.Subtract(TimeSpan.FromDays(2.0));
				if (lastWrite.Ticks >= limit.Ticks)
				{
					HelpBoxView.CopyToFolder(packageFolder, logFile.FullName);
				}
			}
			string zipFile = baseDirectory + StringTableLoader.GetString(19437);
			if (File.Exists(zipFile))
			{
				File.Delete(zipFile);
			}
			ZipFile.CreateFromDirectory(packageFolder, zipFile);
			this.Cursor = Cursors.Arrow;
			System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
			dialog.Filter = StringTableLoader.GetString(19455);
			dialog.Title = StringTableLoader.GetString(19342);
			dialog.ShowDialog();
			if (dialog.FileName != "")
			{
				if (File.Exists(dialog.FileName))
				{
					File.Delete(dialog.FileName);
				}
				try
				{
					File.Copy(zipFile, dialog.FileName);
				}
				catch (Exception)
				{
					MessageService.ShowMessage(StringTableLoader.GetString(19358) + dialog.FileName + StringTableLoader.GetString(19372), "", new FSMessageBoxOptions
					{
						Severity = FSMessageSeverity.Error,
						SpecialOption = FSMessageBoxSpecialOption.OkOnly
					});
					return;
				}
				MessageService.ShowMessage(StringTableLoader.GetString(19365) + dialog.FileName + StringTableLoader.GetString(19273), "", new FSMessageBoxOptions
				{
					SpecialOption = FSMessageBoxSpecialOption.OkOnly
				});
			}
		}

		private bool resizable;
	}
}
