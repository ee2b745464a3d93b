// Stand-in for Microsoft SQL Server, for the script loader's stored-procedure calls: it listens
// on 127.0.0.1 at the port it is given and speaks just enough TDS 7.4 (pre-login without
// encryption, login, SQL batches) for SqlClient to run "exec NAME". Each procedure answers with
// one row per file in the folder DATA/NAME, in file-name order, the file's text in its one
// nvarchar column; a procedure with no folder is an error.
// Usage: mono SqlServerStandIn.exe PORT DATA
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

class Program
{
	const byte Batch = 0x01, Response = 0x04, Attention = 0x06, Login = 0x10, PreLogin = 0x12;
	const int PacketSize = 4096;
	static string data;

	static void Main(string[] args)
	{
		data = Path.GetFullPath(args[1]);
		TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
		listener.Start();
		Console.WriteLine("listening on 127.0.0.1:{0}, data in {1}", args[0], data);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	static void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			try
			{
				byte type;
				byte[] message;
				while ((message = ReadMessage(stream, out type)) != null)
				{
					if (type == PreLogin)
						Send(stream, PreLogin, PreLoginResponse());
					else if (type == Login)
						Send(stream, Response, LoginResponse());
					else if (type == Batch)
						Send(stream, Response, Run(message));
					else if (type == Attention)
						Send(stream, Response, Done(0x0020, 0));
				}
			}
			catch (IOException)
			{
			}
		}
	}

	static byte[] ReadMessage(Stream stream, out byte type)
	{
		MemoryStream message = new MemoryStream();
		type = 0;
		while (true)
		{
			byte[] header = ReadExactly(stream, 8);
			if (header == null)
				return null;
			type = header[0];
			int length = header[2] << 8 | header[3];
			byte[] payload = ReadExactly(stream, length - 8);
			if (payload == null)
				return null;
			message.Write(payload, 0, payload.Length);
			if ((header[1] & 0x01) != 0)
				return message.ToArray();
		}
	}

	static byte[] ReadExactly(Stream stream, int count)
	{
		byte[] buffer = new byte[count];
		for (int read = 0, n; read < count; read += n)
			if ((n = stream.Read(buffer, read, count - read)) == 0)
				return null;
		return buffer;
	}

	static void Send(Stream stream, byte type, byte[] payload)
	{
		int offset = 0;
		byte id = 1;
		do
		{
			int size = Math.Min(PacketSize - 8, payload.Length - offset);
			bool last = offset + size == payload.Length;
			byte[] packet = new byte[size + 8];
			packet[0] = type;
			packet[1] = (byte)(last ? 0x01 : 0x00);
			packet[2] = (byte)(packet.Length >> 8);
			packet[3] = (byte)packet.Length;
			packet[6] = id++;
			Array.Copy(payload, offset, packet, 8, size);
			stream.Write(packet, 0, packet.Length);
			offset += size;
		} while (offset < payload.Length);
		stream.Flush();
	}

	static byte[] PreLoginResponse()
	{
		// VERSION (6 bytes), ENCRYPTION: not supported, so nothing is encrypted; terminator.
		return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02 };
	}

	static byte[] LoginResponse()
	{
		MemoryStream token = new MemoryStream();
		BinaryWriter w = new BinaryWriter(token);
		w.Write((byte)1);                                   // SQL interface
		w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });     // TDS 7.4
		BVarChar(w, "SqlServerStandIn");
		w.Write(new byte[] { 16, 0, 0, 0 });
		return Token(0xAD, token, Done(0, 0));              // LOGINACK
	}

	/// <summary>A token with a 16-bit length, followed by the closing DONE.</summary>
	static byte[] Token(byte type, MemoryStream token, byte[] done)
	{
		MemoryStream result = new MemoryStream();
		BinaryWriter r = new BinaryWriter(result);
		r.Write(type);
		r.Write((ushort)token.Length);
		r.Write(token.ToArray());
		r.Write(done);
		return result.ToArray();
	}

	static byte[] Run(byte[] message)
	{
		// The batch text follows the ALL_HEADERS block, whose first four bytes give its length.
		int headers = BitConverter.ToInt32(message, 0);
		string text = Encoding.Unicode.GetString(message, headers, message.Length - headers);
		Match call = Regex.Match(text, @"^\s*exec(?:ute)?\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
		string folder = call.Success ? Path.Combine(data, call.Groups[1].Value) : null;
		if (folder == null || !Directory.Exists(folder))
			return Error(2812, call.Success
				? String.Format("Could not find stored procedure '{0}'.", call.Groups[1].Value)
				: "Only exec PROCEDURE is understood.");

		string[] files = Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).ToArray();
		MemoryStream result = new MemoryStream();
		BinaryWriter w = new BinaryWriter(result);
		w.Write((byte)0x81);                                // COLMETADATA: one column
		w.Write((ushort)1);
		w.Write(0);                                         // user type
		w.Write((ushort)0x0001);                            // nullable
		w.Write((byte)0xE7);                                // nvarchar(max)
		w.Write((ushort)0xFFFF);
		w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); // collation
		BVarChar(w, "Value");
		foreach (string file in files)
		{
			byte[] value = Encoding.Unicode.GetBytes(File.ReadAllText(file));
			w.Write((byte)0xD1);                            // ROW, the value in one PLP chunk
			w.Write((ulong)value.Length);
			if (value.Length > 0)
			{
				w.Write(value.Length);
				w.Write(value);
			}
			w.Write(0);
		}
		w.Write(Done(0x0010, files.Length));
		return result.ToArray();
	}

	static byte[] Error(int number, string text)
	{
		MemoryStream token = new MemoryStream();
		BinaryWriter w = new BinaryWriter(token);
		w.Write(number);
		w.Write((byte)1);                                   // state
		w.Write((byte)16);                                  // class
		w.Write((ushort)text.Length);
		w.Write(Encoding.Unicode.GetBytes(text));
		BVarChar(w, "SqlServerStandIn");
		BVarChar(w, "");
		w.Write(1);                                         // line
		return Token(0xAA, token, Done(0x0002, 0));         // ERROR
	}

	static byte[] Done(int status, long rows)
	{
		MemoryStream result = new MemoryStream();
		BinaryWriter w = new BinaryWriter(result);
		w.Write((byte)0xFD);
		w.Write((ushort)status);
		w.Write((ushort)0);
		w.Write(rows);
		return result.ToArray();
	}

	static void BVarChar(BinaryWriter w, string text)
	{
		w.Write((byte)text.Length);
		w.Write(Encoding.Unicode.GetBytes(text));
	}
}
