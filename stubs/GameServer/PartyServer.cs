// Party server stand-in: SmartFox zone "Garden" plus the game's party extension (a game's real server is not rebuilt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// Listens on 127.0.0.1:port and speaks the line format of the Plugins SmartFox stand-in: one JSON object per
/// line; SFSObjects are {key: [typeTag, value]} with tags i int, l long, s string, I int[], B bool[], o object,
/// a array of objects. After a login by user id in zone "Garden" (refused while that id is logged in on another
/// connection), every request is extension "0" carrying
/// {"da": [payload]} with payload "c" = CommandSend; answers are extension responses whose cmd is the decimal
/// CommandReceive code. State is kept in memory only. Times are milliseconds counted so that the client's
/// ParseDateTime (1970-01-01 + 8 h + ms) gives this machine's local time.
/// </summary>
public static class PartyServer
{
    const int SystemRoomId = 1;
    const int DefaultChestPeriodMinutes = 10;
    const int PageSize = 10;

    class Client
    {
        public int id;            // SmartFox user id, given at login
        public long userId;       // game user id (the login name)
        public StreamWriter writer;
        public PartyRoom room;
    }

    class PartyRoom
    {
        public int id, maxPlayer, minutes;
        public string name;
        public long owner, start, end;
        public List<Client> members = new List<Client>();
        public List<PartyChest> chests = new List<PartyChest>();
        public PartyChest defaultChest;
        public bool IsSystem => owner <= 0;
        public bool Expired => !IsSystem && NowMs() > end;
    }

    class PartyChest
    {
        public long id, owner, activated;
        public int value, round, remainValue, remainRound, roomId, type;
        public string position;
        public HashSet<long> claimedBy = new HashSet<long>();
        public bool deactivated;
    }

    static readonly object gate = new object();
    static readonly Dictionary<int, PartyRoom> rooms = new Dictionary<int, PartyRoom>();
    static readonly Dictionary<long, Client> online = new Dictionary<long, Client>(); // game user ids logged in (a name logs in once)
    static readonly Random random = new Random();
    static int nextClientId = 1, nextRoomId = 100;
    static long nextChestId = 1000;

    static TcpListener listener;
    static readonly List<TcpClient> connections = new List<TcpClient>();

