/*
 * Loads the two native text-library modules into the process once and shares them across every
 * instance through a static reference count. The first instance to be constructed loads both
 * modules and checks their versions. Each constructed instance raises the count, and the last one
 * disposed frees both modules. LoadDLL searches several directories in turn, and the set it tries
 * depends on whether a design-time registry key is present.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace NorvoZo
{
	/// <summary>
	/// Instances are counted, not modules: constructing or disposing any instance moves the shared
	/// count, and only the first construction and the last disposal touch the native modules.
	/// </summary>
	internal class TXLibraryHelper : IDisposable
	{
		/* COM/registration information */
		const string TX_LIC_GUID_DNET = @"Licenses\814a9cc4-8243-11d8-9e2b-004005a9abd2";
		/// <summary>
		/// Opened under HKEY_LOCAL_MACHINE; its default value holds the install directory LoadDLL
		/// tries for a GAC-hosted assembly at design time.
		/// </summary>
		const string TX_REG_INST_KEY = @"Software\Microsoft\.NETFramework\AssemblyFolders\TX ObteZo 12.0.NET";

		/// <summary>
		/// CheckVersions compares the modules' reported versions against the two *_REQUIRED values;
		/// the recommended values are not read in this class.
		/// </summary>
		internal const int TX_VERS_REQUIRED = 1201; //internal use only
		internal const int TX_VERS_RECOMMENDED = 1201; //internal use only
		internal const int TT_VERS_REQUIRED = 221; //internal use only
		internal const int TT_VERS_RECOMMENDED = 221; //internal use only

		private const string TX_MODULE = "TX12.DLL";
		private const string TXTOOLS_MODULE = "TX12_TLS.DLL";

		#region internal vars

		/// <summary>
		/// Module handles from LoadLibraryA, with zero meaning not loaded; only the instance that
		/// did the loading holds nonzero values.
		/// </summary>
		internal int m_hTXHandle;
		internal int m_hToolsHandle;

		/// <summary>
		/// Static, so it is shared by all instances and counts how many are alive.
		/// </summary>
		internal static int m_nRefCount = 0;

		#endregion  Internal vars

		[DllImport("kernel32.dll",CharSet=CharSet.Ansi)]
		static extern int LoadLibraryA(
			[MarshalAs(UnmanagedType.LPStr)]string szDLLPath);

		[DllImport("kernel32.dll",CharSet=CharSet.Ansi)]
		static extern bool FreeLibrary(
			int hRelease);

		[DllImport("kernel32.dll",CharSet=CharSet.Ansi)]
		static extern int GetLastError();

		[DllImport("kernel32.dll",CharSet=CharSet.Ansi)]
		static extern int GetModuleHandleA(
			[MarshalAs(UnmanagedType.LPStr)]string szModule);

		[DllImport("tx12.dll",CharSet=CharSet.Ansi)]
		static extern int TXGetVersion();

		[DllImport("tx12_tls.dll",CharSet=CharSet.Ansi)]
		static extern UInt16 TXToolsGetVersion();

		[DllImport("tx12.dll",CharSet=CharSet.Ansi)]
		static extern int TX_WndProc(
			int		hWnd,
			int		msg,
			int		wParam,
			System.Text.StringBuilder	szKey);

		[DllImport("tx12.dll",CharSet=CharSet.Ansi)]
		static extern int TX_WndProc(
			int		hWnd,
			int		msg,
			int		wParam,
			string	sKey);


		#region public members

		internal TXLibraryHelper()
		{
			Microsoft.Win32.RegistryKey r = Microsoft.Win32.Registry.ClassesRoot;

			if(r.OpenSubKey(TX_LIC_GUID_DNET) == null)
				m_bIsDesign = false;

			// Comparing zero with zero and writing zero leaves the count unchanged, so this call
			// only reads it.
			if(Interlocked.CompareExchange(ref m_nRefCount, 0, 0) == 0)		// only the first instance should load the library
			{
				try
				{
					m_hTXHandle = LoadDLL(TX_MODULE, "ERR_NOTX");
					// CheckVersions must come after both loads, since its imports bind to tx12.dll
					// and tx12_tls.dll by name.
					m_hToolsHandle = LoadDLL(TXTOOLS_MODULE, "ERR_NOTOOLS");

					// Make sure the library has the correct version
					CheckVersions();
				}
				catch (System.DllNotFoundException ex)
				{
					Dispose(false);
					throw ex;
				}
			}
			Interlocked.Increment(ref m_nRefCount);
		}

		~TXLibraryHelper()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposal is one-shot per instance; when the decrement reaches zero, FreeDLL releases
		/// this instance's handles, and it skips any that are zero.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				if(m_nRefCount > 0)
				{
					if(Interlocked.Decrement(ref m_nRefCount) == 0)
					{
						FreeDLL(m_hTXHandle);
						FreeDLL(m_hToolsHandle);
					}
				}
			}
			m_disposed = true;
		}

		#endregion public members

		#region private members

		/// <summary>
		/// Search order is the application base directory first; at design time the registry
		/// install directory for a GAC assembly, otherwise the assembly's CodeBase directory; at
		/// runtime the private bin path. If every step fails, it throws with the localized message
		/// named by errRes.
		/// </summary>
		internal int LoadDLL(string szDLL,
			string errRes)
		{
			int h = 0;
			int t = 0;

			string path, dir;
			string appBase = AppDomain.CurrentDomain.BaseDirectory;

			path = System.IO.Path.Combine(appBase, szDLL);
			h = LoadLibraryA(path);
			if(h != 0)
				return h;

			if(m_bIsDesign)
			{
				// If design-time, try installation directory.
				Assembly asm = Assembly.GetAssembly(this.GetType());
				if(asm.GlobalAssemblyCache)
				{
					RegistryKey rk = Registry.LocalMachine.OpenSubKey(TX_REG_INST_KEY);

					if(rk == null)
					{
						ResourceManager resourceManager = new ResourceManager(typeof(ObteZo));
						DllNotFoundException dnfe = new DllNotFoundException(resourceManager.GetString(errRes));
						throw dnfe;
					}

					string szInstDir = (string)rk.GetValue(null);

					if(szInstDir == null)
					{
						ResourceManager resourceManager = new ResourceManager(typeof(ObteZo));
						DllNotFoundException dnfe = new DllNotFoundException(resourceManager.GetString(errRes));
						throw dnfe;
					}

					path = System.IO.Path.Combine(szInstDir, szDLL);
					h = LoadLibraryA(path);
					if(h != 0)
						return h;
				}
				else
				{
					// If design-time, try calling assembly directory
					string tmpPath = asm.CodeBase;
					Uri uri = new Uri(tmpPath);
					if(uri.IsFile)
					{
						path = System.IO.Path.GetPathRoot(uri.LocalPath);
						dir = System.IO.Path.GetDirectoryName(uri.LocalPath);
						// GetDirectoryName already returns a rooted path, so Combine keeps it as
						// is: C:\app\x.dll gives C:\ and C:\app, which combine to C:\app.
						tmpPath = System.IO.Path.Combine(path, dir);

						path = System.IO.Path.Combine(tmpPath, szDLL);
						h = LoadLibraryA(path);
						if(h != 0)
							return h;
					}
				}
			}
					
			// If runtime, try private bin directory (for ASP.NET support)
			if(!m_bIsDesign)
			{
				if(AppDomain.CurrentDomain.RelativeSearchPath != null)
				{
					appBase = System.IO.Path.Combine(appBase, 
						AppDomain.CurrentDomain.RelativeSearchPath);

					path = System.IO.Path.Combine(appBase, szDLL);
					h = LoadLibraryA(path);
					if(h != 0)
						return h;
				}

				if(h == 0)
				{
					// A module already mapped under this name ends the search without an
					// exception, and the value returned is h, which is zero here.
					t = GetModuleHandleA(szDLL);
					if(t != 0)
						return h;
				}
		
			}

			ResourceManager resourceMan = new ResourceManager(typeof(ObteZo));
			DllNotFoundException dllnotfound = new DllNotFoundException(resourceMan.GetString(errRes));
			throw dllnotfound;
		}

		private void FreeDLL(int hHandle)
		{
			if(hHandle != 0)
				FreeLibrary(hHandle);
		}

		private bool CheckVersions()
		{
			bool bRes = false;

			int nVers = TXGetVersion();

			if(nVers < TX_VERS_REQUIRED)
			{
				ResourceManager resMan = new ResourceManager(typeof(ObteZo));
				DllNotFoundException tmp = new DllNotFoundException(resMan.GetString("ERR_TXVERSION"));
				throw tmp;

			}

			// Example: a tools module reporting 220 is below 221 and raises ERR_TOOLSVERSION.
			nVers = (int)TXToolsGetVersion();

			if(nVers < TT_VERS_REQUIRED)
			{
				ResourceManager resMan = new ResourceManager(typeof(ObteZo));
				DllNotFoundException tmp = new DllNotFoundException(resMan.GetString("ERR_TOOLSVERSION"));
				throw tmp;

			}

			bRes = true;
			return bRes;
		}

		#endregion  Private members

		
		#region Private  vars
		private  bool m_disposed		= false;
		/// <summary>
		/// Starts true; only the constructor clears it.
		/// </summary>
		private bool m_bIsDesign		= true;
		#endregion

	}
}
