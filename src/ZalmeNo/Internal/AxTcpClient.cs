/*
 * Generic protobuf client over one TCP connection. Connect runs the blocking connect off the main
 * thread through UniRx, then opens the stream on the main thread and starts a reader thread. Send
 * serializes a request, wraps it in a PHTTPPacket, optionally gzips and encodes it, and writes it
 * behind a 4-byte length prefix. The reader thread reverses those steps and hands each response to
 * OnReceive. Init must supply the config before Connect, and the virtual hooks pass data through
 * unchanged by default.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Internal.Proto.PHttp;
using UniRx;
using UnityEngine;

namespace ZalmeNo.Internal
{
    public abstract class AxTcpClient<RQ, RS>
        where RQ : IMessage<RQ>
        where RS : IMessage<RS>, new()
    {
        /// <summary>
        /// Replaced as a whole by Init; Host, Port, Compression and CompressionFromSize are read
        /// from it.
        /// </summary>
        public TcpConfig Config { get; private set; } = new TcpConfig();

        /// <summary>
        /// Nothing in this class sets it to false, so the reader loop ends only through one of its
        /// break paths.
        /// </summary>
        private bool _readFromStream = true;

        public delegate void DReceiveDelegate(RS response);

        protected static log4net.ILog log = log4net.LogManager.GetLogger("Internal");

        private TcpClient _client;
        private NetworkStream _stream;
        private Thread _thread;


        /// <summary>
        /// Set to true whenever a new TcpClient is created; nothing in this class clears it.
        /// </summary>
        public bool FirstRequest;
        
        public bool Connected
        {
            get
            {
                if (_client == null) return false;
                try
                {
                    return _client.Connected;
                }
                catch (Exception e)
                {
                    // If querying the socket throws, the client is rebuilt and the connection is
                    // reported as down.
                    log.Error(string.Format("Connected is null (reconnect) {0}", e));
                    CreateClient();
                    return false;
                }
            }
        }

        #region Required Methods

        protected virtual RQ Prepare(RQ request)
        {
            return request;
        }

        protected virtual PHTTPPacket CryptoEncode(PHTTPPacket pck)
        {
            return pck;
        }

        protected virtual PHTTPPacket CryptoDecode(PHTTPPacket pck)
        {
            return pck;
        }

        protected virtual void OnReceive(RS response)
        {

        }

        protected virtual RS Prepare(RS response)
        {
            return response;
        }

        #endregion

        public void CreateClient()
        {
            DisposeClient();
            _client = new TcpClient();
            FirstRequest = true;
        }

        public void Init(TcpConfig config)
        {
            this.Config = config;
        }

        public void Connect() //UI Thread
        {
            Observable.Start(
                () =>
                {
                    if (_client == null)
                    {
                        CreateClient();
                    }

                    // Already connected: returning false keeps the subscriber from starting a
                    // second reader thread.
                    if (_client.Connected)
                    {
                        return false; //no need to connect
                    }

                    log.Info(string.Format("Connecting to {0}:{1}...", Config.Host, Config.Port));
                    // 2000 ms send timeout; the 2000 ms read timeout is set on the stream after
                    // connecting.
                    _client.SendTimeout = 2000;
                    _client.Connect(Config.Host, Config.Port);
                    return true;
                })
                .ObserveOnMainThread()
                .Subscribe(
                    (bool reconnect) =>
                    {
                        if (reconnect)
                        {
                            _stream = _client.GetStream();
                            _stream.ReadTimeout = 2000;
                            log.Debug("Connected");
                            _thread = new Thread(ThreadReader);
                            _thread.Start();
                        }
                    },
                    (e) =>
                    {
                        log.Error("Connect Error " + e.Message + " " + e.StackTrace);
                        // A failed connect leaves a fresh, unconnected client, so a later Connect
                        // can retry.
                        CreateClient();
                    }
                );
        }

        public void Disconnect()
        {
            log.Info("Disconnected");
            DisposeClient();
        }

        //Outcoming data from UI to server

        public void Send(RQ request)
        {
            // With no client a new one is made, but with an existing disconnected client the
            // request is dropped without error.
            if (_client == null)
            {
                CreateClient();
            }
            else if (!_client.Connected)
            {
                return;
            }

            try
            {
                var data = Prepare(request).ToByteArray(); //logic data preparing
                var pck = new PHTTPPacket
                {
                    Payload = ByteString.CopyFrom(data)
                };
                //Encode data
                if (Config.Compression && data.Length > Config.CompressionFromSize)
                {
                    // Gzip is used only when compression is on and the raw data is strictly larger
                    // than CompressionFromSize; the flag tells the reader to decompress.
                    pck.Compression = PHTTPCompressionType.Gzip;
                    pck.Payload = ByteString.CopyFrom(InternalUtils.Compress(data));
                }

                // Encoding runs after compression, so the receiving side must decode before it
                // decompresses.
                pck = CryptoEncode(pck); //crypto data packing
                var pckData = pck.ToByteArray();
                //Packet data
                using (MemoryStream bsm = new MemoryStream())
                {
                    BinaryWriter bs = new BinaryWriter(bsm);
                    // BinaryWriter writes the length as a little-endian uint, so a 300-byte packet
                    // goes out as 2C 01 00 00 followed by 300 bytes, 304 in total.
                    bs.Write((uint)pckData.Length);
                    bs.Write(pckData);
                    bs.Flush();
                    var data2 = bsm.ToArray();
                    _client.GetStream().Write(data2, 0, data2.Length);
                }
            }
            catch (IOException e)
            {
                log.Info($"Disconnect {e}");
                CreateClient();
                // An IOException rebuilds the client and throws DisconnectException to the caller.
                // Any other error is logged and swallowed after the rebuild.
                throw new DisconnectException();
            }
            catch (Exception e)
            {
                log.Error("TcpError:" + e.Message + "\n" + e.StackTrace);
                CreateClient();
            }
        }

        //Incoming data from server to UI
        private void ThreadReader() //Subthread
        {
            // Runs on its own thread, so OnReceive and the response Prepare hook run off the main
            // thread.
            BinaryReader reader = new BinaryReader(_stream);
            while (_readFromStream)
            {
                try
                {
                    // Reads only while bytes are waiting; each pass handles one length-prefixed
                    // packet.
                    while (_stream.DataAvailable)
                    {
                        var pckLen = reader.ReadUInt32();
                        var pck = ReadPacket(reader, pckLen);
                        PHTTPPacket packet = new PHTTPPacket();
                        try
                        {
                            packet = CryptoDecode(PHTTPPacket.Parser.ParseFrom(pck));
                        }
                        catch (Exception e)
                        {
                            // A body that is not a valid packet is read as UTF-8 text. Two known
                            // server messages end the reader through TcpException, and anything
                            // else is rethrown to the outer handler.
                            string result = System.Text.Encoding.UTF8.GetString(pck);
                            Debug.LogError("Check string error: " + result);
                            switch (result)
                            {
                                case "no connection data":
                                    throw new TcpException(ETcpExceptionType.Connect.ToString());
                                case "wrong game state":
                                    throw new TcpException(result);
                                default:
                                    throw;
                            }
                        }


                        byte[] payload = packet.Payload.ToByteArray();
                        if (packet.Compression == PHTTPCompressionType.Gzip)
                        {
                            payload = InternalUtils.Decompress(payload);
                        }

                        var res = new RS();
                        res.MergeFrom(payload);
                        res = Prepare(res);

                        try
                        {
                            OnReceive(res);
                        }
                        catch (Exception bad)
                        {
                            // A failing handler is logged, and the loop goes on with the next
                            // packet.
                            Log.Warn("OnReceive Exception " + bad.Message + "\n" + bad.StackTrace);
                        }
                    }
                }
                catch (ObjectDisposedException e)
                {
                    // Disposal of the stream, for example by Disconnect, ends the thread quietly.
                    break; //Silent shutdown
                }
                catch (TcpException e)
                {
                    break;
                }
                catch (Exception e)
                {
                    Log.Error("TcpError:" + e.Message + "(" + e.GetType().FullName + ")");
                    // After disposal, the next DataAvailable call on the closed stream throws
                    // ObjectDisposedException, which ends the loop.
                    DisposeClient();
                }
            }
        }

        private static byte[] ReadPacket(BinaryReader reader, uint length)
        {
            // Lengths above int.MaxValue are refused because a byte array cannot hold them.
            if (length > int.MaxValue)
            {
                throw new InvalidDataException("Packet length out of range: " + length);
            }

            using (var packetStream = new MemoryStream())
            {
                var buffer = new byte[8192];
                long remaining = length;
                while (remaining > 0)
                {
                    // Read may return fewer bytes than requested, so it loops in chunks of at most
                    // 8192. A 20000-byte packet takes at least three reads: 8192, 8192, 3616.
                    int read = reader.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining));
                    if (read <= 0)
                    {
                        // A read of zero bytes means the stream ended in the middle of a packet.
                        throw new EndOfStreamException();
                    }

                    packetStream.Write(buffer, 0, read);
                    remaining -= read;
                }

                return packetStream.ToArray();
            }
        }

        private void DisposeClient()
        {
            // Null-safe; the fields keep referencing the closed objects until they are replaced.
            _stream?.Close();
            _stream?.Dispose();
            _client?.Close();
            _client?.Dispose();
        }
    }
}
