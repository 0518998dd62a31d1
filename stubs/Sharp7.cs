// Stand-in for a SINAMICS drive reached through the Sharp7 library (S7Client, S7MultiVar), which
// the package registry does not serve. It holds only the members the program uses.
// A drive's parameter memory is read from the plain data file <S7_DRIVE_DIR>/<address>.txt, a
// line "driveObject parameter index value [value ...]", further values going to the following
// indices ('#' starts a comment). Values with a decimal point are 32-bit floats, others 32-bit
// integers; each is kept as 4 bytes, big-endian, so a 16-bit value sits in the last two bytes.
// Writes are kept in memory, shared by every client of the same address in the process. An
// address with no file does not connect. An S7MultiVar keeps the items added to it until Clear;
// Read and Write act on all of them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Sharp7
{
    public class S7Client
    {
        internal const int ErrConnectionFailed = 0x00000003, ErrNotConnected = 0x00000009, ErrItemNotAvailable = 0x00C00000;
        internal static readonly object Sync = new object();
        private static readonly Dictionary<string, Dictionary<(int, int, int), byte[]>> Drives = new Dictionary<string, Dictionary<(int, int, int), byte[]>>();
        internal Dictionary<(int, int, int), byte[]> Memory;

        public bool Connected { get; private set; }

        public int ConnectTo(string address, int rack, int slot)
        {
            string file = Path.Combine(Environment.GetEnvironmentVariable("S7_DRIVE_DIR") ?? "", address + ".txt");
            Connected = File.Exists(file);
            if (!Connected) return ErrConnectionFailed;
            lock (Sync)
            {
                if (!Drives.TryGetValue(address, out Memory))
                    Drives[address] = Memory = Load(file);
            }
            return 0;
        }

        public int Disconnect()
        {
            Connected = false;
            return 0;
        }

        public string ErrorText(int error)
        {
            switch (error)
            {
                case 0: return "OK";
                case ErrConnectionFailed: return "TCP : Connection failed";
                case ErrNotConnected: return "TCP : Not connected";
                case ErrItemNotAvailable: return "CPU : Item not available";
                default: return "Unknown error (0x" + error.ToString("X8") + ")";
            }
        }

        public int ReadDrvArea(int doNumber, int parameterNumber, int start, int amount, int wordLen, byte[] buffer)
        {
            if (!Connected) return ErrNotConnected;
            lock (Sync)
            {
                for (int i = 0; i < amount; i++)
                {
                    if (!Memory.TryGetValue((doNumber, parameterNumber, start + i), out byte[] value)) return ErrItemNotAvailable;
                    Array.Copy(value, 0, buffer, 4 * i, 4);
                }
            }
            return 0;
        }

        private static Dictionary<(int, int, int), byte[]> Load(string file)
        {
            var memory = new Dictionary<(int, int, int), byte[]>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string[] f = raw.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 3; i < f.Length; i++)
                {
                    byte[] bytes = f[i].Contains('.')
                        ? BitConverter.GetBytes(float.Parse(f[i], CultureInfo.InvariantCulture))
                        : BitConverter.GetBytes((uint)long.Parse(f[i], CultureInfo.InvariantCulture));
                    if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
                    memory[(int.Parse(f[0]), int.Parse(f[1]), int.Parse(f[2]) + i - 3)] = bytes;
                }
            }
            return memory;
        }
    }

    public class S7MultiVar
    {
        private readonly S7Client client;
        private readonly List<(int Parameter, int Start, byte[] Buffer)> items = new List<(int, int, byte[])>();
        public int[] Results = new int[1];

        public S7MultiVar(S7Client client)
        {
            this.client = client;
        }

        public bool Add<T>(int area, int wordLen, int dbNumber, int start, int amount, ref T[] buffer)
        {
            items.Add((dbNumber, start, buffer as byte[]));
            return true;
        }

        public void Clear() => items.Clear();

        public int Read() => Run(false);

        public int Write() => Run(true);

        private int Run(bool write)
        {
            Results = new int[Math.Max(1, items.Count)];
            lock (S7Client.Sync)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var (parameter, start, buffer) = items[i];
                    var key = (start / 1024, parameter, start % 1024);
                    if (!client.Connected) Results[i] = S7Client.ErrNotConnected;
                    else if (write) client.Memory[key] = (byte[])buffer.Clone();
                    else if (client.Memory.TryGetValue(key, out byte[] value)) Array.Copy(value, buffer, 4);
                    else Results[i] = S7Client.ErrItemNotAvailable;
                }
            }
            return client.Connected ? 0 : S7Client.ErrNotConnected;
        }
    }
}
