// STAND-IN DEVICE console: starts StandInDevice on 127.0.0.1 until the process is stopped.
using System;
using System.Threading;

namespace DeviceStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.WriteLine("DeviceStandIn <Neo|Bingo|Thermal|DF> <port> <code or name> <firmware or version> [remote-login password]");
				return 1;
			}
			using (StandInDevice device = new StandInDevice(args[0], args[2], args[3], args.Length > 4 ? args[4] : null, int.Parse(args[1])))
			{
				Console.WriteLine("{0} stand-in device on 127.0.0.1:{1}; Ctrl+C stops it.", args[0], device.Port);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
