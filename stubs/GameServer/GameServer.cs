// Stand-in for the FruitSlots game server: a plain TCP server on 127.0.0.1 speaking AxTcpClient's framing
// (uint32 little-endian length + PHTTPPacket, gzip both ways), answering with the round logic GameTcpClientLocal uses
// (SolreTec.Common.Internal.LocalServer.FruitSlotsServerLogic), pushing rounds and cash desk/operator events to subscribed
// connections, refusing a second connection with the same token, and serving the banner and logo over HTTP.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using SolreTec;
using SolreTec.Common.Internal.LocalServer;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.PHttp;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace FruitSlotsServer
{
    public sealed class GameServer : IDisposable
    {
        private const int CompressionFromSize = 1000;
        private static readonly byte[] Banner = { 0, 0, 0, 24, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'m', (byte)'p', (byte)'4', (byte)'2' };
        private static readonly byte[] Logo = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="); // blank 1x1 RGBA

        private readonly int _tcpPort;
        private readonly int _httpPort;
        private readonly FruitSlotsServerLogic _logic;
        private readonly List<Connection> _connections = new List<Connection>();
        private TcpListener _listener;
        private HttpListener _http;
        private Timer _timer;

        private class Connection
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public ByteString Token;
            public bool Subscribed;
        }

        public GameServer(int tcpPort, int httpPort, long roundMs, long startBalance)
        {
            _tcpPort = tcpPort;
            _httpPort = httpPort;
            string http = $"http://127.0.0.1:{httpPort}/";
            _logic = new FruitSlotsServerLogic(roundMs, startBalance, bannerUrl: http + "fruit_slot/banner?banner_id=1.mp4", logoUrl: http + "logo.png");
        }

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, _tcpPort);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            _http = new HttpListener();
            _http.Prefixes.Add($"http://127.0.0.1:{_httpPort}/");
            _http.Start();
            new Thread(HttpLoop) { IsBackground = true }.Start();
            _timer = new Timer(_ => Update(), null, 100, 100);
            Console.WriteLine($"Game server on 127.0.0.1:{_tcpPort}, files on http://127.0.0.1:{_httpPort}/");
        }

        // An operator/cash desk command; false for "quit".
        public bool Command(string line)
        {
            string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 1 && p[0] == "quit")
            {
                return false;
            }

            PClientResponse push = null;
            lock (_logic)
            {
                if (p.Length == 1 && p[0] == "restart")
                {
                    push = _logic.Restart();
                }
                else if (p.Length == 3 && uint.TryParse(p[1], out uint place) && long.TryParse(p[2], out long amount))
                {
                    push = p[0] switch
                    {
                        "cashin" => _logic.CashIn(place, amount),
                        "cashout" => _logic.CashOut(place, amount),
                        "jackpot" => _logic.Jackpot(place, amount),
                        "bonus" => _logic.FinalBonus(place, amount),
                        _ => null
                    };
                }
            }

            if (push == null)
            {
                Console.WriteLine("Commands: cashin|cashout|jackpot|bonus <place> <amount in cents>, restart, quit");
                return true;
            }

            int count = Push(push);
            Console.WriteLine($"{line.Trim()}: pushed {push.Event} to {count} subscriber(s); balances {Balances(push)}");
            return true;
        }

        public void Dispose()
        {
            _timer?.Dispose();
            _listener?.Stop();
            _http?.Close();
            lock (_connections)
            {
                _connections.ForEach(c => c.Client.Close());
                _connections.Clear();
            }
        }

        private void Update()
        {
            PClientResponse push;
            lock (_logic)
            {
                push = _logic.Update(Now);
            }

            if (push != null)
            {
                PFruitSlotState round = push.FruitSlots.States.PrevState;
                int count = Push(push);
                Console.WriteLine($"Round {round.Id}: sectors [{string.Join(", ", round.Sectors)}], {round.Bets.Count} bet(s), won {round.Bets.Sum(b => (long)b.TotalWin)}; " +
                                  $"pushed to {count} subscriber(s); balances {Balances(push)}");
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var conn = new Connection { Client = _listener.AcceptTcpClient() };
                    conn.Stream = conn.Client.GetStream();
                    lock (_connections)
                    {
                        _connections.Add(conn);
                    }

                    Console.WriteLine($"Connected {conn.Client.Client.RemoteEndPoint}");
                    new Thread(() => Serve(conn)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                //stopped
            }
        }

        private void Serve(Connection conn)
        {
            try
            {
                var reader = new BinaryReader(conn.Stream);
                while (true)
                {
                    var packet = PHTTPPacket.Parser.ParseFrom(reader.ReadBytes((int)reader.ReadUInt32()));
                    byte[] payload = packet.Payload.ToByteArray();
                    if (packet.Compression == PHTTPCompressionType.Gzip)
                    {
                        payload = InternalUtils.Decompress(payload);
                    }

                    Send(conn, Answer(conn, PClientRequest.Parser.ParseFrom(payload)));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Disconnected ({e.GetType().Name})");
            }

            lock (_connections)
            {
                _connections.Remove(conn);
            }

            conn.Client.Close();
        }

        private PClientResponse Answer(Connection conn, PClientRequest req)
        {
            lock (_connections)
            {
                if (!req.Token.IsEmpty && _connections.Any(c => c != conn && req.Token.Equals(c.Token)))
                {
                    Console.WriteLine($"Refused: token {req.Token.ToKeyString()} is already connected");
                    return new PClientResponse { Trx = req.Trx, Connection = new PConnection { Result = PResult.DuplicateConnection } };
                }

                conn.Token = req.Token;
                conn.Subscribed |= req.Connection?.Type == PRequestType.Subscribe;
            }

            PClientResponse res;
            lock (_logic)
            {
                res = _logic.Handle(req, Now);
            }

            Console.WriteLine($"{req.Module} place {req.PlaceId}: {Describe(req)} -> {Status(res)}");
            return res;
        }

        private int Push(PClientResponse push)
        {
            Connection[] subscribers;
            lock (_connections)
            {
                subscribers = _connections.Where(c => c.Subscribed).ToArray();
            }

            foreach (Connection conn in subscribers)
            {
                try
                {
                    Send(conn, push);
                }
                catch (Exception)
                {
                    //its reader ends it
                }
            }

            return subscribers.Length;
        }

        private static void Send(Connection conn, PClientResponse res)
        {
            byte[] data = res.ToByteArray();
            var packet = new PHTTPPacket { Payload = ByteString.CopyFrom(data) };
            if (data.Length > CompressionFromSize)
            {
                packet.Compression = PHTTPCompressionType.Gzip;
                packet.Payload = ByteString.CopyFrom(InternalUtils.Compress(data));
            }

            byte[] body = packet.ToByteArray();
            var frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteUInt32LittleEndian(frame, (uint)body.Length);
            body.CopyTo(frame, 4);
            lock (conn)
            {
                conn.Stream.Write(frame, 0, frame.Length);
            }
        }

        private void HttpLoop()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext ctx = _http.GetContext();
                    byte[] body = ctx.Request.Url.AbsolutePath switch
                    {
                        "/fruit_slot/banner" => Banner,
                        "/logo.png" => Logo,
                        _ => null
                    };
                    if (body == null)
                    {
                        ctx.Response.StatusCode = 404;
                    }
                    else
                    {
                        ctx.Response.ContentType = body == Logo ? "image/png" : "video/mp4";
                        ctx.Response.ContentLength64 = body.Length;
                        if (ctx.Request.HttpMethod != "HEAD")
                        {
                            ctx.Response.OutputStream.Write(body, 0, body.Length);
                        }
                    }

                    Console.WriteLine($"HTTP {ctx.Request.HttpMethod} {ctx.Request.Url.PathAndQuery} -> {ctx.Response.StatusCode}");
                    ctx.Response.Close();
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                //stopped
            }
        }

        private static string Describe(PClientRequest req)
        {
            if (req.FruitSlots?.Info != null || req.Pilot?.Info != null)
            {
                return "info";
            }

            if (req.FruitSlots?.PlaceBet != null)
            {
                return $"bet {req.FruitSlots.PlaceBet.Places.Sum(p => (long)p.BetCount)} on round {req.FruitSlots.PlaceBet.StateId}";
            }

            if (req.FruitSlots?.CancelBet != null)
            {
                return $"cancel bet {req.FruitSlots.CancelBet.Id}";
            }

            return req.Double != null ? $"double {req.Double.Bet?.Bet}" : "request";
        }

        private static string Status(PClientResponse res)
        {
            return res.FruitSlots?.Status.ToString() ?? res.Double?.Status.ToString() ?? res.Pilot?.Status.ToString() ?? "Ok";
        }

        private static string Balances(PClientResponse res)
        {
            return string.Join(" ", res.Balances.Select(b => $"P{b.Place}={b.Balance}"));
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = Cfg.ServerConnectionConfig[UrlType.Local].PortTcp;
            int i = Array.IndexOf(args, "--port");
            if (i >= 0 && i + 1 < args.Length)
            {
                port = int.Parse(args[i + 1]);
            }

            using (var server = new GameServer(port, Cfg.HttpPort, Cfg.RoundSeconds * 1000L, Cfg.StartBalance))
            {
                server.Start();
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (!server.Command(line))
                    {
                        return;
                    }
                }

                Thread.Sleep(Timeout.Infinite); //no console: serve until stopped
            }
        }
    }
}
