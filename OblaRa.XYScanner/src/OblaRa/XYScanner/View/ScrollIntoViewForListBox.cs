/*
 * Attachable ListBox behavior that scrolls the newly selected item into view whenever the
 * selection changes, and unhooks itself on detach.
 */
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace OblaRa.XYScanner.View
{
	public class ScrollIntoViewForListBox : Behavior<ListBox>
	{
		protected override void OnAttached()
		{
			base.OnAttached();
			base.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
		}

		private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!(sender is ListBox))
			{
				return;
			}
			ListBox listbox = sender as ListBox;
			if (listbox.SelectedItem != null)
			{
				// Deferring the work through the dispatcher lets pending layout finish first.
				// SelectedItem is checked again because the selection may have been cleared before
				// the delegate runs.
				listbox.Dispatcher?.BeginInvoke(new Action(delegate
				{
					listbox.UpdateLayout();
					if (listbox.SelectedItem != null)
					{
						listbox.ScrollIntoView(listbox.SelectedItem);
					}
				}));
			}
		}

		/// <summary>
		/// Removing the handler stops scrolling on a ListBox this behavior no longer belongs to.
		/// </summary>
		protected override void OnDetaching()
		{
			base.OnDetaching();
			base.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
		}
	}
}
