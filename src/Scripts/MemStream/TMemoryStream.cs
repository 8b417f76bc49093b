/*
 * Wraps a MemoryStream with either a BinaryWriter (recording) or a BinaryReader (playback), so
 * that values can be written in sequence and later read back in the same order. A recorded buffer
 * leaves as Base64 text or a file, and comes back through the Base64 constructor. The
 * LogAssertValue overloads read the next stored value and compare it with a value the caller
 * computes now, logging each match or mismatch.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace GarnoVik.MemStream
{
	public class TMemoryStream
	{
		#region Variables

		protected BinaryReader breader;
		protected BinaryWriter bwriter;
		protected MemoryStream memStream;
		/// <summary>
		/// Picks which of breader or bwriter exists: true creates only the writer, false only the
		/// reader, so reads need false and writes need true.
		/// </summary>
		protected bool recording;

		protected bool closed;
		#endregion

		#region Constructor

		public TMemoryStream(bool recording)
		{
			this.recording = recording;
			this.closed = false;

			this.memStream = new MemoryStream(0x10e0);

			if (recording) {
				this.bwriter = new BinaryWriter (this.memStream);
			} else {
				this.breader = new BinaryReader(this.memStream);
			}
		}
		
		/// <summary>
		/// Always builds a reader: decodes the Base64 text, copies the bytes in, then rewinds to 0
		/// so the first read starts at the first byte. Text that is not valid Base64 makes
		/// Convert.FromBase64String throw.
		/// </summary>
		public TMemoryStream(string data)
		{
			this.recording = false;
			this.closed = false;
			
			byte[] bytesb64 = Convert.FromBase64String(data);
			this.memStream = new MemoryStream(bytesb64.Length);
			this.memStream.Write(bytesb64, 0, bytesb64.Length);
			this.memStream.Position = 0;

			if (recording) {
				this.bwriter = new BinaryWriter (this.memStream);
			} else {
				this.breader = new BinaryReader(this.memStream);
			}
		}			

		/// <summary>
		/// Uses the caller's stream as it is, without rewinding, so reads or writes start at its
		/// current Position; close() later closes that stream too.
		/// </summary>
		public TMemoryStream(MemoryStream memoryStream, bool recording)
		{
			this.recording = recording;
			this.closed = false;
			
			this.memStream = memoryStream;

			if (recording) {
				this.bwriter = new BinaryWriter (this.memStream);
			} else {
				this.breader = new BinaryReader(this.memStream);
			}
		}			

		~TMemoryStream()
		{
			close();
		}
		#endregion

		#region Write
		
		/// <summary>
		/// Returns an empty string in read mode. Flush runs first so bytes still held in the writer
		/// are part of the array; ToArray takes the whole buffer whatever the Position.
		/// </summary>
		public string getBase64Str()
		{
			string dataInStr = string.Empty;
			
			if (this.recording) {
				this.bwriter.Flush ();
				byte[] b = this.memStream.ToArray ();

				dataInStr = Convert.ToBase64String (b);
			}
			
			return dataInStr;
		}
		
		/// <summary>
		/// File.Create makes or truncates the file at path; WriteTo copies every byte in the
		/// buffer, whatever the Position.
		/// </summary>
		public void saveToBinary(string path)
		{			
			FileStream fileStream = File.Create(path);

			// Place the MemoryStream in the File Stream
			this.memStream.Seek(0, SeekOrigin.Begin);
			this.memStream.WriteTo(fileStream);
			fileStream.Close();
		}

		/// <summary>
		/// Closes the stream, then whichever of writer or reader the recording flag selects.
		/// </summary>
		public void close()
		{
			if (this.closed) {
				return;
			}
			
			this.memStream.Close ();
			
			if (this.recording) {
				this.bwriter.Close (); 
			} else {
				this.breader.Close (); 
			}
		}

		public virtual byte[] ReadBytes(int numBytes)
		{
			byte[] buffer = this.breader.ReadBytes (numBytes);

			return buffer;
		}

		public virtual bool ReadBool()
		{
			return this.breader.ReadBoolean ();
		}

		public virtual int ReadInt()
		{
			return this.breader.ReadInt32 ();
		}

		public virtual float ReadFloat()
		{
			return this.breader.ReadSingle ();
		}

		public virtual byte ReadByte()
		{
			return this.breader.ReadByte ();
		}
		
		public virtual string ReadString()
		{
			return this.breader.ReadString ();
		}
		
		/// <summary>
		/// IOException from any Write method is swallowed, so that write is silently lost; other
		/// exceptions still reach the caller.
		/// </summary>
		public virtual void WriteBytes(byte[] buffer)
		{
			try { 
				bwriter.Write (buffer); 
			} catch (IOException) {}
		}

		public virtual void WriteBoolean(bool value)
		{
			try { 
				bwriter.Write (value); 
			} catch (IOException) {}
		}

		public virtual void WriteInt(int value)
		{
			try { 
				bwriter.Write (value);
			} catch (IOException) {}
		}

		public virtual void WriteFloat(float value)
		{
			try { 
				bwriter.Write (value);
			} catch (IOException) {}
		}

		public virtual void WriteByte(byte value)
		{
			try { 
				bwriter.Write (value); 
			} catch (IOException) {}
		}
		
		public virtual void WriteString(string value)
		{
			try { 
				this.bwriter.Write (value);
			} catch (IOException) {}
		}
		#endregion

		#region set/get
		

		/// <summary>
		/// Goes through the reader's BaseStream, so these position helpers need read mode. Length
		/// is the count of bytes held, not the capacity.
		/// </summary>
		public void SetPos(long nPos)
		{
			this.breader.BaseStream.Position = nPos;
		}

		public long GetPos()
		{
			return this.breader.BaseStream.Position;
		}
		public long GetAllocatedSize()
		{
			return this.breader.BaseStream.Length;
		}
		#endregion

		#region Assert

		/// <summary>
		/// Each overload consumes one value of its type, so calls must follow the order the values
		/// were written in; a mismatch does not rewind.
		/// </summary>
		public bool LogAssertValue(int value, string name, StringBuilder sb = null)
		{
			int saved = this.ReadInt();
			bool eq = saved == value;

			this.log (value.ToString (), saved.ToString (), name, eq, sb);

			return eq;
		}			
		
		public bool LogAssertValue(byte value, string name, StringBuilder sb = null)
		{
			byte saved = this.ReadByte();
			bool eq = saved == value;

			this.log (value.ToString (), saved.ToString (), name, eq, sb);

			return eq;
		}			
		
		/// <summary>
		/// Floats are compared exactly, so 0.1f stored against 0.1000001f counts as a mismatch.
		/// </summary>
		public bool LogAssertValue(float value, string name, StringBuilder sb = null)
		{
			float saved = this.ReadFloat();
			bool eq = saved == value;

			this.log (value.ToString (), saved.ToString (), name, eq, sb);

			return eq;
		}			

		public bool LogAssertValue(bool value, string name, StringBuilder sb = null)
		{
			bool saved = this.ReadBool();
			bool eq = saved == value;

			this.log (value.ToString (), saved.ToString (), name, eq, sb);

			return eq;
		}							

		public bool LogAssertValue(string value, string name, StringBuilder sb = null)
		{
			string saved = this.ReadString();
			bool eq = saved.Equals (value);

			this.log (value.ToString (), saved.ToString (), name, eq, sb);

			return eq;
		}							

		/// <summary>
		/// sv is the value read from the stream and cv the one passed in. With a StringBuilder the
		/// line gets a "== " or "!= " prefix; without it, a mismatch goes to Debug.LogError.
		/// </summary>
		private void log(string value, string storedValue, string name, bool ok, StringBuilder sb = null)
		{
			if (ok) {
				if (sb != null) {
					sb.AppendLine ("== " + name + "\t\t\t\t\tsv: " + storedValue + "\t\t\t\t\tcv: " + value);
				} else {
					Debug.Log (name + "\t\t\t\t\tsv: " + storedValue + "\t\t\t\t\tcv: " + value);
				}
			} else {
				if (sb != null) {
					sb.AppendLine ("!= " + name + "\t\t\t\t\tsv: " + storedValue + "\t\t\t\t\tcv: " + value);
				} else {
					Debug.LogError (name + "\t\t\t\t\tsv: " + storedValue + "\t\t\t\t\tcv: " + value);
				}
			}
		}
		#endregion

		#region setter/getters
		/// <summary>
		/// These setters swap the objects without closing the old ones and leave the recording flag
		/// as it is.
		/// </summary>
		public void setBinaryReader(BinaryReader breader)
		{
			this.breader = breader;
		}

		public void setBinaryWriter(BinaryWriter bwriter)
		{
			this.bwriter = bwriter;
		}

		public void setMemoryStream(MemoryStream memStream)
		{
			this.memStream = memStream;
		}

		public BinaryReader getBinaryReader()
		{
			return this.breader;
		}

		public BinaryWriter getBinaryWriter()
		{
			return this.bwriter;
		}

		public MemoryStream getMemoryStream()
		{
			return this.memStream;
		}
		#endregion
	}
}
