/*
 * Wraps the AxMountainX ActiveX host in a WinForms UserControl that it fills completely.
 * InitializeComponent creates the host and sets its properties, including state loaded from this
 * class's resources, inside a BeginInit/EndInit pair with layout suspended.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AxmountainsLib;

namespace MntAxLib
{
	public class MntAxControl : UserControl
	{
		public MntAxControl ()
		{
			InitializeComponent ();
		}

		protected override void Dispose (bool disposing)
		{
			// The components container is disposed only when disposing is true, that is, on an
			// explicit Dispose and not during finalization.
			if (disposing && this.components != null)
				this.components.Dispose ();

			base.Dispose (disposing);
		}

		private IContainer components;
		public AxmountainsLib.AxMountainX axMountainX1;

		private void InitializeComponent ()
		{
			var componentResourceManager = new ComponentResourceManager (typeof(MntAxControl));

			this.axMountainX1 = new AxmountainsLib.AxMountainX ();
			((ISupportInitialize)(this.axMountainX1)).BeginInit ();

			// SuspendLayout
			//
			this.SuspendLayout ();
			// 
			// axMountainX1
			// 
			this.axMountainX1.Dock = DockStyle.Fill;
			this.axMountainX1.Enabled = true;
			this.axMountainX1.Location = new Point (0, 0);
			this.axMountainX1.Name = "axMountainX1";
			// Restores the control's saved state from this type's resources, stored under this
			// key.
			this.axMountainX1.OcxState = ((AxHost.State)(componentResourceManager.GetObject ("axMountainX1.OcxState")));
			this.axMountainX1.Size = new Size (1997, 1292);
			this.axMountainX1.TabIndex = 0;

			// 
			// MntAxControl
			// 
			this.AutoScaleDimensions = new SizeF (9f, 20f);
			// The control rescales by font relative to the 9x20 base dimensions set above.
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add (this.axMountainX1);
			this.Name = "MntAxControl";
			this.Size = new Size (1997, 1292);

			((ISupportInitialize)(this.axMountainX1)).EndInit ();
			// Passing false resumes layout without forcing an immediate layout pass.
			this.ResumeLayout (false);
		}

	}
}
