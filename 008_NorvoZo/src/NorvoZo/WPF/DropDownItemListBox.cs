namespace NorvoZo.WPF
{
	using System.Windows.Input;
	using System.Windows.Controls;
	using System.Reflection;
	using App.Automation;

	/// <summary>
	/// Implements a local version of the ListBox control.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal class DropDownItemListBox : ListBox
	{


		/// <summary>
		/// Returns the height needed to show three entries plus the list's own chrome, for sizing
		/// the list before real items exist.
		/// </summary>
		internal double MeasureItemHeight()
		{
			System.Windows.Thickness thickness = new System.Windows.Thickness(1);

			double top = 0;

			// Finds the offset of the items presenter inside the border and scroll viewer so the
			// top chrome can be counted; stays 0 if the template differs.
			for (int i = 0; i < this.VisualChildrenCount; i++)
			{
				var child = this.GetVisualChild(i);

				if (child is Border)
				{
					ScrollViewer sv = (child as Border).Child as ScrollViewer;

					if (sv != null)
					{
						ItemsPresenter ip = sv.Content as ItemsPresenter;

						if (ip != null)
							top = ip.TranslatePoint(new System.Windows.Point(0, 0), this).Y;
					}

				}
			}

			// A throwaway entry is measured so the row height follows the current template; it has
			// no owning tab, so its drop-down must never open.
			StructureLevelSelector dropDownItem = new StructureLevelSelector("Dummy", this, null);

			dropDownItem.ApplyTemplate();

			dropDownItem.Measure(new System.Windows.Size(1, 200));

			// Three rows of entry height plus 1+1 border, margins and padding, then the top offset
			// twice (above and below) and 4 extra.
			return (dropDownItem.DesiredSize.Height
				+ thickness.Top + thickness.Bottom
				+ dropDownItem.Margin.Top + dropDownItem.Margin.Bottom
				+ dropDownItem.Padding.Top + dropDownItem.Padding.Bottom) * 3
				+ top * 2 + 4;

		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.UIElement.KeyDown" /> event, using the event data that is provided.
		/// </summary>
		/// <param name="e">
		/// The data for the event.
		/// </param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Alt+Down opens the selected entry's drop-down and consumes the key so the list does
			// not also move the selection.
			if (this.SelectedItem != null && 
				Keyboard.IsKeyDown(Key.LeftAlt) && 
				Keyboard.IsKeyDown(Key.Down))
			{
				(this.SelectedItem as StructureLevelSelector).OpenDropDown();
				e.Handled = true;
			}

			base.OnKeyDown(e);
		}
	}
}