    /// <summary>Starts listening on 127.0.0.1:port in the background and returns. A second Start stops the
    /// previous listener, drops its connections and begins with fresh state.</summary>
    public static void Start(int port)
    {
        lock (gate)
        {
            Stop();
            var system = new PartyRoom { id = SystemRoomId, name = "", owner = 0, maxPlayer = 50, minutes = 0 };
            system.defaultChest = NewDefaultChest(system, 10);
            rooms[system.id] = system;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }
        var own = listener;
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = own.AcceptTcpClient();
                    lock (gate) connections.Add(tcp);
                    new Thread(() => Serve(tcp)) { IsBackground = true, Name = "party client" }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }) { IsBackground = true, Name = "party server" }.Start();
    }

    /// <summary>Test hook: every player's room runs out of time now, or in that many seconds, as if it had started
    /// that much earlier.</summary>
    public static void EndRooms(int inSeconds = 0)
    {
        lock (gate) foreach (var r in rooms.Values) if (!r.IsSystem) { long end = NowMs() - 1 + inSeconds * 1000L; r.start -= r.end - end; r.end = end; }
    }

    /// <summary>Stops listening, closes every connection and forgets all rooms and chests.</summary>
    public static void Stop()
    {
        lock (gate)
        {
            listener?.Stop();
            listener = null;
            foreach (var c in connections) c.Close();
            connections.Clear();
            rooms.Clear();
            online.Clear();
            nextClientId = 1; nextRoomId = 100; nextChestId = 1000;
        }
    }

    static void Serve(TcpClient tcp)
    {
        var client = new Client();
        try
        {
            client.writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            var reader = new StreamReader(tcp.GetStream(), new UTF8Encoding(false));
            string line;
            // Requests arrive as one JSON text object per line, unlike SmartFoxServer, whose
            // clients use its own binary protocol over the socket.
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0) continue;
                var msg = JsonNode.Parse(line).AsObject();
                lock (gate) Handle(client, msg);
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
        catch (Exception e) { Console.Error.WriteLine("[party] " + e); }
        lock (gate) { LeaveRoom(client); connections.Remove(tcp); if (online.TryGetValue(client.userId, out var c) && c == client) online.Remove(client.userId); }
        tcp.Dispose();
    }

    static void Handle(Client client, JsonObject msg)
    {
        string t = (string)msg["t"];
        if (t == "login")
        {
            string error = null;
            if ((string)msg["zone"] != "Garden") error = "Zone does not exist";
            else if (client.id != 0) error = "Already logged in";
            else if (!long.TryParse((string)msg["user"], out long userId) || userId <= 0) error = "Unknown user";
            else if (online.ContainsKey(userId)) error = "User already logged in";
            else client.userId = userId;
            if (error != null)
            {
                Write(client, new JsonObject { ["t"] = "login", ["ok"] = false, ["error"] = error });
                return;
            }
            client.id = nextClientId++;
            online[client.userId] = client;
            Write(client, new JsonObject { ["t"] = "login", ["ok"] = true, ["id"] = client.id, ["name"] = client.userId.ToString() });
            return;
        }
        if (t != "ext" || client.id == 0 || (string)msg["cmd"] != "0") return;
        var da = Get(msg["p"].AsObject(), "da")?.AsArray();
        if (da == null || da.Count == 0) return;
        var p = da[0].AsObject();
        switch (Int(p, "c"))
        {
            case 1: JoinRoom(client, Int(p, "di")); break;
            case 2: CreateRoom(client, p); break;
            case 3: SendInfo(client, p); break;
            case 4: CreateChest(client, p); break;
            case 5: CheckDefaultChest(client, Int(p, "di")); break;
            case 6: ChestRefund(client, Long(p, "ui"), IntArray(p, "da")); break;
            case 7: ChestAward(client, Long(p, "i")); break;
            case 8: AllChests(client, Int(p, "di")); break;
            case 9: RoomList(client, 12, Int(p, "d"), r => true); break;
            case 10: { long ui = Long(p, "ui"); RoomList(client, 13, Int(p, "d"), r => r.owner == ui); break; }
            case 11: RoomFullStatus(client, IntArray(p, "da")); break;
            case 14: LeaveRoom(client); Reply(client, 21, new JsonObject()); break;
        }
    }

    // ---- rooms

    static void JoinRoom(Client client, int roomId)
    {
        rooms.TryGetValue(roomId, out var room);
        if (room == null || room.Expired || (room.members.Count >= room.maxPlayer && !room.members.Contains(client)))
        {
            Reply(client, 0, new JsonObject());
            return;
        }
        if (client.room != room)
        {
            LeaveRoom(client);
            foreach (var m in room.members) Reply(m, 15, new JsonObject { ["ui"] = I(client.id) });
            room.members.Add(client);
            client.room = room;
        }
        Write(client, new JsonObject { ["t"] = "roomJoin", ["id"] = room.id, ["name"] = room.IsSystem ? "System" : room.name });
        Reply(client, 1, new JsonObject { ["dt"] = L(NowMs()), ["ri"] = I(room.id) });
    }

    static void LeaveRoom(Client client)
    {
        var room = client.room;
        if (room == null) return;
        room.members.Remove(client);
        client.room = null;
        foreach (var m in room.members) Reply(m, 16, new JsonObject { ["ui"] = I(client.id) });
    }

    static void CreateRoom(Client client, JsonObject p)
    {
        string name = Str(p, "rn");
        int hours = Int(p, "d"), max = Int(p, "m"), chestValue = Int(p, "cv");
        if (string.IsNullOrWhiteSpace(name) || hours <= 0 || max <= 0)
        {
            Reply(client, 2, new JsonObject());
            return;
        }
        long now = NowMs();
        var room = new PartyRoom
        {
            id = nextRoomId++, name = name, owner = Long(p, "ui"), maxPlayer = max, minutes = hours * 60,
            start = now, end = now + hours * 3600_000L,
        };
        if (chestValue > 0) room.defaultChest = NewDefaultChest(room, chestValue);
        rooms[room.id] = room;
        Reply(client, 3, RoomObject(room));
    }

    static void RoomList(Client client, int cmd, int skip, Func<PartyRoom, bool> filter)
    {
        var list = rooms.Values.Where(r => !r.Expired && filter(r))
            .OrderBy(r => r.IsSystem ? 0 : 1).ThenByDescending(r => r.start)
            .Skip(Math.Max(skip, 0)).Take(PageSize).Select(RoomObject);
        Reply(client, cmd, new JsonObject { ["da"] = A(list) });
    }

    static void RoomFullStatus(Client client, int[] ids)
    {
        ids = ids ?? new int[0];
        // true = full (gone, ended or at its player limit)
        var bits = ids.Select(id => !(rooms.TryGetValue(id, out var r) && !r.Expired && r.members.Count < r.maxPlayer)).ToArray();
        Reply(client, 14, new JsonObject { ["da"] = new JsonArray("B", new JsonArray(bits.Select(b => (JsonNode)b).ToArray())), ["d"] = IA(ids) });
    }

    static void SendInfo(Client client, JsonObject p)
    {
        var room = client.room;
        if (room == null || room.id != Int(p, "ri")) return;
        int target = Int(p, "tu");
        var info = Get(p, "d");
        if (info == null) return;
        string line = ExtLine(4, new JsonObject { ["tu"] = I(target), ["d"] = new JsonArray("o", info.DeepClone()) });
        foreach (var m in room.members)
            if (target < 0 || m.id == target) WriteLine(m, line);
    }

    // ---- chests

    static PartyChest NewDefaultChest(PartyRoom room, int value)
    {
        var rounds = Math.Max(1, Math.Min(room.maxPlayer, value));
        return new PartyChest
        {
            id = nextChestId++, owner = 0, activated = NowMs(), value = value, round = rounds, remainValue = value,
            remainRound = rounds, roomId = room.id, type = 0, position = "0.00 0.00 0.00",
        };
    }

    static void CreateChest(Client client, JsonObject p)
    {
        int type = Int(p, "t"), value = Int(p, "v"), round = Int(p, "r");
        var room = client.room;
        if (room == null || room.id != Int(p, "di") || room.Expired || type < 1 || type > 3 || value <= 0 || round <= 0)
        {
            Reply(client, 6, new JsonObject());
            return;
        }
        var chest = new PartyChest
        {
            id = nextChestId++, owner = Long(p, "ui"), activated = NowMs(), value = value, round = round,
            remainValue = value, remainRound = round, roomId = room.id, type = type, position = Str(p, "p") ?? "0.00 0.00 0.00",
        };
        room.chests.Add(chest);
        Reply(client, 7, new JsonObject());
        string line = ExtLine(8, new JsonObject { ["d"] = new JsonArray("o", ChestObject(chest)) });
        foreach (var m in room.members) WriteLine(m, line);
    }

    static void AllChests(Client client, int roomId)
    {
        var list = new List<JsonObject>();
        if (rooms.TryGetValue(roomId, out var room))
        {
            if (room.defaultChest != null) { RenewDefaultChest(room.defaultChest); list.Add(ChestObject(room.defaultChest)); }
            foreach (var c in room.chests) if (c.remainRound > 0) list.Add(ChestObject(c));
        }
        Reply(client, 11, new JsonObject { ["da"] = A(list) });
    }

    /// <summary>The default chest refills every ten minutes: new activation time, full value, claims cleared.</summary>
    static bool RenewDefaultChest(PartyChest chest)
    {
        long period = DefaultChestPeriodMinutes * 60_000L;
        long current = chest.activated + (NowMs() - chest.activated) / period * period;
        if (current == chest.activated) return false;
        chest.activated = current;
        chest.remainValue = chest.value;
        chest.remainRound = chest.round;
        chest.claimedBy.Clear();
        return true;
    }

    static void CheckDefaultChest(Client client, int roomId)
    {
        if (!rooms.TryGetValue(roomId, out var room) || room.defaultChest == null) return;
        var chest = room.defaultChest;
        RenewDefaultChest(chest);
        if (chest.remainRound <= 0)
        {
            chest.deactivated = true;
            long left = (chest.activated + DefaultChestPeriodMinutes * 60_000L - NowMs()) / 1000;
            Reply(client, 19, new JsonObject { ["d"] = L(Math.Max(left, 1)) });
        }
        else if (chest.deactivated)
        {
            chest.deactivated = false;
            Reply(client, 18, new JsonObject { ["d"] = L(chest.activated) });
        }
        else Reply(client, 5, new JsonObject { ["d"] = L(chest.activated) });
    }

    /// <summary>One claim per user per chest (per activation for the default chest). Lucky and default chests
    /// give a random share, guess chests an even share; the last claim takes what is left; 0 = sold out.</summary>
    static void ChestAward(Client client, long chestId)
    {
        PartyChest chest = null;
        foreach (var r in rooms.Values)
        {
            if (r.defaultChest != null && r.defaultChest.id == chestId) { chest = r.defaultChest; RenewDefaultChest(chest); }
            chest = chest ?? r.chests.FirstOrDefault(c => c.id == chestId);
            if (chest != null) break;
        }
        int amount = 0;
        if (chest != null && chest.remainRound > 0 && chest.claimedBy.Add(client.userId))
        {
            if (chest.remainRound == 1) amount = chest.remainValue;
            else if (chest.type == 0 || chest.type == 1)
            {
                int fair = chest.remainValue / chest.remainRound;
                amount = Math.Min(random.Next(1, Math.Max(1, 2 * fair) + 1), chest.remainValue - (chest.remainRound - 1));
            }
            else amount = chest.remainValue / chest.remainRound;
            amount = Math.Max(amount, 0);
            chest.remainValue -= amount;
            chest.remainRound--;
        }
        Reply(client, 10, new JsonObject { ["d"] = I(amount), ["ci"] = L(chestId) });
    }

    /// <summary>Gives back what is left in the asker's chests of rooms that have run out of time.</summary>
    static void ChestRefund(Client client, long userId, int[] roomIds)
    {
        int total = 0;
        var done = new List<int>();
        foreach (int id in roomIds ?? new int[0])
        {
            if (!rooms.TryGetValue(id, out var room) || !room.Expired) continue;
            foreach (var c in room.chests)
            {
                if (c.owner != userId) continue;
                total += c.remainValue;
                c.remainValue = 0;
                c.remainRound = 0;
            }
            done.Add(id);
        }
        Reply(client, 9, new JsonObject { ["d"] = I(total), ["da"] = IA(done.ToArray()) });
    }

    // ---- objects on the wire

    static JsonObject RoomObject(PartyRoom r)
    {
        var o = new JsonObject { ["n"] = S(r.name), ["o"] = L(r.owner), ["m"] = I(r.maxPlayer), ["i"] = I(r.id), ["d"] = I(r.minutes) };
        if (!r.IsSystem) { o["s"] = L(r.start); o["e"] = L(r.end); }
        return o;
    }

    static JsonObject ChestObject(PartyChest c)
    {
        return new JsonObject
        {
            ["i"] = L(c.id), ["v"] = I(c.value), ["r"] = I(c.round), ["rv"] = I(c.remainValue), ["rr"] = I(c.remainRound),
            ["di"] = I(c.roomId), ["o"] = L(c.owner), ["a"] = L(c.activated), ["t"] = I(c.type), ["p"] = S(c.position),
        };
    }

    static long NowMs() { return (DateTime.Now - new DateTime(1970, 1, 1, 8, 0, 0)).Ticks / 10000; }

    static JsonArray I(int v) { return new JsonArray("i", v); }
    static JsonArray L(long v) { return new JsonArray("l", v); }
    static JsonArray S(string v) { return new JsonArray("s", v); }
    static JsonArray IA(int[] v) { return new JsonArray("I", new JsonArray(v.Select(x => (JsonNode)x).ToArray())); }
    static JsonArray A(IEnumerable<JsonObject> v) { return new JsonArray("a", new JsonArray(v.Cast<JsonNode>().ToArray())); }

    static JsonNode Get(JsonObject o, string key) { return o.TryGetPropertyValue(key, out var v) && v != null ? v.AsArray()[1] : null; }
    static int Int(JsonObject o, string key) { var v = Get(o, key); return v == null ? 0 : (int)v.AsValue().GetValue<long>(); }
    static long Long(JsonObject o, string key) { var v = Get(o, key); return v == null ? 0 : v.AsValue().GetValue<long>(); }
    static string Str(JsonObject o, string key) { return (string)Get(o, key); }
    static int[] IntArray(JsonObject o, string key) { return Get(o, key)?.AsArray().Select(n => (int)n).ToArray(); }

    static string ExtLine(int cmd, JsonObject p) { return new JsonObject { ["t"] = "ext", ["cmd"] = cmd.ToString(), ["p"] = p }.ToJsonString(); }
    static void Reply(Client client, int cmd, JsonObject p) { WriteLine(client, ExtLine(cmd, p)); }
    static void Write(Client client, JsonObject msg) { WriteLine(client, msg.ToJsonString()); }
    static void WriteLine(Client client, string line)
    {
        try { client.writer.WriteLine(line); }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
    }
}
