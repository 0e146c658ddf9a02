// Stand-in for the game engine's legacy networking (Network, NetworkView, RPC) over TCP on
// loopback, and for WWW as a plain HTTP GET that never leaves this machine. Socket reads queue
// messages; Engine.Step handles them at the start of a frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }

    public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, ConnectionFailed }

    public struct NetworkPlayer
    {
        public string ipAddress;
    }

    public class NetworkView : Behaviour
    {
        internal int viewID;
        static int sceneViews;

        // Scene views are numbered in build order, so both peers give them the same numbers.
        internal override void Attached() { viewID = ++sceneViews; }

        internal static void Clear() { sceneViews = 0; }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered)
                Receive(name, args);
            // With RPCMode.Server nothing is run or sent here. In the engine, that mode delivers
            // the call to the server, or runs it locally when called on the server.
            if (mode != RPCMode.Server)
                Network.Send(Network.Rpc(viewID, name, args), mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered);
        }

        internal void Receive(string name, object[] args)
        {
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToArray())
                Engine.Call(b, name, args);
        }
    }

    public static class Network
    {
        sealed class Peer
        {
            public TcpClient socket;
            public BinaryWriter writer;
        }

        static TcpListener listener;
        static List<Peer> peers = new List<Peer>();
        static List<byte[]> buffered = new List<byte[]>();
        static ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        static int nextViewID = 100000;

        public static bool isServer { get; private set; }
        public static bool isClient { get; private set; }

        /// <summary>
        /// This stub always gives the loopback address. In the engine, this is the local player's
        /// own address.
        /// </summary>
        public static NetworkPlayer player { get { return new NetworkPlayer { ipAddress = "127.0.0.1" }; } }

        public static NetworkPlayer[] connections
        {
            // Gives one copy of the local player per open socket, so the entries cannot be told
            // apart. The engine lists each connected player.
            get { return peers.Select(p => player).ToArray(); }
        }

        /// <summary>
        /// The connections and useNat arguments are ignored here. The engine caps the number of
        /// clients at connections, while this listener accepts any number, and only on loopback.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            try
            {
                listener = new TcpListener(IPAddress.Loopback, listenPort);
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.Log("InitializeServer: " + e.Message);
                listener = null;
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            isServer = true;
            TcpListener l = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient socket = l.AcceptTcpClient();
                        inbox.Enqueue(() => Accept(socket));
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            return NetworkConnectionError.NoError;
        }

        /// <summary>
        /// Accepting a client sends no OnPlayerConnected, which the engine calls on the server's
        /// scripts for each new client.
        /// </summary>
        static void Accept(TcpClient socket)
        {
            if (!isServer)
            {
                socket.Close();
                return;
            }
            Peer p = Open(socket);
            foreach (byte[] message in buffered)
                Write(p, message);
        }

        // Only this machine is ever reached: the address given is not used.
        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            TcpClient socket = new TcpClient();
            try
            {
                socket.Connect(IPAddress.Loopback, remotePort);
            }
            catch (SocketException e)
            {
                Debug.Log("Connect: " + e.Message);
                return NetworkConnectionError.ConnectionFailed;
            }
            // The connect here has finished before Connect returns, and no OnConnectedToServer is
            // sent. In the engine, Connect returns at once and that message follows when the link
            // is up.
            isClient = true;
            Open(socket);
            return NetworkConnectionError.NoError;
        }

        static Peer Open(TcpClient socket)
        {
            socket.NoDelay = true;
            Peer p = new Peer { socket = socket, writer = new BinaryWriter(socket.GetStream()) };
            peers.Add(p);
            new Thread(() => Read(p)) { IsBackground = true }.Start();
            return p;
        }

        public static void Disconnect()
        {
            if (listener != null)
                listener.Stop();
            listener = null;
            foreach (Peer p in peers)
                p.socket.Close();
            peers.Clear();
            buffered.Clear();
            isServer = isClient = false;
        }

        static void Lost(Peer p)
        {
            if (!peers.Remove(p))
                return;
            if (isServer)
            {
                // OnPlayerDisconnected goes out with no argument, where the engine passes the
                // NetworkPlayer that left.
                Engine.BroadcastAll("OnPlayerDisconnected");
            }
            else
            {
                isClient = false;
                Engine.BroadcastAll("OnDisconnectedFromServer");
            }
        }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            Object copy = Object.Instantiate(prefab, position, rotation);
            int first = nextViewID;
            foreach (NetworkView v in Views(copy))
                v.viewID = nextViewID++;
            // Sent unbuffered and with the group ignored, so a client that joins later does not
            // get this object. The engine buffers Network.Instantiate for late joiners.
            Send(Message('I', w =>
            {
                w.Write(prefab.name);
                Put(w, position);
                Put(w, rotation);
                w.Write(first);
            }), false);
            return copy;
        }

        public static void Destroy(GameObject go)
        {
            NetworkView v = Views(go).FirstOrDefault();
            if (v != null)
                Send(Message('D', w => w.Write(v.viewID)), false);
            Object.Destroy(go);
        }

        static IEnumerable<NetworkView> Views(Object o)
        {
            GameObject go = o as GameObject ?? ((Component)o).gameObject;
            return go.components.OfType<NetworkView>()
                .Concat(go.transform.children.SelectMany(c => Views(c.gameObject)));
        }

        static NetworkView View(int id)
        {
            foreach (GameObject go in Engine.scene.ToArray())
                foreach (NetworkView v in go.components.OfType<NetworkView>())
                    if (v.viewID == id)
                        return v;
            return null;
        }

        internal static byte[] Rpc(int viewID, string name, object[] args)
        {
            return Message('R', w =>
            {
                w.Write(viewID);
                w.Write(name);
                w.Write(args.Length);
                foreach (object a in args)
                {
                    if (a is int) { w.Write('i'); w.Write((int)a); }
                    else if (a is float) { w.Write('f'); w.Write((float)a); }
                    else if (a is bool) { w.Write('b'); w.Write((bool)a); }
                    else if (a is string) { w.Write('s'); w.Write((string)a); }
                    else if (a is Vector3) { w.Write('v'); Put(w, (Vector3)a); }
                    else { w.Write('q'); Put(w, (Quaternion)a); }
                }
            });
        }

        static byte[] Message(char kind, Action<BinaryWriter> body)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(kind);
            body(w);
            return m.ToArray();
        }

        static void Put(BinaryWriter w, Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
        static void Put(BinaryWriter w, Quaternion q) { w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
        static Vector3 GetVector(BinaryReader r) { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
        static Quaternion GetRotation(BinaryReader r) { return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }

        internal static void Send(byte[] message, bool buffer)
        {
            if (buffer && isServer)
                buffered.Add(message);
            foreach (Peer p in peers.ToArray())
                Write(p, message);
        }

        static void Write(Peer p, byte[] message)
        {
            try
            {
                p.writer.Write(message.Length);
                p.writer.Write(message);
                p.writer.Flush();
            }
            catch (Exception)
            {
                Lost(p);
            }
        }

        static void Read(Peer p)
        {
            try
            {
                BinaryReader r = new BinaryReader(p.socket.GetStream());
                while (true)
                {
                    byte[] message = r.ReadBytes(r.ReadInt32());
                    inbox.Enqueue(() => Handle(message));
                }
            }
            catch (Exception)
            {
                inbox.Enqueue(() => Lost(p));
            }
        }

        static void Handle(byte[] message)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            char kind = r.ReadChar();
            if (kind == 'R')
            {
                NetworkView v = View(r.ReadInt32());
                string name = r.ReadString();
                object[] args = new object[r.ReadInt32()];
                for (int i = 0; i < args.Length; i++)
                {
                    char t = r.ReadChar();
                    args[i] = t == 'i' ? r.ReadInt32() : t == 'f' ? r.ReadSingle() : t == 'b' ? r.ReadBoolean()
                        : t == 's' ? r.ReadString() : t == 'v' ? GetVector(r) : (object)GetRotation(r);
                }
                if (v != null)
                    v.Receive(name, args);
            }
            else if (kind == 'I')
            {
                GameObject prefab = Engine.Prefab(r.ReadString());
                Object copy = Object.Instantiate(prefab, GetVector(r), GetRotation(r));
                int id = r.ReadInt32();
                foreach (NetworkView v in Views(copy))
                    v.viewID = id++;
            }
            else
            {
                NetworkView v = View(r.ReadInt32());
                if (v != null)
                    Object.Destroy(v.gameObject);
            }
        }

        internal static void Receive()
        {
            Action a;
            while (inbox.TryDequeue(out a))
                a();
        }
    }

    // A plain HTTP GET. WWW_BASE_URL (default http://127.0.0.1:8765) replaces the scheme, host and
    // port of every address, so that every request goes to this machine.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> reply;

        public WWW(string url)
        {
            Uri given = new Uri(url);
            Uri baseUrl = new Uri(Environment.GetEnvironmentVariable("WWW_BASE_URL") ?? "http://127.0.0.1:8765");
            this.url = baseUrl.GetLeftPart(UriPartial.Authority) + given.PathAndQuery;
            reply = client.GetStringAsync(this.url);
        }

        public string url { get; private set; }

        public bool isDone { get { return reply.IsCompleted; } }

        public string text { get { return reply.Status == TaskStatus.RanToCompletion ? reply.Result : ""; } }

        public string error { get { return reply.IsFaulted ? reply.Exception.InnerException.Message : null; } }
    }
}
