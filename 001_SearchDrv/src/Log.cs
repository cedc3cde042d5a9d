using System;

namespace SearchDrv
{
	public static class Log
	{
		/// <summary>
		/// Called from catch blocks, so it must not throw.
		/// </summary>
		public static void WriteException(Exception ex, string info)
		{
		}
	}
}
