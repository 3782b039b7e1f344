// Stand-in for the game's server (a game's server is not rebuilt): the HTTP API, with
// accounts, saves, friends, comments, dress shows, praise, rewards and mail kept in memory for the run only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
    /// <summary>
    /// Keeps accounts, saves, friend links, comments, dress shows, praise, rewards and mail in
    /// in-memory collections that last only as long as the process. Handle takes a path and a flat
    /// string map of parameters and runs under one lock, so concurrent requests never interleave.
    /// It sends each path to a private method that returns a JObj answer or a JObj.Error with one
    /// of the codes, and gives null for an unknown path. Missing parameters read as "" and
    /// unparsable numbers as 0. Users are found by serial, by SDK ID through bySdk, or by their
    /// generated eight-character code.
    /// </summary>
    public class GameApi
    {
        // Error codes: 1009/1011/1012/2020 are the ones the client handles; the others only mean "failed".
        public const int ErrNoSave = 1009, ErrFullSelf = 1011, ErrFullOther = 1012, ErrNickTaken = 2020;
        public const int ErrNoUser = 1001, ErrBadParam = 1002, ErrNotFound = 1004, ErrAlready = 1005, ErrDenied = 1006;
        const int MaxFriends = 25, ShowPage = 10, CommentPage = 20;
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        class User
        {
            public long Id;
            public string Code = "", Nick = "", Save, Mobile = "";
            public int Version, Praise;
            public DateTime LastSeen = DateTime.Now;
            public readonly HashSet<long> Friends = new HashSet<long>();
            public readonly List<long> Applicants = new List<long>(); // users who applied to this one
            public readonly Queue<string> Rewards = new Queue<string>();
            public readonly List<JObj> Mails = new List<JObj>();
        }

        class Comment { public long From, To; public int Type; public string Text; public DateTime Time; }

        class Show
        {
            public int Id;
            public long Owner;
            public string Title = "", Content = "";
            public readonly Dictionary<string, string> Dress = new Dictionary<string, string>();
            public readonly int[] Sums = new int[5];
            public readonly HashSet<long> Scored = new HashSet<long>(), Likes = new HashSet<long>();
            public readonly List<ShowComment> Comments = new List<ShowComment>();
        }

        class ShowComment { public int Id; public long User; public string Text; public DateTime Time; }

        static readonly string[] DressKeys = { "head", "headwear", "eyes", "mouth", "clothes", "skirt", "shoes", "wing" };

        readonly object gate = new object();
        readonly Dictionary<long, User> users = new Dictionary<long, User>();
        readonly Dictionary<string, User> bySdk = new Dictionary<string, User>();
        readonly List<Comment> comments = new List<Comment>();
        readonly List<Show> shows = new List<Show>();
        readonly HashSet<string> praised = new HashSet<string>();
        readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>(); // "zone phone" -> code the SMS stand-in sent
        readonly Random random = new Random();
        long nextUserId = 10001;
        int nextShowId = 1, nextShowCommentId = 1;
        DateTime lastStamp = DateTime.MinValue;

        /// <summary>Values the /index/index answer carries (filled by the host).</summary>
        public int HttpPort, PartyPort, SmtpPort;

        /// <summary>Answers one API path; null means the path is unknown.</summary>
        public JObj Handle(string path, Dictionary<string, string> p)
        {
            lock (gate)
            {
                switch (path)
                {
                    case "/index/index": return Config();
                    case "/user/sdk_login": return Login(S(p, "e"));
                    case "/user/login": return Login(S(p, "e") != "" ? S(p, "e") : S(p, "u"));
                    case "/user/load": return Load(Find(L(p, "u")));
                    case "/user/load_back": return LoadBack(S(p, "u"), S(p, "e"));
                    case "/user/rand": return RandomGarden(L(p, "i"));
                    case "/user/save": return SaveUser(p);
                    case "/user/nickname": return Nickname(L(p, "u"), S(p, "n"));
                    case "/user/phone": return Phone(L(p, "u"), S(p, "p"), S(p, "z"), S(p, "c"));
                    case "/sms/code": smsCodes[S(p, "z") + " " + S(p, "p").Trim()] = S(p, "c"); return new JObj();
                    case "/buddy/index": return FriendList(L(p, "u"), u => u.Friends);
                    case "/buddy/blist": return FriendList(L(p, "u"), u => u.Applicants);
                    case "/buddy/apply": return Apply(L(p, "u"), L(p, "b"));
                    case "/buddy/agree": return Agree(L(p, "u"), L(p, "b"));
                    case "/buddy/remove": return RemoveBuddy(L(p, "u"), L(p, "b"));
                    case "/buddy/recommend": return Recommend(L(p, "u"));
                    case "/buddy/like": return Search(L(p, "u"), S(p, "n"));
                    case "/comment/comment": return AddComment(L(p, "u"), L(p, "c"), S(p, "i"), (int)L(p, "t"));
                    case "/comment/index": return GardenComments(L(p, "u"), (int)L(p, "p"), (int)L(p, "t"));
                    case "/comment/find": return PrivateMessages(L(p, "u"), L(p, "c"), (int)L(p, "p"));
                    case "/praise/target": return IsPraised(L(p, "u"), L(p, "t"));
                    case "/praise/click": return Praise(L(p, "u"), L(p, "t"));
                    case "/pay/get_reward": return TakeReward(L(p, "user_id"));
                    case "/pay/wxpay": return Find(L(p, "i")) == null ? JObj.Error(ErrNoUser) : new JObj();
                    case "/show/add": return AddShow(p);
                    case "/show/modify": return ModifyShow(L(p, "u"), (int)L(p, "s"), p);
                    case "/show/delete": return DeleteShow(L(p, "u"), (int)L(p, "s"));
                    case "/show/show": return GetShow(L(p, "u"), (int)L(p, "s"));
                    case "/show/show_list": return ShowList(L(p, "u"), (int)L(p, "s"), (int)L(p, "p"));
                    case "/show/show_list_user": return UserShowList(L(p, "mu"), L(p, "u"), (int)L(p, "p"));
                    case "/show/score": return Score(L(p, "u"), (int)L(p, "s"), p);
                    case "/show/like": return Like(L(p, "u"), (int)L(p, "s"));
                    case "/show/comment": return AddShowComment(L(p, "u"), (int)L(p, "s"), S(p, "c"));
                    case "/show/comment_list": return ShowComments((int)L(p, "s"), (int)L(p, "p"));
                    case "/mail/index": return TakeMails(L(p, "u"));
                    case "/test/put_reward": return PutReward(p);
                    case "/test/put_mail": return PutMail(p);
                }
                return null;
            }
        }

        static string S(Dictionary<string, string> p, string key)
        {
            return p.TryGetValue(key, out var v) && v != null ? v : "";
        }

        static long L(Dictionary<string, string> p, string key)
        {
            return long.TryParse(S(p, key).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
        }

        static string Time(DateTime t) { return t.ToString(TimeFormat, CultureInfo.InvariantCulture); }

        User Find(long id)
        {
            users.TryGetValue(id, out var u);
            return u;
        }

        /// <summary>Stamps for stored entries: now, but never the same second as the previous one, since the
        /// client tells comments and messages apart by their time.</summary>
        DateTime Stamp()
        {
            var now = DateTime.Now;
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            lastStamp = now > lastStamp ? now : lastStamp.AddSeconds(1);
            return lastStamp;
        }

        JObj Config()
        {
            var list = new List<object>();
            void Add(string k, string v) { list.Add(new JObj { { "key", k }, { "val", v } }); }
            string root = "http://127.0.0.1:" + HttpPort;
            Add("sfs_ip", "127.0.0.1");
            Add("sfs_port", PartyPort.ToString(CultureInfo.InvariantCulture));
            Add("announce_url", root + "/announce.xml");
            Add("bundle_url", root + "/bundles");
            Add("mail_url", "127.0.0.1:" + SmtpPort);
            Add("pack_type", "0");
            Add("ios_alipay", "0");
            return new JObj { { "l", list } };
        }

        // ---- accounts and saves ----

        JObj Login(string sdkId)
        {
            if (sdkId == "") return JObj.Error(ErrBadParam);
            if (!bySdk.TryGetValue(sdkId, out var u))
            {
                u = new User { Id = nextUserId++ };
                u.Code = NewCode();
                users[u.Id] = u;
                bySdk[sdkId] = u;
            }
            u.LastSeen = DateTime.Now;
            return new JObj { { "i", u.Id.ToString(CultureInfo.InvariantCulture) }, { "o", u.Code }, { "p", u.Praise }, { "b", MaxFriends } };
        }

        string NewCode()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            while (true)
            {
                var c = new string(Enumerable.Range(0, 8).Select(_ => chars[random.Next(chars.Length)]).ToArray());
                if (!users.Values.Any(x => x.Code == c)) return c;
            }
        }

        static JObj Load(User u)
        {
            if (u == null || u.Save == null) return JObj.Error(ErrNoSave);
            return new JObj { { "l", u.Save }, { "p", u.Praise }, { "i", u.Id.ToString(CultureInfo.InvariantCulture) } };
        }

        /// <summary>Restore by the ID the game shows the player (the sdk_login "o"), or by serial number; the SDK
        /// account that asked is tied to the restored account from then on.</summary>
        JObj LoadBack(string code, string sdkId)
        {
            code = code.Trim();
            var u = users.Values.FirstOrDefault(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase));
            if (u == null && long.TryParse(code, out var id)) u = Find(id);
            if (u == null) return JObj.Error(ErrNoUser);
            if (u.Save == null) return JObj.Error(ErrNoSave);
            if (sdkId != "") bySdk[sdkId] = u;
            return Load(u);
        }

        JObj RandomGarden(long me)
        {
            var others = users.Values.Where(x => x.Id != me && x.Save != null).ToList();
            if (others.Count == 0) return JObj.Error(ErrNoSave);
            return Load(others[random.Next(others.Count)]);
        }

        /// <summary>Keeps the save; an unknown serial (a client whose save outlived an earlier run) gets an account.</summary>
        JObj SaveUser(Dictionary<string, string> p)
        {
            long id = L(p, "u");
            if (id <= 0) return JObj.Error(ErrNoUser);
            var u = Find(id);
            if (u == null)
            {
                u = users[id] = new User { Id = id, Code = NewCode() };
                nextUserId = Math.Max(nextUserId, id + 1);
            }
            u.Save = S(p, "l");
            u.Version = (int)L(p, "v");
            if (S(p, "n") != "") u.Nick = S(p, "n");
            u.LastSeen = DateTime.Now;
            return new JObj();
        }

        JObj Nickname(long me, string nick)
        {
            var u = Find(me);
            if (u == null) return JObj.Error(ErrNoUser);
            nick = nick.Trim();
            if (nick == "") return JObj.Error(ErrBadParam);
            if (SensitiveWords.Any(w => nick.Contains(w))) return JObj.Error(ErrDenied);
            if (users.Values.Any(x => x != u && x.Nick == nick)) return JObj.Error(ErrNickTaken);
            u.Nick = nick;
            return new JObj();
        }

        /// <summary>The game's sensitive-word list, split on CRLF and matched by Contains as StringFilter does.</summary>
        static readonly string[] SensitiveWords = LoadWords();

        static string[] LoadWords()
        {
            string dir = GameServerHost.DefaultBundleDir();
            string file = dir == null ? null : System.IO.Path.Combine(dir, "..", "..", "XML", "SensitiveWord.txt");
            return file != null && System.IO.File.Exists(file) ? System.IO.File.ReadAllText(file).Split("\r\n") : new string[0];
        }

        /// <summary>Binds the phone to the account once the code matches the one the SMS stand-in sent for it (/sms/code).
        /// A phone already bound to another account that has a save answers that save (the client offers to switch to it).</summary>
        JObj Phone(long me, string phone, string zone, string code)
        {
            var u = Find(me);
            if (u == null) return JObj.Error(ErrNoUser);
            phone = phone.Trim();
            if (phone == "") return JObj.Error(ErrBadParam);
            if (!smsCodes.TryGetValue(zone + " " + phone, out var sent) || sent != code.Trim()) return JObj.Error(ErrDenied);
            smsCodes.Remove(zone + " " + phone);
            var owner = users.Values.FirstOrDefault(x => x != u && x.Mobile == phone);
            if (owner != null && owner.Save != null)
                return new JObj { { "mobile", phone }, { "l", owner.Save }, { "p", owner.Praise } };
            if (owner != null) owner.Mobile = "";
            u.Mobile = phone;
            return new JObj { { "mobile", phone } };
        }

        // ---- friends ----

        static JObj FriendItem(User u)
        {
            return new JObj { { "i", u.Id.ToString(CultureInfo.InvariantCulture) }, { "n", u.Nick }, { "p", u.Praise }, { "r", 0 }, { "t", Time(u.LastSeen) } };
        }

        JObj Users(IEnumerable<long> ids)
        {
            return new JObj { { "l", ids.Select(Find).Where(x => x != null).Select(FriendItem).ToList() } };
        }

        JObj FriendList(long me, Func<User, IEnumerable<long>> pick)
        {
            var u = Find(me);
            if (u == null) return new JObj { { "l", new List<object>() } };
            u.LastSeen = DateTime.Now;
            return Users(pick(u).ToList());
        }

        JObj Apply(long me, long target)
        {
            User u = Find(me), t = Find(target);
            if (u == null || t == null) return JObj.Error(ErrNoUser);
            if (u == t) return JObj.Error(ErrBadParam);
            if (u.Friends.Contains(t.Id)) return new JObj();
            if (u.Friends.Count >= MaxFriends) return JObj.Error(ErrFullSelf);
            if (t.Friends.Count >= MaxFriends) return JObj.Error(ErrFullOther);
            if (!t.Applicants.Contains(u.Id)) t.Applicants.Add(u.Id);
            return new JObj();
        }

        JObj Agree(long me, long applicant)
        {
            User u = Find(me), a = Find(applicant);
            if (u == null || a == null) return JObj.Error(ErrNoUser);
            if (u.Friends.Contains(a.Id)) return new JObj();
            if (!u.Applicants.Contains(a.Id)) return JObj.Error(ErrNotFound);
            if (u.Friends.Count >= MaxFriends) return JObj.Error(ErrFullSelf);
            if (a.Friends.Count >= MaxFriends) return JObj.Error(ErrFullOther);
            u.Applicants.Remove(a.Id);
            a.Applicants.Remove(u.Id);
            u.Friends.Add(a.Id);
            a.Friends.Add(u.Id);
            return new JObj();
        }

        /// <summary>Used by the client to refuse an application; also ends a friendship.</summary>
        JObj RemoveBuddy(long me, long other)
        {
            User u = Find(me), o = Find(other);
            if (u == null) return JObj.Error(ErrNoUser);
            u.Friends.Remove(other);
            u.Applicants.Remove(other);
            if (o != null)
            {
                o.Friends.Remove(me);
                o.Applicants.Remove(me);
            }
            return new JObj();
        }

        JObj Recommend(long me)
        {
            var u = Find(me);
            var ids = users.Values.Where(x => x.Id != me && (u == null || !u.Friends.Contains(x.Id)))
                .OrderByDescending(x => x.LastSeen).Take(10).Select(x => x.Id);
            return Users(ids.ToList());
        }

        JObj Search(long me, string text)
        {
            text = text.Trim();
            var ids = users.Values.Where(x => x.Id != me && text != "" && x.Nick.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .Take(20).Select(x => x.Id);
            return Users(ids.ToList());
        }

        // ---- garden comments and private messages ----

        JObj AddComment(long target, long from, string text, int type)
        {
            if (Find(target) == null || Find(from) == null) return JObj.Error(ErrNoUser);
            if (text.Trim() == "") return JObj.Error(ErrBadParam);
            comments.Add(new Comment { From = from, To = target, Type = type, Text = text, Time = Stamp() });
            return new JObj();
        }

        static IEnumerable<T> Page<T>(IEnumerable<T> items, int page, int size)
        {
            return items.Skip(Math.Max(page, 0) * size).Take(size);
        }

        string NickOf(long id) { return Find(id)?.Nick ?? ""; }

        /// <summary>A garden's guest book, newest first, pages of 20 from page 0.</summary>
        JObj GardenComments(long owner, int page, int type)
        {
            var list = Page(comments.Where(c => c.To == owner && c.Type == type).OrderByDescending(c => c.Time), page, CommentPage)
                .Select(c => new JObj { { "s", c.From.ToString(CultureInfo.InvariantCulture) }, { "n", NickOf(c.From) }, { "c", c.Text }, { "t", Time(c.Time) } });
            return new JObj { { "l", list.ToList() } };
        }

        /// <summary>Both directions of a private conversation, newest first, pages of 20 from page 0.</summary>
        JObj PrivateMessages(long me, long other, int page)
        {
            var list = Page(comments.Where(c => c.Type == 1 && ((c.From == me && c.To == other) || (c.From == other && c.To == me)))
                    .OrderByDescending(c => c.Time), page, CommentPage)
                .Select(c => new JObj { { "u", c.To.ToString(CultureInfo.InvariantCulture) }, { "s", c.From.ToString(CultureInfo.InvariantCulture) },
                    { "n", NickOf(c.From) }, { "c", c.Text }, { "t", Time(c.Time) } });
            return new JObj { { "l", list.ToList() } };
        }

        // ---- praise ----

        static string PraiseKey(long me, long target) { return me + ">" + target + "@" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture); }

        /// <summary>"i" is 1 when this player already praised the target today.</summary>
        JObj IsPraised(long me, long target)
        {
            var t = Find(target);
            return new JObj { { "i", praised.Contains(PraiseKey(me, target)) ? 1 : 0 }, { "p", t?.Praise ?? 0 } };
        }

        /// <summary>One praise per player and target a day; each counts on the target's praise.</summary>
        JObj Praise(long me, long target)
        {
            var t = Find(target);
            if (t == null || Find(me) == null) return JObj.Error(ErrNoUser);
            if (!praised.Add(PraiseKey(me, target))) return JObj.Error(ErrAlready);
            t.Praise++;
            return new JObj { { "p", t.Praise } };
        }

        // ---- rewards ----

        /// <summary>Hands out one queued reward ("type,value"), once.</summary>
        JObj TakeReward(long me)
        {
            var u = Find(me);
            if (u == null || u.Rewards.Count == 0) return new JObj();
            return new JObj { { "reward", u.Rewards.Dequeue() } };
        }

        /// <summary>Test hook: queues a reward for uid, given as reward=type,value or type (default pack) + value.</summary>
        JObj PutReward(Dictionary<string, string> p)
        {
            var u = Find(L(p, "uid"));
            if (u == null) return JObj.Error(ErrNoUser);
            string reward = S(p, "reward");
            if (reward == "") reward = (S(p, "type") != "" ? S(p, "type") : "pack") + "," + S(p, "value");
            if (reward.IndexOf(',') < 0) return JObj.Error(ErrBadParam);
            u.Rewards.Enqueue(reward);
            return new JObj();
        }

        /// <summary>The player's mail (title, coin, diamond, end_time), each handed out once.</summary>
        JObj TakeMails(long me)
        {
            var u = Find(me);
            if (u == null) return JObj.Error(ErrNoUser);
            var list = u.Mails.ToList();
            u.Mails.Clear();
            return new JObj { { "l", list } };
        }

        /// <summary>Test hook: puts a mail for uid with title, coin and diamond, ending a week from now.</summary>
        JObj PutMail(Dictionary<string, string> p)
        {
            var u = Find(L(p, "uid"));
            if (u == null) return JObj.Error(ErrNoUser);
            u.Mails.Add(new JObj { { "title", S(p, "title") }, { "coin", (int)L(p, "coin") }, { "diamond", (int)L(p, "diamond") },
                { "end_time", Time(DateTime.Now.AddDays(7)) } });
            return new JObj();
        }

        // ---- dress shows ----

        JObj ShowItem(Show s, long viewer)
        {
            int n = s.Scored.Count;
            var o = new JObj { { "id", s.Id }, { "user_id", s.Owner.ToString(CultureInfo.InvariantCulture) }, { "nickname", NickOf(s.Owner) },
                { "title", s.Title }, { "content", s.Content } };
            for (int i = 0; i < 5; i++) o.Add("score" + (i + 1), s.Sums[i]);
            o.Add("score_total", s.Sums.Sum());
            o.Add("num_scored", n);
            for (int i = 0; i < 5; i++) o.Add("sa" + (i + 1), Average(s, i));
            o.Add("sat", Total(s));
            o.Add("likes", s.Likes.Count);
            o.Add("comments", s.Comments.Count);
            o.Add("liked", s.Likes.Contains(viewer) ? 1 : 0);
            foreach (var k in DressKeys) o.Add(k, s.Dress.TryGetValue(k, out var v) ? v : "");
            return o;
        }

        static double Average(Show s, int i) { return s.Scored.Count == 0 ? 0.0 : Math.Round((double)s.Sums[i] / s.Scored.Count, 2); }
        static double Total(Show s) { return s.Scored.Count == 0 ? 0.0 : Math.Round((double)s.Sums.Sum() / (5 * s.Scored.Count), 2); }

        Show FindShow(int id) { return shows.FirstOrDefault(x => x.Id == id); }

        JObj AddShow(Dictionary<string, string> p)
        {
            var u = Find(L(p, "user_id"));
            if (u == null) return JObj.Error(ErrNoUser);
            var s = new Show { Id = nextShowId++, Owner = u.Id, Title = S(p, "title"), Content = S(p, "content") };
            foreach (var k in DressKeys) s.Dress[k] = S(p, k);
            shows.Add(s);
            return new JObj { { "id", s.Id } };
        }

        JObj ModifyShow(long me, int id, Dictionary<string, string> p)
        {
            var s = FindShow(id);
            if (s == null) return JObj.Error(ErrNotFound);
            if (s.Owner != me) return JObj.Error(ErrDenied);
            if (p.ContainsKey("tl")) s.Title = S(p, "tl");
            if (p.ContainsKey("ct")) s.Content = S(p, "ct");
            return new JObj();
        }

        JObj DeleteShow(long me, int id)
        {
            var s = FindShow(id);
            if (s == null) return JObj.Error(ErrNotFound);
            if (s.Owner != me) return JObj.Error(ErrDenied);
            shows.Remove(s);
            return new JObj();
        }

        JObj GetShow(long viewer, int id)
        {
            var s = FindShow(id);
            return s == null ? JObj.Error(ErrNotFound) : ShowItem(s, viewer);
        }

        /// <summary>Pages of 10 from page 1. Sort 0 = total average, 1..5 = that category's average, 6 = the
        /// viewer's own; ties go newest first.</summary>
        JObj ShowList(long viewer, int sort, int page)
        {
            IEnumerable<Show> list = shows;
            if (sort == 6) list = list.Where(x => x.Owner == viewer);
            if (sort >= 1 && sort <= 5) list = list.OrderByDescending(x => Average(x, sort - 1)).ThenByDescending(x => x.Id);
            else if (sort == 0) list = list.OrderByDescending(Total).ThenByDescending(x => x.Id);
            else list = list.OrderByDescending(x => x.Id);
            return new JObj { { "list", Page(list, page - 1, ShowPage).Select(x => ShowItem(x, viewer)).ToList() } };
        }

        JObj UserShowList(long viewer, long owner, int page)
        {
            var list = shows.Where(x => x.Owner == owner).OrderByDescending(x => x.Id);
            return new JObj { { "list", Page(list, page - 1, ShowPage).Select(x => ShowItem(x, viewer)).ToList() } };
        }

        /// <summary>One score per player and show; a second one fails (the client says "already rated").</summary>
        JObj Score(long me, int id, Dictionary<string, string> p)
        {
            var s = FindShow(id);
            if (s == null) return JObj.Error(ErrNotFound);
            if (Find(me) == null) return JObj.Error(ErrNoUser);
            if (!s.Scored.Add(me)) return JObj.Error(ErrAlready);
            for (int i = 0; i < 5; i++) s.Sums[i] += (int)L(p, "s" + (i + 1));
            return new JObj();
        }

        /// <summary>The same call likes and unlikes.</summary>
        JObj Like(long me, int id)
        {
            var s = FindShow(id);
            if (s == null) return JObj.Error(ErrNotFound);
            if (Find(me) == null) return JObj.Error(ErrNoUser);
            if (!s.Likes.Remove(me)) s.Likes.Add(me);
            return new JObj { { "liked", s.Likes.Contains(me) ? 1 : 0 }, { "likes", s.Likes.Count } };
        }

        JObj AddShowComment(long me, int id, string text)
        {
            var s = FindShow(id);
            if (s == null) return JObj.Error(ErrNotFound);
            if (Find(me) == null) return JObj.Error(ErrNoUser);
            if (text.Trim() == "") return JObj.Error(ErrBadParam);
            s.Comments.Add(new ShowComment { Id = nextShowCommentId++, User = me, Text = text, Time = Stamp() });
            return new JObj();
        }

        /// <summary>A show's comments, oldest first (the client appends new ones at the end), pages of 20 from 1.</summary>
        JObj ShowComments(int id, int page)
        {
            var s = FindShow(id);
            var list = s == null ? new List<object>() : Page(s.Comments, Math.Max(page, 1) - 1, CommentPage)
                .Select(c => (object)new JObj { { "id", c.Id }, { "user_id", c.User.ToString(CultureInfo.InvariantCulture) },
                    { "show_id", s.Id.ToString(CultureInfo.InvariantCulture) }, { "nickname", NickOf(c.User) }, { "content", c.Text },
                    { "create_time", Time(c.Time) } }).ToList();
            return new JObj { { "list", list } };
        }
    }
}
