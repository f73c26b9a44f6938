/*
 * Carries the newly selected index to selection-change handlers, such as FrameView's.
 */
using System;

namespace TelriNix
{

	public class SelectedIndexChangedEventArgs : EventArgs
	{
		public int SelectedIndex
		{
			get;
			set;
		}

		public SelectedIndexChangedEventArgs(int a_selected_index)
		{
			SelectedIndex = a_selected_index;
		}
	}
}
