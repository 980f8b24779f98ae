/*
 * Lays ribbon controls out as a grid read from a "rows" array of arrays of control dictionaries.
 * Each control it creates is stored both in its row and, in row-major order, in the flat Children
 * list, so type queries such as Sections see every cell. Serialization emits the same grid shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon {
	class RibbonTableLayout : RibbonControl {

		private readonly List<List<RibbonControl>> m_rows = new List<List<RibbonControl>>();

		public RibbonTableLayout(Dictionary<string, object> dictionary, CommandSender commandSender, RibbonTab container)
			: base(dictionary, commandSender, container) {

			this.fromDictionary(dictionary);
		}

		public override RibbonControlType ControlType {
			get { return RibbonControlType.LayoutTable; }
		}

		/// <summary>
		/// Returns fresh arrays on each call, so callers cannot change the stored rows, though the
		/// controls themselves are shared.
		/// </summary>
		public RibbonControl[][] Rows {
			get { return m_rows.Select(r => r.ToArray()).ToArray(); }
		}

		public RibbonButton[] Sections {
			get { return this.Children.OfType<RibbonButton>().ToArray(); }
		}

		private void fromDictionary(Dictionary<string, object> dictionary) {
			if (!dictionary.ContainsKey("rows"))
				throw new ArgumentException("A RibbonTableLayout object must have rows.");

			// Every row must be an object array, and any other element type makes the cast throw.
			object[][] rows = ((object[])dictionary["rows"]).Cast<Object[]>().ToArray();
			foreach (object[] row in rows) {
				this.addRow(row);
			}
		}

		private void addRow(object[] cols) {
			List<RibbonControl> row = new List<RibbonControl>();
			row.AddRange(cols.Select(c => RibbonControl.CreateFromDictionary((Dictionary<string, Object>)c, this.m_commandSender, this.m_container)));

			m_rows.Add(row);
			this.Children.AddRange(row);
		}

		protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep) {
			// Null cells serialize as null, which keeps each row's length and column positions
			// intact.
			expando.rows = m_rows.Select(r => r.Select(c => c == null ? null : c.PrepareForSerialization(fetchType)).ToArray()).ToArray();
		}
	}
}
