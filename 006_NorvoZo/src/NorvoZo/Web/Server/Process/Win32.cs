using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;

namespace NorvoZo.Web.Server.Process
{
	/// <summary>
	/// The thread message queue the command handler thread waits on. It keeps the calls of the
	/// user32 message loop, but is held in managed code, so it also runs where there is no user32.
	/// </summary>
	static class Win32
	{
		private const uint WM_QUIT = 0x0012;

		/// <summary>One queue per thread, made when the thread first takes or is sent a message.</summary>
		private static readonly ConcurrentDictionary<uint, BlockingCollection<MSG>> s_queues = new ConcurrentDictionary<uint, BlockingCollection<MSG>>();

		public struct MSG
		{
			public IntPtr hwnd;
			public uint uMsg;
			public UIntPtr wParam;
			public IntPtr lParam;
			public uint time;
			public Point pt;
		}

		/// <summary>
		/// A thread's id is never given to another thread of the process, so a thread never takes
		/// the messages left in the queue of one that has ended (managed thread ids are reused).
		/// </summary>
		public static uint GetCurrentThreadId()
		{
			if (t_threadId == 0)
				t_threadId = (uint)Interlocked.Increment(ref s_lastThreadId);
			return t_threadId;
		}

		[ThreadStatic]
		private static uint t_threadId;
		private static int s_lastThreadId;

		private static BlockingCollection<MSG> GetQueue(uint threadId)
		{
			return s_queues.GetOrAdd(threadId, id => new BlockingCollection<MSG>());
		}

		/// <summary>Adds a message to the queue of the given thread and returns at once.</summary>
		public static bool PostThreadMessage(uint idThread, uint msg, UIntPtr wParam, IntPtr lParam)
		{
			if (idThread == 0)
				return false;
			GetQueue(idThread).Add(new MSG { uMsg = msg, wParam = wParam, lParam = lParam, time = (uint)Environment.TickCount });
			return true;
		}

		/// <summary>
		/// Waits for the next message of the calling thread; returns false when it is WM_QUIT.
		/// A message filter range of 0..0 takes every message.
		/// </summary>
		public static bool GetMessage(out MSG lpMsg, IntPtr hWnd, int wMsgFilterMin, int wMsgFilterMax)
		{
			lpMsg = GetQueue(GetCurrentThreadId()).Take();
			return lpMsg.uMsg != WM_QUIT;
		}

		/// <summary>There are no windows and no keyboard layouts here: nothing to translate.</summary>
		public static bool TranslateMessage(ref MSG lpMsg)
		{
			return false;
		}

		/// <summary>Thread messages have no window procedure to go to.</summary>
		public static IntPtr DispatchMessage(ref MSG lpMsg)
		{
			return IntPtr.Zero;
		}

		/// <summary>The UI language follows the thread's CurrentUICulture, which the caller has set.</summary>
		public static ushort SetThreadUILanguage(ushort langId)
		{
			return langId;
		}
	}
}
