// Stand-in for the Simotion's OPC UA server, reached through the OPC Foundation SDK types (Opc.Ua) and
// OpcUaHelper.OpcUaClient; neither library is served. Only the members SimotionOPCUA.cs and CheckLisence.cs use.
// The server at "opc.tcp://<host>:4840" is the data file <OPCUA_SERVER_DIR>/<host>.txt: one node per line,
// "<nodeId> <value>" split at the first whitespace, value kept as text, lines starting with '#' are comments.
// No file, no connection: ConnectServer fails, as the real client does when no server answers.
// Written values are kept for the file, shared by every client of it in the process.
// A node the file lacks (and nobody wrote) reads as a bad value: Value null, ToString() "".
// BrowseNodeReference("ns=2;s=drv/") answers the next level of the file's node ids as their string id,
// e.g. "drv/SINAMICS_Integrated1/" for "ns=2;s=drv/SINAMICS_Integrated1/CU.Params.107[0]".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Opc.Ua
{
    public class NodeId
    {
        private readonly string text;

        public NodeId(string text)
        {
            this.text = text;
        }

        public static implicit operator NodeId(string text) => new NodeId(text);

        public override string ToString() => text;
    }

    public class DataValue
    {
        public DataValue(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => Value == null ? "" : Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public class ReferenceDescription
    {
        private readonly string name;

        public ReferenceDescription(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }
}

namespace OpcUaHelper
{
    using Opc.Ua;

    public class OpcUaClient
    {
        private static readonly Dictionary<string, Dictionary<string, object>> Servers = new Dictionary<string, Dictionary<string, object>>();
        private Dictionary<string, object> nodes;

        public bool Connected { get; private set; }

        public Task ConnectServer(string url)
        {
            string host = url.Substring(url.IndexOf("://") + 3).Split(':')[0];
            string dir = Environment.GetEnvironmentVariable("OPCUA_SERVER_DIR");
            string file = dir == null ? null : Path.GetFullPath(Path.Combine(dir, host + ".txt"));
            lock (Servers)
            {
                if (file != null && !Servers.TryGetValue(file, out nodes) && File.Exists(file))
                {
                    nodes = Load(file);
                    Servers[file] = nodes;
                }
            }
            Connected = nodes != null;
            return Connected ? Task.CompletedTask : Task.FromException(new IOException("no OPC UA server at " + url));
        }

        private static Dictionary<string, object> Load(string file)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith("#"))
                    continue;
                int cut = line.IndexOfAny(new[] { ' ', '\t' });
                values[cut < 0 ? line : line.Substring(0, cut)] = cut < 0 ? "" : line.Substring(cut + 1).Trim();
            }
            return values;
        }

        public void Disconnect()
        {
            Connected = false;
        }

        private Dictionary<string, object> Session()
        {
            if (!Connected)
                throw new InvalidOperationException("OPC UA session not connected");
            return nodes;
        }

        public ReferenceDescription[] BrowseNodeReference(string nodeId)
        {
            Dictionary<string, object> server = Session();
            string path = nodeId.Substring(nodeId.IndexOf(";s=") + 3);
            lock (server)
                return server.Keys.Where(k => k.StartsWith(nodeId)).Select(k => k.Substring(nodeId.Length))
                    .Select(rest => path + (rest.Contains('/') ? rest.Substring(0, rest.IndexOf('/') + 1) : rest))
                    .Distinct().Select(name => new ReferenceDescription(name)).ToArray();
        }

        public List<DataValue> ReadNodes(NodeId[] ids)
        {
            Dictionary<string, object> server = Session();
            lock (server)
                return ids.Select(id => new DataValue(server.TryGetValue(id.ToString(), out object value) ? value : null)).ToList();
        }

        public Task<List<DataValue>> ReadNodesAsync(NodeId[] ids) => Task.Run(() => ReadNodes(ids));

        public bool WriteNodes(string[] nodeIds, object[] values)
        {
            Dictionary<string, object> server = Session();
            lock (server)
                for (int i = 0; i < nodeIds.Length; i++)
                    server[nodeIds[i]] = values[i];
            return true;
        }
    }
}
