using UnityEngine;
using System.IO;
using System.Runtime.InteropServices;
using SimpleJSON;
using System;
using GarnoVik.MemStream;

namespace GarnoVik.Replay
{
	/// <summary>
	/// Instead of re-download a replay to show it, we can store it directly in the client (as one downloads
	/// this replay when one conquers a city).
	/// </summary>
	public class ReplayMemoryStream : TMemoryStream
	{
		/// <summary>
		/// Used to determine the size to save the replay in memory in PurchaseOffsets
		/// </summary>
		protected static MemoryStream lastBattleSaved;

		/// <summary>
		/// Recording mode.
		/// </summary>
		public ReplayMemoryStream():base(true){}

		/// <summary>
		/// Base64 string
		/// In download replay we will be creating a replay memory stream out of it, so all reads we do in this class
		/// are to download the map.
		/// </summary>
		/// <param name="data">The whole replay map base64 string.</param>
		public ReplayMemoryStream(string data):base(false)
		{			
			// The base constructor already set up an empty reader. Both are replaced by a stream
			// holding the decoded bytes, rewound to 0 so reads start at the beginning.
			byte[] bytesb64 = Convert.FromBase64String(data);
			MemoryStream m = new MemoryStream(bytesb64.Length);
			BinaryWriter writer = new BinaryWriter(m);
			writer.Write(bytesb64);
			m.Position = 0;

			this.memStream = m;
			this.breader = new BinaryReader (m);
		}			

		/// <summary>
		/// Closes the instance, so it must not be used afterwards. On a reading instance this
		/// returns an empty string.
		/// </summary>
		public string getDataAsStrAndClose()
		{
			this.memStream.Position = 0;
			string dataInStr = string.Empty;
			dataInStr = this.getBase64Str ();
			this.close ();

			return dataInStr;
		}			
	}
}
