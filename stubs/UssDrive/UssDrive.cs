// Stand-in for a drive on a USS bus behind a serial-to-TCP gateway (an "ip:port" row of
// inverterconfig, talked to by InverterEdgeNetCore.PNUSS). It listens on 127.0.0.1:<port> and
// answers USS telegrams (STX, LGE, ADR, PKW words PKE/IND/PWE1/PWE2, PZD words, BCC) from a plain
// data file: each line "parameter index value [value ...]", further values going to the following
// indices, '#' starts a comment. A value with a decimal point is a 32-bit float, sent as a double
// word; an integer is sent as a word if it fits in 16 bits, else as a double word. Reads are tasks
// 1 and 6, writes tasks 2, 3, 7 and 8; written values are kept in memory. A parameter or index not
// in the file gets the error reply (response id 7, error 0: parameter number wrong); a word write
// to a float gets error 5, any other task error 106. A telegram with a wrong BCC gets no answer,
// and the PZD words of a reply are 0.
// Usage: dotnet run --project stubs/UssDrive -- <port> <datafile>
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace UssDrive
{
    public sealed class UssDriveStandIn : IDisposable
    {
        static readonly int[] PageBase = { 0, 2000, 6000, 8000, 10000, 20000, 30000, 60000 };
        static readonly int[] PageIndex = { 0x00, 0x80, 0x90, 0x20, 0xA0, 0x50, 0xF0, 0x74 };
        readonly Dictionary<(int, int), object> values = new Dictionary<(int, int), object>();
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly TcpListener listener;

        public int Port { get; }

        UssDriveStandIn(int port, string dataFile)
        {
            foreach (string line in File.ReadAllLines(dataFile))
            {
                string[] f = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 2; i < f.Length; i++)
                {
                    values[(int.Parse(f[0]), int.Parse(f[1]) + i - 2)] = f[i].Contains('.') ? float.Parse(f[i], CultureInfo.InvariantCulture) : (object)long.Parse(f[i]);
                }
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Port 0 picks a free port, see <see cref="Port"/>.</summary>
        public static UssDriveStandIn Start(int port, string dataFile)
        {
            return new UssDriveStandIn(port, dataFile);
        }

        /// <summary>Stops listening and drops the open connections, as a gateway going away.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] t = new byte[258];
                while (Fill(stream, t, 0, 1))
                {
                    if (t[0] != 0x02 || !Fill(stream, t, 1, 1) || t[1] < 10 || !Fill(stream, t, 2, t[1]))
                    {
                        continue;
                    }
                    int length = t[1] + 2;
                    byte bcc = 0;
                    for (int i = 0; i < length - 1; i++)
                    {
                        bcc ^= t[i];
                    }
                    if (bcc == t[length - 1])
                    {
                        stream.Write(Answer(t, length));
                    }
                }
            }
            catch (Exception)
            {
            }
            client.Close();
        }

        static bool Fill(NetworkStream stream, byte[] buffer, int at, int count)
        {
            for (int got; count > 0; at += got, count -= got)
            {
                if ((got = stream.Read(buffer, at, count)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        byte[] Answer(byte[] t, int length)
        {
            int task = t[3] >> 4;
            int page = Array.IndexOf(PageIndex, (int)t[5]);
            (int, int) key = (page < 0 ? -1 : PageBase[page] + ((t[3] & 0x07) << 8 | t[4]), t[6]);
            uint pwe = (uint)(t[7] << 24 | t[8] << 16 | t[9] << 8 | t[10]);
            bool array = task >= 6;
            int answer;
            uint value;
            lock (values)
            {
                if (!values.TryGetValue(key, out object stored))
                {
                    (answer, value) = (7, 0);
                }
                else if (task == 1 || task == 6)
                {
                    (answer, value) = Encode(stored, array);
                }
                else if ((task == 2 || task == 7) && stored is float)
                {
                    (answer, value) = (7, 5);
                }
                else if (task == 2 || task == 7 || task == 3 || task == 8)
                {
                    bool word = task == 2 || task == 7;
                    values[key] = stored is float ? BitConverter.Int32BitsToSingle((int)pwe) : (object)(word ? (long)(ushort)pwe : (long)(int)pwe);
                    (answer, value) = Encode(values[key], array);
                }
                else
                {
                    (answer, value) = (7, 106);
                }
            }
            byte[] r = new byte[length];
            Array.Copy(t, r, 3);
            r[3] = (byte)(answer << 4 | t[3] & 0x07);
            r[4] = t[4];
            r[5] = t[5];
            r[6] = t[6];
            r[7] = (byte)(value >> 24);
            r[8] = (byte)(value >> 16);
            r[9] = (byte)(value >> 8);
            r[10] = (byte)value;
            for (int i = 0; i < length - 1; i++)
            {
                r[length - 1] ^= r[i];
            }
            return r;
        }

        static (int, uint) Encode(object stored, bool array)
        {
            if (stored is float f)
            {
                return (array ? 5 : 2, (uint)BitConverter.SingleToInt32Bits(f));
            }
            long v = (long)stored;
            return v >= short.MinValue && v <= ushort.MaxValue ? (array ? 4 : 1, (uint)(v & 0xFFFF)) : (array ? 5 : 2, (uint)v);
        }
    }

    internal static class UssDriveMain
    {
        static void Main(string[] args)
        {
            using UssDriveStandIn drive = UssDriveStandIn.Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("USS drive stand-in on 127.0.0.1:" + drive.Port + ", data " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
