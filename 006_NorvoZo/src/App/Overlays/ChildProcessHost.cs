namespace App.Overlays
{
	using System;
	using System.Threading;
	using System.Collections.Generic;
	using System.IO.Pipes;
	using System.Linq;

	using Frames;
	using NorvoZo.Web.Server;
	using NorvoZo.Web.Server.Process;
	using NorvoZo.Web.Server.Process.Properties;
	
	/// <summary> This class handles the communication between NorvoZo.Web.Server and the external process. </summary>
	internal class ChildProcessHost
	{
		/// <summary>
		/// Both message ids lie at or above WM_APP (0x8000), so they cannot clash with system
		/// messages reaching the handler thread's loop.
		/// </summary>
		private const uint WM_USER_NEW_COMMAND_IN_QUEUE = 0x8000;
		private const uint WM_USER_QUIT_THREAD = 0x8001;

		/// <summary>
		/// Commands from the web server are read from this pipe on the receiver thread only.
		/// </summary>
		private readonly AnonymousPipeClientStream m_inputReadStream;
		private readonly AnonymousPipeClientStream m_outputWriteStream;
		/// <summary>
		/// Zero until the handler thread starts; the receiver thread starts only after it is set.
		/// </summary>
		private uint m_threadId;
		private EditorBridge m_sender; 
		/// <summary> This queue gets used by the command receiver thread to add new commands. </summary>
		private readonly Queue<DataContainer> m_receivedCommandsQueue = new Queue<DataContainer>();
		private readonly object m_receivedCommandsQueueLock = new object();
		/// <summary>
		/// This queue holds commands that arrive while the text viewer is waiting for a client response.
		/// </summary>
		/// <remarks>
		/// The held commands are moved to <see cref="m_receivedCommandsQueue"/> as soon as the text viewer image acknowledgement is received.
		/// <see cref="CommandQueuingTarget"/> decides for each new command which queue it goes to.
		/// </remarks>
		private readonly Queue<DataContainer> m_delayedReceivedCommandsQueue = new Queue<DataContainer>();

		/// <summary>Initializes a new instance of the ChildProcessHost class.</summary>
		public ChildProcessHost(AnonymousPipeClientStream inputReadStream, AnonymousPipeClientStream outputWriteStream) {
			m_inputReadStream = inputReadStream;
			m_outputWriteStream = outputWriteStream;
		}

		/// <summary>Called from the Main function.</summary>
		internal void Run()
		{
			try {
				using(EditorBridge sender = new EditorBridge(m_outputWriteStream)) {
					m_sender = sender;
					sender.TextViewerImageAckReceived += HandleTextViewerImageAckReceived;
					sender.RequestingCommandQueueing += HandleCommandQueueingRequest;

					// By using a thread we don't block the main thread and it can send its own commands without
					//        the hustle of running a command handler function asynchronously.
					var theCommandHandlerThread = new Thread(() => this.RunCommandHandlerThread()) { Name = "Command Handler" };
					theCommandHandlerThread.Start();
					// The receiver wakes the handler thread by its id: commands it takes before the id is set would never run.
					SpinWait.SpinUntil(() => m_threadId != 0);
					// we don't need a thread object, because we will never terminate it
					new Thread(() => this.RunCommandReceiverThread()) { Name = "Command Receiver" }.Start();
					// wait until we are told to close
					theCommandHandlerThread.Join();
					m_sender.FinishSending();
				}
			} catch (Exception x) {
				Console.Error.WriteLine("{0} in TXProcess.Run(): {1}", x.GetType().Name, x.Message);
				while (x.InnerException != null) {
					x = x.InnerException;
					Console.Error.WriteLine("Inner exception ({0}): {1}", x.GetType().Name, x.Message);
				}
			} finally {
				m_sender = null;
			}
		}

		private void RunCommandReceiverThread() {
			while (m_inputReadStream.CanRead) {
				try {
					var cmd = new DataContainer(m_inputReadStream);
					if (!cmd.IsValid) // the pipe has been closed
						break;
					if (cmd.Command == ServerCommand.Close || cmd.Command == ServerCommand.TimeOut) {
						m_sender.SendCommand(ServerCommand.Close);
						break;
					}
					HandleCommand(cmd);
				} catch (Exception x) {
					Console.Error.WriteLine(string.Format("Exception in {0}: {1}", "ReceiveCommands", x.Message));
					break;
				}
			}
			if (m_threadId != 0)
				Win32.PostThreadMessage(m_threadId, WM_USER_QUIT_THREAD, UIntPtr.Zero, IntPtr.Zero);
		}

		private void HandleCommand(DataContainer cmd) {
			lock (m_receivedCommandsQueueLock) {
				// The queue is chosen and searched under the same lock that the handler thread and
				// the acknowledgement handler use, so a merge never races a dequeue.
				Queue<DataContainer> queue = CommandQueuingTarget(cmd);
				if (queue.Count > 0) {
					// A command merged into an older unfinished one is not queued, so no wake-up
					// is posted for it; the older command's own message still dequeues it.
					if (!IsCommandInQueue(queue.ToArray(), cmd)) {
						queue.Enqueue(cmd);
						// Only the main queue has a consumer; commands in the delayed queue get
						// their wake-up when they are moved over.
						if (queue == m_receivedCommandsQueue)
							SignalNewCommandInQueue();
					}
				} else {
					queue.Enqueue(cmd);
					if (queue == m_receivedCommandsQueue)
						SignalNewCommandInQueue();
				}
			}
		}

		/// <summary>Sends a blank message to the message loop in the thread that is running RunCommandHandlerThread.</summary>
		/// <remarks>The content of the message doesn't matter. The blank message is used to wake up the thread of RunCommandHandlerThread
		/// which is blocked by GetMessage.</remarks>
		private void SignalNewCommandInQueue() {
			if (m_threadId != 0)
				Win32.PostThreadMessage(m_threadId, WM_USER_NEW_COMMAND_IN_QUEUE, UIntPtr.Zero, IntPtr.Zero);
		}

		private void RunCommandHandlerThread() {
			bool handlingOfCommandsIssuedForReleasedComponent = false;
			bool endThread = false;
			// Set before the loop so that the receiver thread can post to this thread's message
			// queue.
			m_threadId = Win32.GetCurrentThreadId();
			do {
				Win32.MSG msg;
				// GetMessage returns false on WM_QUIT, which also ends the loop.
				if (!Win32.GetMessage(out msg, IntPtr.Zero, 0, 0))
					break;
				switch (msg.uMsg) {
					case WM_USER_NEW_COMMAND_IN_QUEUE:
						DataContainer cmd;
						lock (m_receivedCommandsQueueLock) {
							// Each wake-up message matches exactly one enqueue, so the queue is
							// not empty here.
							cmd = m_receivedCommandsQueue.Dequeue();
						}
						// An unexpected non-TX exception stops the whole loop, which ends Run and
						// the process.
						handlingOfCommandsIssuedForReleasedComponent = !HandleReceivedCommand(cmd);
						break;
					case WM_USER_QUIT_THREAD:
						endThread = true;
						break;
					default:
						// Other messages are dispatched so that the Windows Forms components
						// created on this thread keep working.
						Win32.TranslateMessage(ref msg);
						Win32.DispatchMessage(ref msg);
						break;
				}
			} while (!(endThread || handlingOfCommandsIssuedForReleasedComponent));
		}

		private bool HandleReceivedCommand(DataContainer cmd)
		{
			try {
				// Marked finished before dispatch so that a command arriving meanwhile is queued
				// separately instead of being merged into one that is already being run.
				cmd.MarkFinished();
				m_sender.DispatchCommand(cmd);
			} catch (Exception x) {
				if (x.IsTxException())
					m_sender.ShowMessageBox(Resources.MSG_BOX_CAPTION_INTERNAL_ERROR, x.Message);
				else {
					string errorMsg = x.GetType().Name + " in TXProcess.HandleCommand(): " + x.Message + "\r\n" + x.StackTrace;
					Console.Error.WriteLine(errorMsg);
					return false;
				}
			}
			return true;
		}

		private void HandleTextViewerImageAckReceived(object target, EventArgs myCommandEventArgs)
		{
			lock (m_receivedCommandsQueueLock) {
				while (m_delayedReceivedCommandsQueue.Count > 0) {
					var cmd = m_delayedReceivedCommandsQueue.Dequeue();
					// A delayed command may merge into one already waiting in the main queue
					// rather than being added again.
					if (!IsCommandInQueue(m_receivedCommandsQueue.ToArray(), cmd)) {
						m_receivedCommandsQueue.Enqueue(cmd);
						SignalNewCommandInQueue();
					}
				}
			}
		}

		private void HandleCommandQueueingRequest(object sender, ItemHolder args)
		{
			HandleCommand(args.Item);
		}

		/// <summary>
		/// Returns true when the new command was merged into an unfinished queued one and must not
		/// be queued itself; only the first matching command is checked.
		/// </summary>
		private static bool IsCommandInQueue(DataContainer[] queue, DataContainer cmdNew) {
			switch (cmdNew.Command) {
				case ServerCommand.HScroll:
				case ServerCommand.VScroll:
				case ServerCommand.Zoom:
					DataContainer cmdOldz = queue.FirstOrDefault(cmd => cmd.Command == cmdNew.Command);
					if (cmdOldz != null && !cmdOldz.IsFinished) {
						// The newer values overwrite the queued command, so only the latest scroll
						// or zoom state is run.
						cmdNew.CopyTo(cmdOldz);
						return true;
					}
					break;
				case ServerCommand.WindowResized:
					// Resizes are merged only when Param1 matches, so resizes with different
					// Param1 values stay separate.
					DataContainer cmde = queue.FirstOrDefault(cmd => cmd.Command == cmdNew.Command && cmd.Param1 == cmdNew.Param1);
					if (cmde != null && !cmde.IsFinished) {
						cmdNew.CopyTo(cmde);
						return true;
					}
					break;
				case ServerCommand.ScrollDelta:
					if (CheckForScrollDeltaCommand(queue, cmdNew))
						return true;
					break;
				case ServerCommand.ComponentEvent:
					if (AreCommandsCombined(queue, cmdNew))
						return true;
					break;
			}
			return false;
		}

		private static bool AreCommandsCombined(DataContainer[] queue, DataContainer cmdNew) {
			// Only ComponentEvent commands with Param1 equal to 3 are merged; all others are
			// always queued.
			if (cmdNew.Param1 == 3) {
				if (CheckForCommandComponentEventWithSaveStateEvent(queue, cmdNew)) 
					return true;
			}
			return false;
		}

		/// <summary> Checks the queue if there is already a ComponentEvent type command for the same component and the same unique id.</summary>
		private static bool CheckForCommandComponentEventWithSaveStateEvent(DataContainer[] queue, DataContainer cmdNew) {
			DataContainer cmdOldz = queue.FirstOrDefault(cmd =>
															cmd.Command == ServerCommand.ComponentEvent &&
															cmd.Param2 == cmdNew.Param2 &&
															cmd.Param1 == 3);
			if (cmdOldz != null && !cmdOldz.IsFinished) {
				cmdNew.CopyTo(cmdOldz);
				return true;					
			}
			return false;
		}

		/// <summary> Checks the queue if there is already a ScrollDelta command, and if so, adds the scroll values of the new command to the old one.</summary>
		private static bool CheckForScrollDeltaCommand(DataContainer[] queue, DataContainer cmd) {
			DataContainer cmdOldz = queue.FirstOrDefault(_ => _.Command == cmd.Command);
			if (cmdOldz != null && !cmdOldz.IsFinished) {
				// Deltas are summed, e.g. queued (5, -2) plus new (3, 4) gives (8, 2), so no
				// scroll distance is lost.
				cmdOldz.Param1 += cmd.Param1;
				cmdOldz.Param2 += cmd.Param2;
				return true;
			}
			return false;
		}

		private Queue<DataContainer> CommandQueuingTarget(DataContainer cmd) {
			// While the text viewer waits for the client's image acknowledgement, some commands
			// are held back until HandleTextViewerImageAckReceived moves them.
			if (m_sender == null || m_sender.TextViewHandler == null || !m_sender.TextViewHandler.IsWaiting) // normal state
				return m_receivedCommandsQueue;
			switch (cmd.Command) { // event processing now waiting for client command response
				case ServerCommand.GetText:
				case ServerCommand.GetHTML:
				case ServerCommand.Zoom:
					return m_delayedReceivedCommandsQueue;
				case ServerCommand.ComponentEvent:
					if (cmd.Param1 == 3)
						return m_delayedReceivedCommandsQueue;
					break;
			}
			return m_receivedCommandsQueue;
		}
	}
}
