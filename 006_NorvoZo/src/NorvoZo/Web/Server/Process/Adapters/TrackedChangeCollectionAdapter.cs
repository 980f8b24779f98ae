using System.Collections.Generic;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
	/// <summary>
	/// Tracked change collection adapter. A tracked change is named to the client by an ID the
	/// registry gives it once, so it keeps its ID while the document changes around it.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal class TrackedChangeCollectionAdapter : CollectionAdapter<TrackedChangeCollection, TrackedChange>
	{
		public TrackedChangeCollectionAdapter(TrackedChangeCollection changes) : base(changes) { }

		protected override ObteZoClassAdapter Adapt(TrackedChange item, int index = -1)
		{
			return new TrackedChangeAdapter(item, index);
		}

		/// <summary>The IDs of the tracked changes of the process.</summary>
		internal static class TrackedChangesIDManager
		{
			private static readonly Dictionary<TrackedChange, int> s_ids = new Dictionary<TrackedChange, int>();
			private static int s_lastId;

			public static void Register(IEnumerable<TrackedChange> changes)
			{
				foreach (var change in changes)
					Register(change);
			}

			/// <summary>A change registered before keeps its ID.</summary>
			public static void Register(TrackedChange change)
			{
				lock (s_ids)
					if (!s_ids.ContainsKey(change))
						s_ids[change] = ++s_lastId;
			}

			public static void Unregister(TrackedChange change)
			{
				lock (s_ids)
					s_ids.Remove(change);
			}

			/// <summary>The ID of a change, null when it is not registered.</summary>
			public static int? GetRegisteredUID(TrackedChange change)
			{
				lock (s_ids)
				{
					int id;
					return s_ids.TryGetValue(change, out id) ? id : (int?)null;
				}
			}
		}
	}
}
