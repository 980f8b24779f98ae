/*
 * Wraps one merge field as event data, fixed at construction and read-only to outside callers.
 */
using System;
using NorvoZo.DocumentServer.Fields;

namespace App.Automation
{
	internal class MergeFieldEventArgs : EventArgs
	{
		internal MergeFieldEventArgs(MergeField mergeField)
		{
			this.MergeField = mergeField;
		}

		internal MergeField MergeField { get; private set; }
	}
}
