using System;
using System.IO;

namespace SearchDrv
{
	public static class Log
	{
		private static readonly object LockObj = new object();

		/// <summary>
		/// Called from catch blocks, so it must not throw.
		/// </summary>
		public static void WriteException(Exception ex, string info)
		{
			try
			{
				// The log file lies beside the program; scan threads write one at a time.
				lock (LockObj)
				{
					File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "SearchDrv.log"),
						$"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {info}{Environment.NewLine}{ex}{Environment.NewLine}");
				}
			}
			catch
			{
				// ignored
			}
		}
	}
}
