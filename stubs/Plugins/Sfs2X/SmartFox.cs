// SmartFox 2X client stand-in: a small TCP client speaking one JSON object per line with the party server stand-in.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X
{
    /// <summary>
    /// Wire format (UTF-8, one JSON object per line, SFSObjects encoded as {key: [typeTag, value]}):
    ///   client -> server  {"t":"login","zone":Z,"user":U,"pass":P}
    ///                     {"t":"ext","cmd":C,"room":roomId or -1,"p":SFSObject}
    ///   server -> client  {"t":"login","ok":true,"id":N,"name":U} | {"t":"login","ok":false,"error":E}
    ///                     {"t":"roomJoin","id":N,"name":S} | {"t":"roomJoinError","error":E}
    ///                     {"t":"ext","cmd":C,"p":SFSObject}
    /// The reader thread only queues events; listeners run inside ProcessEvents on the caller's thread.
    /// </summary>
    public class SmartFox
    {
        readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        readonly ConcurrentQueue<BaseEvent> events = new ConcurrentQueue<BaseEvent>();
        readonly object sendLock = new object();
        TcpClient client;
        StreamWriter writer;
        volatile bool connected;
        volatile bool closing;

        /// <summary>
        /// The debug flag is ignored here. In the SmartFox client, this flag turns on debug
        /// logging.
        /// </summary>
        public SmartFox(bool debug) { }

        public bool IsConnected { get { return connected; } }
        public User MySelf { get; private set; }
        public Room LastJoinedRoom { get; private set; }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!listeners.TryGetValue(eventType, out var list)) listeners[eventType] = list = new List<EventListenerDelegate>();
            list.Add(listener);
        }

        public void RemoveAllEventListeners() { listeners.Clear(); }

        public void Connect(string host, int port)
        {
            closing = false;
            var thread = new Thread(() => Run(host, port)) { IsBackground = true, Name = "SmartFox reader" };
            thread.Start();
        }

        void Run(string host, int port)
        {
            TcpClient c = new TcpClient();
            try
            {
                c.Connect(host, port);
                if (closing) { c.Dispose(); return; }
                var stream = c.GetStream();
                lock (sendLock)
                {
                    client = c;
                    writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                }
                connected = true;
            }
            catch (Exception)
            {
                c.Dispose();
                Enqueue(SFSEvent.CONNECTION, "success", false);
                return;
            }
            Enqueue(SFSEvent.CONNECTION, "success", true);
            try
            {
                var reader = new StreamReader(c.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0) OnLine(JsonNode.Parse(line).AsObject());
                }
            }
            catch (Exception) { }
            connected = false;
            c.Dispose();
            Enqueue(SFSEvent.CONNECTION_LOST, "reason", closing ? "manual" : "unknown");
        }

        void OnLine(JsonObject msg)
        {
            switch ((string)msg["t"])
            {
                case "login":
                    // Here a successful login always carries an empty data object, and a failed
                    // one always has errorCode 2. The SmartFox client passes on the data and error
                    // code that the server sent.
                    if ((bool)msg["ok"])
                        Enqueue(SFSEvent.LOGIN, "user", new User((int)msg["id"], (string)msg["name"]), "data", new SFSObject());
                    else
                        Enqueue(SFSEvent.LOGIN_ERROR, "errorMessage", (string)msg["error"], "errorCode", (short)2);
                    break;
                case "roomJoin":
                    Enqueue(SFSEvent.ROOM_JOIN, "room", new Room((int)msg["id"], (string)msg["name"]));
                    break;
                case "roomJoinError":
                    // The errorCode is always 12 here, whatever failed. The SmartFox client
                    // reports the code that the server returned.
                    Enqueue(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", (string)msg["error"], "errorCode", (short)12);
                    break;
                case "ext":
                    Enqueue(SFSEvent.EXTENSION_RESPONSE, "cmd", (string)msg["cmd"], "params", SFSObject.FromJson(msg["p"].AsObject()));
                    break;
            }
        }

        void Enqueue(string type, params object[] keyValues)
        {
            var table = new Hashtable();
            for (int i = 0; i < keyValues.Length; i += 2) table[keyValues[i]] = keyValues[i + 1];
            events.Enqueue(new SFSEvent(type, table));
        }

        /// <summary>Raises every queued event; call once per frame from the main thread.</summary>
        public void ProcessEvents()
        {
            while (events.TryDequeue(out var evt))
            {
                if (evt.Type == SFSEvent.LOGIN) MySelf = (User)evt.Params["user"];
                else if (evt.Type == SFSEvent.ROOM_JOIN) LastJoinedRoom = (Room)evt.Params["room"];
                else if (evt.Type == SFSEvent.CONNECTION_LOST) { MySelf = null; LastJoinedRoom = null; }
                if (listeners.TryGetValue(evt.Type, out var list))
                    foreach (var listener in list.ToArray()) listener(evt);
            }
        }

        public void Send(IRequest request)
        {
            JsonObject msg = request.ToJson();
            lock (sendLock)
            {
                if (!connected || writer == null) return;
                try { writer.WriteLine(msg.ToJsonString()); }
                catch (Exception) { }
            }
        }

        public void Disconnect() { Close(); }

        /// <summary>
        /// Here KillConnection does exactly what Disconnect does, so the lost event reports the
        /// reason manual. The SmartFox client's KillConnection simulates an abrupt loss of the
        /// connection.
        /// </summary>
        public void KillConnection() { Close(); }

        void Close()
        {
            closing = true;
            connected = false;
            lock (sendLock)
            {
                if (client != null) client.Close();
                client = null;
                writer = null;
            }
        }
    }
}

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, IDictionary args) { Type = type; Params = args ?? new Hashtable(); }
        public string Type { get; set; }
        public IDictionary Params { get; set; }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string EXTENSION_RESPONSE = "extensionResponse";

        public SFSEvent(string type, IDictionary args) : base(type, args) { }
    }
}

namespace Sfs2X.Entities
{
    public class User
    {
        public User(int id, string name) { Id = id; Name = name; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public override string ToString() { return "[User: " + Name + ", Id: " + Id + "]"; }
    }

    public class Room
    {
        public Room(int id, string name) { Id = id; Name = name; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public override string ToString() { return "[Room: " + Name + ", Id: " + Id + "]"; }
    }
}

namespace Sfs2X.Requests
{
    public interface IRequest
    {
        JsonObject ToJson();
    }

    public class LoginRequest : IRequest
    {
        readonly string userName, password, zoneName;

        public LoginRequest(string userName, string password, string zoneName)
        {
            this.userName = userName; this.password = password; this.zoneName = zoneName;
        }

        public JsonObject ToJson()
        {
            return new JsonObject { ["t"] = "login", ["zone"] = zoneName, ["user"] = userName, ["pass"] = password ?? "" };
        }
    }

    public class ExtensionRequest : IRequest
    {
        readonly string cmd;
        readonly ISFSObject parameters;
        readonly Room room;

        public ExtensionRequest(string extCmd, ISFSObject parameters) : this(extCmd, parameters, null) { }

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room)
        {
            cmd = extCmd; this.parameters = parameters ?? new SFSObject(); this.room = room;
        }

        public JsonObject ToJson()
        {
            return new JsonObject { ["t"] = "ext", ["cmd"] = cmd, ["room"] = room != null ? room.Id : -1, ["p"] = ((SFSObject)parameters).ToJson() };
        }
    }
}
