using System;
using System.Collections.Generic;
using System.Net;
using Communication.Core;

namespace LinkExample
{
	/// <summary>
	/// Recognizes the device on host:port, takes its link and runs an order on it.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("LinkExample <host> <port> [-p <remote-login password>] [<order> [<value>...]]");
				return 1;
			}
			TCPCommOptions options = new TCPCommOptions { IPAddress = Dns.GetHostAddresses(args[0])[0], Port = int.Parse(args[1]) };
			int next = 2;
			string password = null;
			if (args.Length > 3 && args[2] == "-p")
			{
				password = args[3];
				next = 4;
			}

			DeviceVersion device = DeviceVersion.RecognizeDevice(options, () => password);
			Console.WriteLine("Urządzenie: {0}", device == null ? "nierozpoznane" : device.DisplayName);
			if (device == null)
				return 2;
			Link link = LinkFactory.Instance.CreateLink(device);
			Console.WriteLine("Łącze: {0}", link);
			if (args.Length <= next)
				return 0;

			List<IList<object>> inputs = new List<IList<object>>();
			List<object> values = new List<object>();
			for (int i = next + 1; i < args.Length; i++)
				values.Add(args[i]);
			if (values.Count > 0)
				inputs.Add(values);
			List<IList<object>> outputs = new List<IList<object>>();
			CommResult result = link.Execute(args[next], inputs, outputs, options, link.GetDefaultEncoding, null);
			Console.WriteLine("Wynik: {0}", result);
			if (result.Status != null)
				Console.WriteLine("Status urządzenia: {0}", result.Status);
			foreach (IList<object> row in outputs)
				Console.WriteLine(string.Join("\t", row));
			return result.IsSuccess ? 0 : 3;
		}
	}
}
