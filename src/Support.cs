/*
 * Provides native platform calls and small helpers used across the program: starting another
 * program, playing sound files, random integers, the application directory, and splitting paths at
 * the last backslash.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;

namespace ShopAtHand
{
	public class Support
	{
	
	
		[DllImport("coredll.Dll")]
		private static extern Int32 CreateProcess(string strImageName, string strCmdLine, IntPtr pProcessAttributes, IntPtr pThreadAttributes, Int32 bInheritsHandle, Int32 dwCreationFlags, IntPtr pEnvironment, IntPtr pCurrentDir, byte[] bArray, ProcessInfo oProc);
	
		
		[DllImport("coredll.dll")]
		private static extern bool CloseHandle(IntPtr hObject);
		
		[DllImport("CoreDll.dll", SetLastError=true)]
		private static extern bool PlaySound(
		string pszSound,IntPtr hMod, SoundFlags sf   );

		
		[Flags]
		public enum SoundFlags : int
		{
		 SND_SYNC = 0x0000 , 
		 SND_ASYNC = 0x0001 , 
		 SND_NODEFAULT = 0x0002 , 
		 SND_MEMORY = 0x0004 , 
		 SND_LOOP = 0x0008 , 
		 SND_NOSTOP = 0x0010 , 
		 SND_NOWAIT = 0x00002000 ,
		 SND_ALIAS = 0x00010000 , 
		 SND_ALIAS_ID = 0x00110000 , 
		 SND_FILENAME = 0x00020000 , 
		 SND_RESOURCE = 0x00040004
		}
		
		
		[StructLayout(LayoutKind.Sequential)]
		public class ProcessInfo
	{
	public int Process;
	public int Thread;
	public int ProcessID;
	public int ThreadID;
	}

		public static Random grnd = new Random();
		public static string LastPlayer;

		
		


	   /// <summary>
	   /// Starts the named executable with tpath as its command line and closes both returned
	   /// handles at once, so the new process runs without being tracked.
	   /// </summary>
	   public static void  runie(string tpath)
		{
		ProcessInfo tproc = new ProcessInfo();

byte[] b = new byte[1];
b[0] = 0x80;

CreateProcess("iexplore.exe", tpath, IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, b, tproc);
CloseHandle((IntPtr)tproc.Thread);
CloseHandle((IntPtr)tproc.Process);
		}
		
		 /// <summary>
		 /// Does nothing when Game.SoundFlg is 0. Otherwise it plays the file from the application
		 /// directory asynchronously, so the call returns before playback ends.
		 /// </summary>
		 public static void  PlaySound(string tFile)
		{
		if( Game.SoundFlg == 0)
			return;

		PlaySound(apppath()+tFile, IntPtr.Zero, SoundFlags.SND_FILENAME|SoundFlags.SND_ASYNC);
		}
	
/// <summary>
/// Both bounds are inclusive because Next excludes its upper bound: rnd(1,6) returns 1 to 6.
/// </summary>
public static int  rnd(int tmin, int tmax)
{
return grnd.Next(tmin,tmax+1);
}

	/// <summary>
	/// Returns the directory of the running assembly with a trailing separator, so callers can
	/// append a bare file name.
	/// </summary>
	public static string  apppath()
	{
	  String localpath = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
		String tpath = System.IO.Path.GetDirectoryName(localpath);
	  	  
	  tpath = tpath + Path.DirectorySeparatorChar;
	  
	  return tpath;
	}
	
	/// <summary>
	/// Scans backwards for the last backslash and returns everything up to and including it:
	/// \data\list.txt yields \data\. With no backslash, or an empty string, it returns an empty
	/// string. A null argument throws before the try block.
	/// </summary>
	public static string  getdir(string dat)
		{
		int tl=dat.Length;
		int i;
		
			try
		 {
			for( i = tl; i>=1; i--)
				{
					 if(dat.Substring(i-1,1) == "\\")
						{
						return dat.Substring(0,i);
						}
				}
				return "";
				}
				
				catch
				  {
				return "";
			  }
		
		}

	/// <summary>
	/// Returns the text after the last backslash. A trailing backslash gives an empty string, and
	/// so does a name with no backslash.
	/// </summary>
	public static string getfile(string dat)
		{
		int tl = dat.Length;
		int i;
		
			try
			 {
				 for( i = tl; i>=1; i--)
					{
					 if(dat.Substring(i-1,1) == "\\")
						{
						return dat.Substring(i, tl-i);
						}
					}
	            
				return "";
   			 }
				
				catch
				  {
				return "";
			  }
		}
				
	} 
}
