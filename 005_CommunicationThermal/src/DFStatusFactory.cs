using System;
using System.Collections;
using System.Text;

using Communication.Core;

namespace Communication.Thermal
{
	/// <summary>
	/// Fabryka statusów pracy urządzenia.
	/// </summary>
	public static class DFStatusFactory
	{
		/// <summary>
		/// Sprawdza, czy przekazane dane zawierają status.
		/// </summary>
		public static bool IsDeviceStatus(RawData data, IDictionary options)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// Either layout is accepted; each check restores the read position, so both can test
			// the same bytes.
			return DFDeviceStatus.IsDeviceStatus(data, options) ||
				DFFrameError.IsDeviceStatus(data, options);
		}
		
		/// <summary>
		/// Zwraca status urządzenia z odczytanych danych.
		/// </summary>
		/// <param name="data">Dane ze statusem.</param>
		/// <param name="encoding">Kodowanie danych.</param>
		/// <param name="options">Opcjonalne parametry polecenia wysyłanego do
		/// urządzenia w trakcie identyfikacji.</param>
		/// <returns>Obiekt reprezentujący status urządzenia.</returns>
		/// <exception cref="ArgumentNullException">
		/// <para>
		/// lub<paramref name="data"/> ma wartość<see langword="null"/>.
		/// </para>
		/// <para>
		/// lub<paramref name="encoding"/> ma wartość<see langword="null"/>.
		/// </para>
		/// </exception>
		/// <seealso cref="IDeviceStatus"/>
		public static IDeviceStatus ReadDeviceStatus(RawData data, Encoding encoding, IDictionary options)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}
			
			// The plain status layout is tried before the error layout, so a reply matching both
			// is read as a plain status.
			if (DFDeviceStatus.IsDeviceStatus(data, options))
			{
				return DFDeviceStatus.ReadDeviceStatus(data, encoding, options);
			}
			if (DFFrameError.IsDeviceStatus(data, options))
			{
				return DFFrameError.ReadDeviceStatus(data, encoding, options);
			}
			
			// Data that matches neither layout is rejected here rather than read partly.
			throw new CommunicationException("Invalid status");
		}
	}
}
