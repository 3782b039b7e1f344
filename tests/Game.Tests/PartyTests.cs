/*
 * Runs the party feature end to end against the local party server. The game under test is one
 * member, and each Guest is another SmartFox client logged in as a fresh user id created through
 * the API. Guests send extension requests built from numeric command codes and short keys, and
 * they record every reply. Their events are only processed inside Guest.Until, which pumps them on
 * each poll of game.Until, so both sides progress in the same loop. The static guest list lets
 * Dispose close every connection after each test. Tests that stop the party server always restart
 * it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Xunit;

namespace Game.Tests
{
    /// <summary>Parties (issue 9, jobs 24-29) over the SmartFox client stand-in and the party server stand-in. The other
    /// party member is a plain client of the stand-in library (Guest) logged in as another user id.</summary>
    public class PartyTests : IDisposable
    {
        /// <summary>
        /// Static so the static helpers can create guests. Dispose empties it after every test.
        /// </summary>
        static readonly List<Guest> guests = new List<Guest>();

        /// <summary>Drops the game's and the guests' party connections, so no test leaves a member behind.</summary>
        public void Dispose()
        {
            // Resets the game's own party connection so the next boot starts without a member left
            // in a room.
            Session.connection.Reset();
            foreach (var g in guests) g.Sfs.Disconnect();
            guests.Clear();
        }

        /// <summary>A second party member: the SmartFox client stand-in, pumped while the game steps.</summary>
        sealed class Guest
        {
            public readonly SmartFox Sfs = new SmartFox(true);
            /// <summary>
            /// Each extension response in arrival order, as the numeric command parsed from "cmd"
            /// plus its params. Last and LastInfo read from the end of this list.
            /// </summary>
            public readonly List<(int Cmd, ISFSObject P)> Got = new List<(int, ISFSObject)>();
            public readonly long UserId;
            public string LoginError;

            /// <summary>
            /// The listeners are registered before Connect. A successful connection immediately
            /// sends the login (the user id as the name, an empty password, zone "Garden"). A
            /// refused login keeps its message for Enter's assertion.
            /// </summary>
            public Guest(long userId)
            {
                UserId = userId;
                guests.Add(this);
                Sfs.AddEventListener(SFSEvent.CONNECTION, e => Sfs.Send(new LoginRequest(userId.ToString(), "", "Garden")));
                Sfs.AddEventListener(SFSEvent.LOGIN_ERROR, e => LoginError = (string)e.Params["errorMessage"]);
                Sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => Got.Add((int.Parse((string)e.Params["cmd"]), (ISFSObject)e.Params["params"])));
                Sfs.Connect("127.0.0.1", GameServerHost.PartyPort);
            }

            /// <summary>
            /// -1 until the login is accepted, which is why callers wait for Id &gt; 0.
            /// </summary>
            public int Id => Sfs.MySelf != null ? Sfs.MySelf.Id : -1;

            /// <summary>
            /// Wraps the fields as {da: [{c: command, ...}]} and sends them as extension "0". For
            /// example, Send(1, di = 5) sends {da: [{c: 1, di: 5}]}.
            /// </summary>
            public void Send(int command, Action<ISFSObject> fill)
            {
                ISFSObject o = new SFSObject(), wrap = new SFSObject();
                o.PutInt("c", command);
                fill(o);
                ISFSArray da = new SFSArray();
                da.AddSFSObject(o);
                wrap.PutSFSArray("da", da);
                Sfs.Send(new ExtensionRequest("0", wrap));
            }

            /// <summary>In-room info (InfoID, keys as InfoLabel codes) to the room, or to one user.</summary>
            public void Info(int roomId, int infoId, Action<ISFSObject> fill, int to = -1)
            {
                // Command 3 carries the payload `d`, tagged with info id "i" and the sender's id
                // "0", to room "ri". With "tu" left at -1 it goes to the whole room, and otherwise
                // only to that user.
                ISFSObject d = new SFSObject();
                d.PutInt("i", infoId);
                d.PutInt("0", Id);
                fill(d);
                Send(3, o => { o.PutInt("ri", roomId); o.PutInt("tu", to); o.PutSFSObject("d", d); });
            }

            /// <summary>Joins a room and shows itself there as the game does (Instantiate to all).</summary>
            public void Enter(GameSession game, int roomId, string nick)
            {
                // Waits for the login, joins with command 1 and waits for a command-1 reply. Only
                // then does it send info 2, which draws its player: clothes from the current
                // avatar, position "x y z", the nickname under "6", the user id under "8" and the
                // tick time under "9".
                Assert.True(Until(game, () => Id > 0, 30), "guest login: " + LoginError);
                Send(1, o => o.PutInt("di", roomId));
                Assert.True(Until(game, () => Last(1) != null, 30));
                Info(roomId, 2, d =>
                {
                    d.PutIntArray("3", Player.PackClothes(ValsaNor.ConfigHelper.GetManager<DressManager>().currentAvatar));
                    d.PutUtfString("4", "0.00 0.00 0.00");
                    d.PutInt("5", 0);
                    d.PutUtfString("6", nick);
                    d.PutUtfString("8", UserId.ToString());
                    d.PutLong("9", DateTime.Now.Ticks);
                });
            }

            /// <summary>
            /// When nothing matches, the default tuple's P is null, so this returns null.
            /// </summary>
            public ISFSObject Last(int cmd) => Got.LastOrDefault(g => g.Cmd == cmd).P;

            /// <summary>The last ReceiveInfo payload of this InfoID.</summary>
            public ISFSObject LastInfo(int infoId) =>
                Got.Where(g => g.Cmd == 4 && g.P.GetSFSObject("d").GetInt("i") == infoId).Select(g => g.P.GetSFSObject("d")).LastOrDefault();

            /// <summary>
            /// Calls ProcessEvents on every poll. Without it no guest listener would ever run.
            /// </summary>
            public bool Until(GameSession game, Func<bool> done, float seconds = 60) =>
                game.Until(() => { Sfs.ProcessEvents(); return done(); }, seconds);
        }

        /// <summary>A played game at the party level (28) in the garden, its party connection bound to this boot.</summary>
        static GameSession Boot(double diamonds = 1000)
        {
            // A level-28 garden with the given diamonds. Tests count diamonds from this starting
            // balance, such as 1000.
            return GameSession.BootPlayed(28, 100000, diamonds);
        }

        /// <summary>Boots and joins the permanent system room (first row of the party list).</summary>
        static GameSession InParty(double diamonds = 1000)
        {
            // The system room is the first list row, so the unsuffixed PartyItem/joinBtn path hits
            // it. The game is ready once the Party state has spawned its own player.
            var game = Boot(diamonds);
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            game.Run("click PartyItem/joinBtn");
            Assert.True(game.Until(() => game.State == "Party" && PartyBackground.instance != null && PartyBackground.instance.myPlayer != null, 60), game.Tree());
            return game;
        }

        static long NewUser(string nick)
        {
            // The Guid makes the login key unique, so each call creates a new account. The new id
            // is read from the "i" field of the reply.
            var p = new Dictionary<string, string> { ["e"] = "party-" + nick + "-" + Guid.NewGuid().ToString("N") };
            return long.Parse((string)GameServerHost.Api.Handle("/user/sdk_login", p).First(kv => kv.Key == "i").Value);
        }

        static double Diamond => Session.myUserData.diamond;

        /// <summary>Taps the chest of that kind as a player does (its pointer handler, the mouse over it).</summary>
        static PartyChest Tap<T>(GameSession game) where T : PartyChest
        {
            // Collects all chests into a list, takes the first one of type T and clicks it by its
            // scene path.
            var all = new List<PartyChest>();
            PartyBackground.instance.partyChests.MergeTo(all);
            var chest = all.OfType<T>().First();
            game.Run("click " + PlayerHost.Host.PathOf(chest.gameObject));
            return chest;
        }

        /// <summary>The guest puts a chest in the system room next to its player.</summary>
        static void GuestChest(Guest g, int type, int value, int round = 1) => g.Send(4, o =>
        {
            // Command 4 puts a chest with round "r", value "v" and type "t" in room 1 ("di"),
            // owned by "ui" at position "p".
            o.PutInt("r", round); o.PutInt("v", value); o.PutInt("t", type); o.PutInt("di", 1);
            o.PutLong("ui", g.UserId); o.PutUtfString("p", "2.00 -3.00 -0.50");
        });

        /// <summary>The guest asks for a one-hour room owned by the game's player; returns the room id.</summary>
        static int GuestRoom(GameSession game, Guest g, string name, int maxPeople)
        {
            // Command 2 asks for a room named "rn" owned by the game's player, with duration "d" =
            // 1 and at most "m" people. The new id is read from the "i" of the command-3 reply.
            Assert.True(g.Until(game, () => g.Id > 0, 30));
            g.Send(2, o => { o.PutUtfString("rn", name); o.PutLong("ui", Session.myUserId); o.PutInt("d", 1); o.PutInt("m", maxPeople); o.PutInt("cv", 0); });
            Assert.True(g.Until(game, () => g.Last(3) != null, 30));
            return g.Last(3).GetInt("i");
        }

        [Fact]
        public void ListShowsTheRoomsAndJoiningShowsEveryoneInTheRoom()
        {
            // The system room is listed as "Always open". The guest is created before joining so
            // it can log in meanwhile.
            var game = Boot();
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            Assert.Contains("timeTxt \"Always open\"", game.Tree());
            var bob = new Guest(NewUser("Bob"));
            game.Run("click PartyItem/joinBtn");
            Assert.True(game.Until(() => game.State == "Party" && game.Tree().Contains("PartyPanel"), 60), game.Tree());
            bob.Enter(game, 1, "Bob");
            Assert.True(bob.Until(game, () => game.Tree().Contains("nicknameTxt \"Bob\""), 30), game.Tree());
            Assert.Contains("nicknameTxt \"Tester\"", game.Tree());
            // The game answers the newcomer alone with itself.
            Assert.True(bob.Until(game, () => bob.Got.Any(g => g.Cmd == 4 && g.P.GetInt("tu") == bob.Id), 30));
            Assert.Equal("Tester", bob.LastInfo(2).GetUtfString("6"));
            Assert.Equal(Session.myUserId.ToString(), bob.LastInfo(2).GetUtfString("8"));
            // Leaving must reach the guest as command 16 carrying the game's connection user id.
            int me = Session.connection.userId;
            game.Run("click quitBtn");
            Assert.True(bob.Until(game, () => game.State == "Garden" && bob.Last(16)?.GetInt("ui") == me, 30), game.Tree());
        }

        [Fact]
        public void CreatingARoomSpendsItsPriceAndEntersIt()
        {
            var game = Boot();
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            game.Run("click createBtn");
            // Slider value 3 gives a 180-minute room, and 5 people prices it at 8 diamonds, so
            // 1000 drops to 992.
            game.Run("type timeSlider 3");
            game.Run("type peopleSlider 5");
            game.Run("type CreatePartyPanel/inputField Tea time");
            Assert.Contains("priceNumber \"8\"", game.Tree());
            game.Run("click CreatePartyPanel/confirmBtn");
            Assert.Equal(992, Diamond);
            Assert.True(game.UntilText("Your party is ready!", 60), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.Until(() => game.State == "Party" && PartyBackground.instance?.myPlayer != null, 60), game.Tree());
            var room = PartyController.GetInstance().currentItemData;
            Assert.Equal(("Tea time", Session.myUserId, 5, 180), (room.roomName, room.playerId, room.maxPeople, room.maxTime));
            Assert.Equal(room.roomId, MessageManager.GetInstance().roomId);
        }

        [Fact]
        public void MovesChatAndEmojiReachEveryoneInTheRoomIncludingTheSender()
        {
            // Another member's move, chat and emoji must arrive through the same in-room infos the
            // game itself sends.
            var game = InParty();
            var bob = new Guest(NewUser("Bob"));
            bob.Enter(game, 1, "Bob");
            Assert.True(bob.Until(game, () => PartyBackground.instance.GetPlayer(bob.Id) != null), game.Tree());
            // The game reads the tap in FixedUpdate, which not every frame has, so a tap can go unnoticed: a player taps again.
            for (int tap = 0; tap < 3 && bob.LastInfo(1) == null; tap++)
            {
                game.Run("click grass");
                bob.Until(game, () => bob.LastInfo(1) != null, 5);
            }
            Assert.NotNull(bob.LastInfo(1));
            // Info 1 carries the destination as an "x y z" string under "2", and the game's own
            // player must end up within 0.01 of it.
            var dest = Player.ParseVector3(bob.LastInfo(1).GetUtfString("2"));
            Assert.True(game.Until(() => (PartyBackground.instance.myPlayer.transform.position - dest).magnitude < 0.01f, 30));
            bob.Info(1, 1, d => d.PutUtfString("2", "2.00 -3.00 -0.50"));
            var bobPlayer = PartyBackground.instance.GetPlayer(bob.Id).transform;
            Assert.True(bob.Until(game, () => bobPlayer.position == new UnityEngine.Vector3(2, -3, -0.5f), 30), bobPlayer.position.ToString());

            game.Run("type messageContainer/inputField hello");
            game.Run("click sendBtn");
            // Chat is info 0 with the text under "1". The sender sees its own line prefixed "Me:"
            // and another member's line prefixed with that member's nickname in brackets.
            Assert.True(bob.Until(game, () => bob.LastInfo(0)?.GetUtfString("1") == "hello", 30));
            Assert.True(game.UntilText("Me:hello", 30), game.Tree());
            bob.Info(1, 0, d => d.PutUtfString("1", "hi"));
            Assert.True(bob.Until(game, () => game.Tree().Contains("smallMessageContentTxt \"[Bob]:hi\""), 30), game.Tree());
            Assert.Contains("ContentTxt \"hi\"", game.Tree());
            game.Run("click emojBtn");
            game.Run("click cryBtn");
            // Emoji is info 3 with the emoji value under "7".
            Assert.True(bob.Until(game, () => bob.LastInfo(3)?.GetInt("7") == (int)DBAvatar.Emoji.Cry, 30));
            Assert.True(game.UntilText("哭", 30), game.Tree());
        }

        [Fact]
        public void MemberListBefriendsMessagesAndVisitsAMember()
        {
            var game = InParty();
            long bobId = NewUser("Bob");
            // Stores a copy of the game's save, renamed, as the second user's save, so that user
            // has a garden to visit.
            GameSession.Call("/user/save", "u", bobId, "l", SaveManager.mySaveData.GetSaveXml().Replace("Tester", "Bob"), "n", "Bob");
            var bob = new Guest(bobId);
            bob.Enter(game, 1, "Bob");
            Assert.True(bob.Until(game, () => PartyController.GetInstance().GetPlayerDatas().Count == 2));
            game.Run("click memberBtn");
            Assert.Contains("$NicknameTxt \"Bob\"", game.Tree());
            // Row #2 of the member list is the second member.
            game.Run("click RootCommentItem#2/$AddFriendBtn");
            Assert.True(game.UntilText("Friend request sent.", 30), game.Tree());
            Assert.Contains(Session.myUserId.ToString(), GameSession.Call("/buddy/blist", "u", bobId));
            game.Run("click AlertPanel/yesBtn");

            // The server accepts the request on the other user's behalf. The request time is reset
            // before asking for the friend list again, and the test waits until the new friend
            // shows up.
            GameSession.Call("/buddy/agree", "u", bobId, "b", Session.myUserId);
            FriendManager.GetInstance().ResetRequestTime();
            FriendManager.GetInstance().RequestFriendList();
            Assert.True(game.Until(() => FriendManager.GetInstance().IsFriend(bobId), 30));
            game.Run("click PartyMemberPanel/closeBtn");
            game.Run("click memberBtn");
            game.Run("click RootCommentItem#2/$MessageBtn");
            Assert.True(game.UntilText("PrivateMessagePanel", 30), game.Tree());

            game.Run("click memberBtn");
            // Visiting leaves the party, so the guest receives command 16.
            game.Run("click RootCommentItem#2/$VisitBtnAnchor/VisitButton/button");
            Assert.True(game.UntilText("Visit this player's garden?", 30), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.Until(() => game.State == "Visit", 60), game.Tree());
            Assert.Equal(bobId, VisitManager.targetData.userId);
            Assert.True(bob.Until(game, () => bob.Last(16) != null, 30));
        }

        [Fact]
        public void ChestMadeInThePartyCostsItsDiamondsAndReachesTheOthers()
        {
            var game = InParty();
            var bob = new Guest(NewUser("Bob"));
            bob.Enter(game, 1, "Bob");
            game.Run("click chestBtn");
            // A 30-diamond chest with slider value 2 costs the creator 30, leaving 970. The others
            // receive command 8 with its value, round, type and owner under "d".
            game.Run("type ChestCreatePanel/inputField 30");
            game.Run("type ChestCreatePanel/slider 2");
            game.Run("click ChestCreatePanel/confirmBtn");
            Assert.Equal(970, Diamond);
            Assert.True(bob.Until(game, () => bob.Last(8) != null, 30));
            var chest = bob.Last(8).GetSFSObject("d");
            Assert.Equal((30, 2, 1, Session.myUserId), (chest.GetInt("v"), chest.GetInt("r"), chest.GetInt("t"), chest.GetLong("o")));
            Assert.True(game.Until(() => game.Tree().Contains("<PartyLuckyChest>"), 30), game.Tree());
            // Command 7 opens the chest by its id. The reply's "d" is between 1 and 29, so one
            // opener does not get the whole lucky chest here.
            bob.Send(7, o => o.PutLong("i", chest.GetLong("i")));
            Assert.True(bob.Until(game, () => bob.Last(10) != null, 30));
            Assert.InRange(bob.Last(10).GetInt("d"), 1, 29);
        }

        [Fact]
        public void UnclaimedChestOfAnEndedRoomIsRefundedAtTheNextJoin()
        {
            // A 30-diamond chest is left unclaimed in the game's own room and the rooms are ended.
            // Joining again then reports the refund and adds the 30 back.
            var game = Boot();
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            game.Run("click createBtn");
            game.Run("type CreatePartyPanel/inputField Tea time");
            game.Run("click CreatePartyPanel/confirmBtn");
            Assert.True(game.UntilText("Your party is ready!", 60), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.Until(() => game.State == "Party" && PartyBackground.instance?.myPlayer != null, 60), game.Tree());
            game.Run("click chestBtn");
            game.Run("type ChestCreatePanel/inputField 30");
            game.Run("click ChestCreatePanel/confirmBtn");
            double left = Diamond;
            PartyServer.EndRooms();
            game.Run("click quitBtn");
            Assert.True(game.Until(() => game.State == "Garden", 30));
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            game.Run("click PartyItem/joinBtn");
            Assert.True(game.UntilText("returned", 60), game.Tree());
            Assert.Equal(left + 30, Diamond);
        }

        [Fact]
        public void OpeningEachKindOfChestCreditsTheDiamondsItGives()
        {
            // The room already holds one system chest, so three guest chests bring the count to 4.
            // Types 1, 2 and 3 are the lucky, number and color chests, as the taps below show.
            var game = InParty();
            var bob = new Guest(NewUser("Bob"));
            bob.Enter(game, 1, "Bob");
            GuestChest(bob, 1, 20);
            GuestChest(bob, 2, 25);
            GuestChest(bob, 3, 30);
            Assert.True(bob.Until(game, () => PartyBackground.instance.partyChests.Count == 4, 30), game.Tree());

            double before = Diamond;
            Tap<PartyLuckyChest>(game);
            Assert.True(game.Until(() => Diamond == before + 20, 30));
            Assert.Contains("awardTxt \"x20\"", game.Tree());
            game.Run("click ChestAwardPanel/confirmBtn");

            Tap<PartyNumberChest>(game);
            // Guessing 5 opens the number chest. The balances add up cumulatively: +20, then +25 =
            // 45, then +30 = 75.
            game.Run("type ChestGuessPanel/inputField 5");
            game.Run("click ChestGuessPanel/confirmBtn");
            Assert.True(game.Until(() => Diamond == before + 45, 30));
            game.Run("click ChestAwardPanel/confirmBtn");

            var color = (PartyColorChest)Tap<PartyColorChest>(game);
            // The right color guess is the localized color name of the flower in the chest's info.
            game.Run("type ChestGuessPanel/inputField " + ValsaNor.Language.GetStr("FlowerColor", "Flower" + color.data.info));
            game.Run("click ChestGuessPanel/confirmBtn");
            Assert.True(game.Until(() => Diamond == before + 75, 30));
            game.Run("click ChestAwardPanel/confirmBtn");
            Assert.Equal(1, PartyBackground.instance.partyChests.Count);

            // Only the system chest is left. Its first open pays something, and a second tap is
            // refused because it is not open yet.
            Tap<PartySystemChest>(game);
            Assert.True(game.Until(() => Diamond > before + 75 && game.Tree().Contains("<PartyChestMessageFollowHUD>"), 30), game.Tree());
            game.Run("click ChestAwardPanel/confirmBtn");
            Tap<PartySystemChest>(game);
            Assert.True(game.UntilText("This chest is not open yet.", 30), game.Tree());
        }

        [Fact]
        public void WrongGuessesUseUpThreeChancesThenTheChestIsShut()
        {
            var game = InParty();
            var bob = new Guest(NewUser("Bob"));
            bob.Enter(game, 1, "Bob");
            GuestChest(bob, 2, 25);
            Assert.True(bob.Until(game, () => PartyBackground.instance.partyChests.Count == 2, 30));
            // 4 is always wrong here. Each miss reports the tries left (2, 1, 0), the guess panel
            // closes after the third, and a later tap is refused with no diamonds paid.
            Tap<PartyNumberChest>(game);
            foreach (int left in new[] { 2, 1, 0 })
            {
                game.Run("type ChestGuessPanel/inputField 4");
                game.Run("click ChestGuessPanel/confirmBtn");
                Assert.True(game.UntilText("Wrong! " + left + " tries left.", 30), game.Tree());
                game.Run("click AlertPanel/yesBtn");
            }
            Assert.DoesNotContain("ChestGuessPanel", game.Tree());
            Tap<PartyNumberChest>(game);
            Assert.True(game.UntilText("You have no tries left.", 30), game.Tree());
            Assert.Equal(1000, Diamond);
        }

        [Fact]
        public void AChestAlreadyEmptiedIsSoldOut()
        {
            var game = InParty();
            var bob = new Guest(NewUser("Bob"));
            bob.Enter(game, 1, "Bob");
            GuestChest(bob, 1, 20);
            Assert.True(bob.Until(game, () => bob.Last(8) != null, 30));
            // The other member opens the 20-diamond lucky chest first and takes all 20, so the
            // game's tap finds it empty.
            bob.Send(7, o => o.PutLong("i", bob.Last(8).GetSFSObject("d").GetLong("i")));
            Assert.True(bob.Until(game, () => bob.Last(10)?.GetInt("d") == 20, 30));
            Tap<PartyLuckyChest>(game);
            Assert.True(game.UntilText("This chest is empty.", 30), game.Tree());
            Assert.Equal(1000, Diamond);
        }

        [Fact]
        public void RoomRequestIsRefusedForABlankOrLongNameOrTooFewDiamonds()
        {
            var game = Boot(diamonds: 5);
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            game.Run("click createBtn");
            // The input is typed as a blank (a space), the 25-letter name is rejected as too long,
            // and with only 5 diamonds a 5-person room is marked and refused as too dear. Nothing
            // is spent and the game stays in the garden.
            game.Run("type CreatePartyPanel/inputField  ");
            game.Run("click CreatePartyPanel/confirmBtn");
            Assert.True(game.UntilText("Please enter a room name.", 30), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            game.Run("type CreatePartyPanel/inputField abcdefghijklmnopqrstuvwxy");
            game.Run("click CreatePartyPanel/confirmBtn");
            Assert.True(game.UntilText(ValsaNor.Language.GetStr("UI", "AA_TooLong"), 30));
            game.Run("click AlertPanel/yesBtn");
            game.Run("type CreatePartyPanel/inputField Tea time");
            game.Run("type peopleSlider 5");
            Assert.Contains("confirmTxt \"Not enough diamonds\"", game.Tree());
            game.Run("click CreatePartyPanel/confirmBtn");
            Assert.True(game.UntilText(ValsaNor.Language.GetStr("Common", "ShortDiamond"), 30), game.Tree());
            game.Wait(1);
            Assert.Equal(5, Diamond);
            Assert.Equal("Garden", game.State);
        }

        [Fact]
        public void ChestAmountIsCappedAtTheBalanceAndBelowTwentyIsRefused()
        {
            var game = InParty(diamonds: 100);
            game.Run("click chestBtn");
            // An amount above the balance is capped to it (500 becomes 100). 19 is refused for
            // being below 20, and no diamonds are spent.
            game.Run("type ChestCreatePanel/inputField 500");
            Assert.Contains("inputField [input \"100\"]", game.Tree());
            game.Run("type ChestCreatePanel/inputField 19");
            game.Run("click ChestCreatePanel/confirmBtn");
            Assert.True(game.UntilText("Put in more diamonds.", 30), game.Tree());
            Assert.Equal(100, Diamond);
        }

        [Fact]
        public void AJoinRefusedForARoomThatFilledAlertsThenTheListMarksItFullAndMineShowsOnlyOwnRooms()
        {
            var game = Boot();
            var bob = new Guest(NewUser("Bob"));
            // A one-person room owned by the game's player. The test finds its row index so it can
            // click that row.
            int room = GuestRoom(game, bob, "Mine", 1);
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            Assert.DoesNotContain("Loading...", game.Tree());
            int row = game.Tree().Split("PartyItem").Skip(1).ToList().FindIndex(r => r.Contains("idTxt \"" + room + "\""));
            // The guest fills the room before the game clicks to join. Rows after the first are
            // addressed as PartyItem#n with n = row + 1.
            bob.Send(1, o => o.PutInt("di", room));
            Assert.True(bob.Until(game, () => bob.Last(1) != null, 30));
            game.Run("click PartyItem" + (row > 0 ? "#" + (row + 1) : "") + "/joinBtn");
            Assert.True(game.UntilText("Could not join the party.", 30), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.Until(() => game.State == "Garden" && Garden.instance != null, 30), game.Tree());
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            string full = game.Tree().Split("PartyItem").First(r => r.Contains("idTxt \"" + room + "\""));
            Assert.Contains("peopleTxt \"Full\"", full);
            Assert.Contains("joinBtn [button, disabled]", full);
            // The own-rooms toggle hides the system room but keeps this room, since the game's
            // player owns it.
            game.Run("click selfToggle");
            Assert.True(game.Until(() => !game.Tree().Contains("Garden Plaza"), 30), game.Tree());
            Assert.Contains("idTxt \"" + room + "\"", game.Tree());
        }

        [Fact]
        public void AnOpenRoomAboutToEndIsListedAsOpenAndEnding()
        {
            var game = Boot();
            int room = GuestRoom(game, new Guest(NewUser("Bob")), "Late", 5);
            // After EndRooms(30), the listed row is marked as ending while still open.
            PartyServer.EndRooms(30);
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            string row = game.Tree().Split("PartyItem").First(r => r.Contains("idTxt \"" + room + "\""));
            Assert.Contains("statusTxt \"Ending\"", row);
            Assert.Contains("peopleTxt \"Open\"", row);
        }

        [Fact]
        public void ChatAndEmojiFromAMemberNotYetShownLeaveThePartyRunning()
        {
            // The guest joins but never sends info 2, so it has no player. Its chat and emoji must
            // still show without stopping the game's own chat.
            var game = InParty();
            var bob = new Guest(NewUser("Bob"));
            Assert.True(bob.Until(game, () => bob.Id > 0, 30));
            bob.Send(1, o => o.PutInt("di", 1));
            Assert.True(bob.Until(game, () => bob.Last(1) != null, 30));
            bob.Info(1, 0, d => d.PutUtfString("1", "hi"));
            Assert.True(bob.Until(game, () => game.Tree().Contains(":hi\""), 30), game.Tree());
            bob.Info(1, 3, d => d.PutInt("7", (int)DBAvatar.Emoji.Cry));
            Assert.True(bob.Until(game, () => game.Tree().Contains("smallMessageContentIcon [sprite Cry]"), 30), game.Tree());
            game.Run("type messageContainer/inputField hello");
            game.Run("click sendBtn");
            Assert.True(game.UntilText("Me:hello", 30), game.Tree());
        }

        [Fact]
        public void LostPartyConnectionAlertsAndReturnsToTheGarden()
        {
            // Stopping the server mid-party must alert and return to the garden. The finally block
            // restarts it so later tests still have a server.
            var game = InParty();
            try
            {
                PartyServer.Stop();
                Assert.True(game.UntilText("Could not join the party.", 30), game.Tree());
                game.Run("click AlertPanel/yesBtn");
                Assert.True(game.Until(() => game.State == "Garden" && Garden.instance != null, 30), game.Tree());
            }
            finally { PartyServer.Start(GameServerHost.PartyPort); }
        }

        [Fact]
        public void PartyServerDownAtJoinAlertsAndReturnsToTheGarden()
        {
            var game = Boot();
            game.Run("click partyBtn");
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
            try
            {
                // The short wait lets the stop take effect before the join is attempted.
                PartyServer.Stop();
                game.Wait(0.5f);
                game.Run("click PartyItem/joinBtn");
                Assert.True(game.UntilText("Could not join the party.", 60), game.Tree());
                game.Run("click AlertPanel/yesBtn");
                Assert.True(game.Until(() => game.State == "Garden" && Garden.instance != null, 30), game.Tree());
            }
            finally { PartyServer.Start(GameServerHost.PartyPort); }
        }

        [Fact]
        public void RefusedLoginIsTriedAgainUntilTheUserIdIsFree()
        {
            var game = Boot();
            // A guest logged in under the game's own user id makes the game's login fail. Each
            // failure arrives as a ConnectError message, and the list stays hidden until the twin
            // disconnects and a retry succeeds.
            var twin = new Guest(Session.myUserId);
            Assert.True(twin.Until(game, () => twin.Id > 0, 30));
            int refused = 0;
            MessageManager.GetInstance().MessageGot.AddListener((cmd, msg) => refused += cmd == CommandReceive.ConnectError ? 1 : 0);
            game.Run("click partyBtn");
            Assert.True(game.Until(() => refused > 0, 60));
            Assert.DoesNotContain("Garden Plaza", game.Tree());
            twin.Sfs.Disconnect();
            Assert.True(game.UntilText("Garden Plaza", 60), game.Tree());
        }
    }
}
