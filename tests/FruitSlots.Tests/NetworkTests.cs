/*
 * Drives GameClient, as the game's scene and main FSM use it, against a GameServer on loopback, a
 * raw TcpClient and a forwarding relay, and also tests the request collection on its own. Each
 * test first builds a TestHost, which resets the static frame loop and model. The test then either
 * retargets the configured local TCP port with ServerPort and loads the scene, or creates a Client
 * for a given port. Requests go out through GameClient.Instance.Request, and Await steps the frame
 * loop until an answer or an error arrives; the tests check that result along with values found in
 * Settings.Model.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using FruitSlotsServer;
using Google.Protobuf;
using SolreTec;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.LocalServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZalmeNo;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.PHttp;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace FruitSlots.Tests
{
    // GameClient as the game calls it, against the server stand-in on loopback.
    public class NetworkTests
    {
        /// <summary>
        /// Balance each GameServer's player starts with; the bet and double tests derive their
        /// expected balance and their too-large bet from it.
        /// </summary>
        private const long StartBalance = 1000;

        // A GameClient as the scene makes it, pointed at a loopback port; destroyed (its connection closed) on Dispose.
        private sealed class Client : IDisposable
        {
            private readonly GameObject _go = new GameObject("GameClient");
            private readonly ServerPort _setting;

            public Client(int port, string token = null, int compressionFromSize = 1000, EGameType game = EGameType.FruitsSlot)
            {
                _setting = new ServerPort(port);
                Settings.Fsm = new ZalmeNo.FSM.FSM();
                // The component is added to an inactive object and its fields are set before it is
                // activated, so the object becomes active with them already in place.
                _go.SetActive(false);
                _go.AddComponent<GameClient>().Set("_gameType", game).Set("_tokenHex", token).Set("compressionFromSize", compressionFromSize);
                _go.SetActive(true);
                CommonUtils.CurrentSelectedGame = game;
            }

            public void Dispose()
            {
                UnityEngine.Object.Destroy(_go);
                // Destroy is applied on a frame step, so a zero-length step runs it and closes the
                // connection before the port setting is restored.
                FrameLoop.Step(0);
                _setting.Dispose();
            }
        }

        private static GameServer StartServer(int port, long roundMs = 60000)
        {
            // The second port argument is another free loopback port, and roundMs is passed
            // through; every test uses the default of 60000 except the mid-round restart, which
            // passes 6000.
            var server = new GameServer(port, TestHost.FreePort(), roundMs, StartBalance);
            server.Start();
            return server;
        }

        private static void Connect()
        {
            // WaitFor fails the test with this message if the client has not connected within 30 s
            // of real time.
            TestHost.WaitFor(() => GameClient.Instance.Connected, "not connected");
        }

        // Subscribes and waits for the answer or the error.
        private static (PClientResponse Res, Exception Error) Await(IObservable<PClientResponse> request)
        {
            PClientResponse res = null;
            Exception error = null;
            // Leaving the using block disposes the subscription, so anything the observable emits
            // after the first answer or error is not recorded.
            using (request.Subscribe(r => res = r, e => error = e))
            {
                TestHost.WaitFor(() => res != null || error != null, "no answer");
            }

            return (res, error);
        }

        private static IObservable<PClientResponse> Info()
        {
            return GameClient.Instance.Request(new PFruitSlotGameRequest { Info = new PFruitSlotInfo() });
        }

        // The game's server setting pointed at a loopback port (a free one unless given) while the test runs.
        private sealed class ServerPort : IDisposable
        {
            /// <summary>
            /// Field initialisers run before the constructor body, so this holds the port that was
            /// configured before the constructor replaces it.
            /// </summary>
            private readonly int _configured = Cfg.ServerConnectionConfig[UrlType.Local].PortTcp;
            public readonly int Port;

            /// <summary>
            /// A port of 0 or less means a free one: new ServerPort() takes TestHost.FreePort(),
            /// while new ServerPort(5000) sets 5000; either is exposed as Port.
            /// </summary>
            public ServerPort(int port = 0) => Cfg.ServerConnectionConfig[UrlType.Local].PortTcp = Port = port > 0 ? port : TestHost.FreePort();

            public void Dispose() => Cfg.ServerConnectionConfig[UrlType.Local].PortTcp = _configured;
        }

        private static string MainState => Settings.Fsm.CurrentStateName;

        // The main FSM's Init asks for the game's info until it is answered: its first request goes out while no server listens
        // (lost, it times out), then a server starts.
        [Fact]
        public void InitAsksForInfoUntilAServerAnswersThenEntersReady()
        {
            using var host = new TestHost();
            using var port = new ServerPort();
            host.Load(localServer: false);
            // The condition is never true, so this always runs 10 steps of 0.05 s (half a second
            // of stepped clock), sleeping 10 ms after each so the client's threads can run while
            // no server listens.
            TestHost.StepUntil(() => false, 0.5f, 0.05f, 10);
            Assert.Equal("Init", MainState);
            using GameServer server = StartServer(port.Port);
            TestHost.WaitFor(() => MainState == "Ready", "not ready");
            // Checks that the answered info reached the model, here as a bet cost of 10.
            Assert.Equal(10, Settings.Model.GetInt("BetCost"));
        }

        // The server restarts while the game waits for a round: the game, finding the round late, asks again; the send into the
        // closed connection fails, the client connects again, and the new server's next round is played.
        [Fact]
        public void GameGoesOnWithAServerRestartedMidRound()
        {
            using var host = new TestHost();
            using var port = new ServerPort();
            // Rounds last 6000 ms, and this server is disposed at the end of the block, after
            // Ready, so the game goes on with no server.
            using (StartServer(port.Port, 6000))
            {
                host.Load(localServer: false);
                TestHost.WaitFor(() => MainState == "Ready", "not ready");
            }

            TestHost.WaitFor(() => MainState == "PlayStart", "no round started");
            using GameServer server = StartServer(port.Port, 6000);
            // Waits for the client to notice the dead connection first; only after that must a
            // round from the new server reach Win.
            TestHost.WaitFor(() => !GameClient.Instance.Connected, "the closed connection is not noticed");
            TestHost.WaitFor(() => MainState == "Win", "no round after the restart");
        }

        [Fact]
        public void FruitBetShowsInTheNextState()
        {
            using var host = new TestHost();
            int port = TestHost.FreePort();
            using var server = StartServer(port);
            using var client = new Client(port);
            Connect();
            // The info answer's current state id is the round the bet is placed into.
            ulong round = Await(Info()).Res.FruitSlots.States.CurrentState.Id;

            var bet = new PFruitSlotGameRequest { PlaceBet = new PFruitSlotBet { PlaceId = 2, StateId = round } };
            bet.PlaceBet.Places.Add(new PFruitSlotBetPlace { BetCount = 3, Symbol = 4 });
            var (res, error) = Await(GameClient.Instance.Request(bet));

            Assert.Null(error);
            PFruitSlotBet placed = Assert.Single(Settings.Model.Get<PFruitSlotState>("NextState").Bets);
            Assert.Equal(2u, placed.PlaceId);
            Assert.Equal(3u, Assert.Single(placed.Places).BetCount);
            // Same instance, not an equal copy: the model holds the response's own States object.
            Assert.Same(res.FruitSlots.States, Settings.Model.Get<PFruitSlotStates>("StateResponse"));
            // Three counts at the default cost, so the balance falls from 1000 by 3 ×
            // DefaultBetCost.
            Assert.Equal(StartBalance - 3 * (long)FruitSlotsServerLogic.DefaultBetCost, Settings.Model.GetLong("P2BalanceReal"));
        }

        [Fact]
        public void RefusedRequestsFailWithTheirGameStatus()
        {
            using var host = new TestHost();
            int port = TestHost.FreePort();
            using var server = StartServer(port);
            using var client = new Client(port);
            Connect();

            // SPWaitCancelBetFruit: a bet the round does not hold
            var cancel = Await(GameClient.Instance.Request(new PFruitSlotGameRequest { CancelBet = new PFruitSlotBet { PlaceId = 1, Id = 99 } }));
            Assert.Equal(PFruitSlotsStatus.PFruitSlotStatusNotFoundBet, Assert.IsType<GameTcpException<PFruitSlotsStatus>>(cancel.Error).Status);

            // SPRiskWait: a double of more than the place holds
            var risk = new PDoubleGameRequest { Bet = new PDoubleGameBet { Bet = StartBalance + 1, PlaceId = 3 } };
            // place: 3 is passed to Request as well as being the bet's PlaceId.
            var doubled = Await(GameClient.Instance.Request(risk, place: 3));
            // A bet of 1001 is more than the 1000 the server starts with, so it is refused with
            // NotEnoughMoney, which arrives as a GameTcpException carrying that status.
            Assert.Equal(PDoubleGameStatus.NotEnoughMoney, Assert.IsType<GameTcpException<PDoubleGameStatus>>(doubled.Error).Status);
        }

        // A response already queued for a request dropped since (timed out) is skipped; the next response reaches its waiter.
        [Fact]
        public void ResponseOfADroppedRequestIsSkippedAndTheNextDelivered()
        {
            // Requests and responses are paired by their Trx bytes.
            var requests = new AxTcpClientRequestCollection<PClientRequest, PClientResponse> { trxRequest = r => r.Trx, trxResponse = r => r.Trx };
            var dropped = requests.Wait(new PClientRequest { Trx = ByteString.CopyFromUtf8("1") });
            var waiting = requests.Wait(new PClientRequest { Trx = ByteString.CopyFromUtf8("2") });
            // The response for 1 arrives while its request is still waiting, and the request is
            // then removed before Flush.
            requests.Result(new PClientResponse { Trx = ByteString.CopyFromUtf8("1") });
            requests.Remove(dropped);
            requests.Result(new PClientResponse { Trx = ByteString.CopyFromUtf8("2") });
            requests.Flush();
            Assert.Null(dropped.Response);
            Assert.NotNull(waiting.Response);
        }

        [Fact]
        public void RequestOverTheCompressionSizeIsGzippedAndAnswered()
        {
            using var host = new TestHost();
            int port = TestHost.FreePort();
            using var server = StartServer(port);

            // a relay in front of the server that keeps the client's first packet
            var relay = new TcpListener(IPAddress.Loopback, 0);
            relay.Start();
            PHTTPPacket first = null;
            Task.Run(() =>
            {
                using TcpClient from = relay.AcceptTcpClient(), to = new TcpClient("127.0.0.1", port);
                NetworkStream up = from.GetStream(), down = to.GetStream();
                // Each packet is framed as a 4-byte length, read with BitConverter in the
                // machine's byte order, followed by that many bytes of PHTTPPacket.
                var head = new byte[4];
                up.ReadExactly(head);
                var body = new byte[BitConverter.ToUInt32(head)];
                up.ReadExactly(body);
                first = PHTTPPacket.Parser.ParseFrom(body);
                down.Write(head);
                down.Write(body);
                // After the first packet, bytes are piped both ways until either direction's copy
                // ends, and the using then closes both sockets.
                Task.WaitAny(up.CopyToAsync(down), down.CopyToAsync(up));
            });

            try
            {
                // A compression threshold of 10 bytes, against the default of 1000, makes the
                // client compress the info request.
                using var client = new Client(((IPEndPoint)relay.LocalEndpoint).Port, compressionFromSize: 10);
                Connect();
                var (res, error) = Await(Info());

                Assert.Null(error);
                Assert.Equal(FruitSlotsServerLogic.DefaultValueFormat, res.FruitSlots.Info.ValueFormat);
                Assert.Equal(PHTTPCompressionType.Gzip, first.Compression);
                // The gzip payload, once decompressed, must parse as a client request for the
                // fruit slot module.
                Assert.Equal(PModule.PGamesFruitSlot, PClientRequest.Parser.ParseFrom(InternalUtils.Decompress(first.Payload.ToByteArray())).Module);
            }
            finally
            {
                relay.Stop();
            }
        }

        [Fact]
        public void SecondConnectionWithTheSameTokenGoesToDisconnect()
        {
            const string token = "0A0B0C0D";
            using var host = new TestHost();
            int port = TestHost.FreePort();
            using var server = StartServer(port);

            // the first connection holds the token (answered, so the server has taken it)
            using var first = new TcpClient("127.0.0.1", port);
            // Uses the same framing the relay reads: a PHTTPPacket carrying the request as its
            // payload, prefixed by its length as 4 bytes.
            var request = new PClientRequest
            {
                Token = ByteString.CopyFrom(KeyUtils.StringToByteArray(token)),
                FruitSlots = new PFruitSlotGameRequest { Info = new PFruitSlotInfo() }
            };
            byte[] body = new PHTTPPacket { Payload = request.ToByteString() }.ToByteArray();
            var stream = first.GetStream();
            stream.Write(BitConverter.GetBytes((uint)body.Length));
            stream.Write(body);
            var reader = new BinaryReader(stream);
            // Reads the reply's length prefix, then that many bytes; a non-empty reply means the
            // server has answered and so has taken the token.
            Assert.NotEmpty(reader.ReadBytes((int)reader.ReadUInt32()));

            using var client = new Client(port, token);
            Connect();
            var (_, error) = Await(Info());

            // The second connection's request fails with DuplicateConnection, and the client then
            // moves to the Disconnect scene within 1 s of stepped clock.
            Assert.Equal(PResult.DuplicateConnection, Assert.IsType<ConnectionException>(error).Result);
            Assert.True(TestHost.StepUntil(() => SceneManager.GetActiveScene().name == "Disconnect", 1));
        }

        [Fact]
        public void PilotInfoAppliesTheValueFormat()
        {
            using var host = new TestHost();
            int port = TestHost.FreePort();
            using var server = StartServer(port);
            // Connects as EGameType.Rocket, which asks for the pilot info instead of the fruit
            // slot one.
            using var client = new Client(port, game: EGameType.Rocket);
            Connect();

            var (_, error) = Await(GameClient.Instance.Request(new PPilotGameRequest { Info = new PPilotInfo() }));

            Assert.Null(error);
            Assert.Equal(FruitSlotsServerLogic.DefaultValueFormat, Settings.Model.GetString("ValueFormat"));
            Assert.Equal(new[] { 10, 20, 50, 100 }, Settings.Model.Get<int[]>("BetArray"));
        }

        [Fact]
        public void ClientConnectsAgainAfterTheServerRestarts()
        {
            using var host = new TestHost();
            int port = TestHost.FreePort();
            // Not a using, because the variable is replaced by a new server below; the finally
            // disposes whichever server it holds then.
            GameServer server = StartServer(port);
            try
            {
                using var client = new Client(port);
                Connect();
                Assert.Null(Await(Info()).Error);

                server.Dispose();
                // the reader does not see the close: the first request goes into the dead connection and times out, the next one's send fails
                Assert.IsType<TcpException>(Await(Info()).Error);
                Assert.IsType<DisconnectException>(Await(Info()).Error);
                Assert.False(GameClient.Instance.Connected);

                server = StartServer(port);
                Connect();
                var (res, error) = Await(Info());
                Assert.Null(error);
                Assert.NotNull(res.FruitSlots.Info);
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}
