using System;
using System.IO.Pipes;

namespace App.Overlays
{

	/// <summary> This class contains the Main function of the external process. </summary>
	class Program
	{
		/// <summary>
		/// Main entry point for the external process.
		/// </summary>
		[STAThread()]
		static int Main(string[] args)
		{
			// Expects exactly two pipe handles: the input handle first, then the output handle.
			if (args.Length != 2)
			{
				string msg = "Wrong number of arguments. Please provide the incoming pipe handle and the outgoing pipe handle as command line parameters.";
				Console.Error.WriteLine(msg);
				return -1;
			}
			try {
				using (var cmdInput = new AnonymousPipeClientStream(PipeDirection.In, args[0]))
				using (var cmdOutput = new AnonymousPipeClientStream(PipeDirection.Out, args[1])) {
					new ChildProcessHost(cmdInput, cmdOutput).Run();
					try {
						// Disposed explicitly so that a failure while closing is swallowed instead
						// of turning a normal exit into -1.
						cmdOutput.Dispose();
						cmdInput.Dispose();
					} catch {}
				}
			} catch (Exception x) {
				Console.Error.WriteLine("Exception in Main: " + x.Message);
				return -1;
			}
			return 0;
		}
	}
}
