/*
 * A single persistent Unity component owns the game's TCP connection to the server. On the first
 * awake it checks the network adapters, sets the current game from config, creates the TCP client,
 * picks the device token and builds the response modules for that game; any later copy destroys
 * its own GameObject. The typed Request overloads wrap pilot, fruit-slot or double game messages
 * into a PClientRequest with auth, token and transaction id, send them, and check the response
 * status on the main thread before handing it to every module. Messages pushed by the server
 * arrive through the receive callback and go to the same modules on the main thread. A failed
 * connection result seen in a response is stored, and the next Update switches to the Disconnect
 * scene. GameTcpClient gives the base requester the transaction-id accessors it uses to pair
 * responses with requests.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using log4net;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using ZalmeNo.Tools;
using UniRx;
using UnityEngine;
using SolreTec.Common.Internal.LocalServer;
using UnityEngine.SceneManagement;
using SolreTec.Common.SystemSrc;
using System.Linq;
using Screen = UnityEngine.Screen;

namespace SolreTec.Common.Internal.Client
{
    public class GameClient : MonoBehaviourExtBind
    {
        [SerializeField] private EGameType _gameType;
        [SerializeField] private UrlType urlType;
        [SerializeField] private bool disableDebug;
        /// <summary>
        /// When set, CreateTcpClient builds a GameTcpClientLocal instead of a GameTcpClient.
        /// </summary>
        [SerializeField] private bool _enableDebugLogicServer;
        /// <summary>
        /// A non-empty hex string here is parsed and used as the token instead of the device key;
        /// after awake the field holds the hex of whichever token is in use.
        /// </summary>
        [Header("Подставить токен")]
        [SerializeField] private string _tokenHex;
        
        /// <summary>
        /// Set only by the first component to awake and cleared in DestroyThis when that same
        /// component is destroyed.
        /// </summary>
        public static GameClient Instance { get; private set; }

        public ByteString Token { get; private set; }
        public string TokenHex => KeyUtils.ToKeyString(Token);
        /// <summary>
        /// Looked up by urlType on every access, so a client rebuilt by Reconnect uses the current
        /// config entry.
        /// </summary>
        public ServerDataConnection ServerData => Cfg.ServerConnectionConfig[ urlType ];
        
        private ILog _log = LogManager.GetLogger( "Internal" );
        private ITcpClient<PClientRequest, PClientResponse> _gameTcpClient;
        /// <summary>
        /// Written inside the response mapping of Request, then read and cleared in UpdateThis,
        /// which performs the scene change.
        /// </summary>
        private PConnection _resultConnection;
                 
        [OnAwake]
        private void AwakeThis()
        {
            if( Instance == null )
            {
                Instance = this;
                DontDestroyOnLoad( this );
                
                Cfg.ForceDebugDisable = disableDebug;
                _log = LogManager.GetLogger( "Internal" );
                _log.Debug( $"Create gameTcpClient {ServerData.AddressTcp}:{ServerData.PortTcp}" );
                // The adapter check must run before the token is chosen: if it removes the device
                // key, GetOrGenerateDeviceKey below produces a new one.
                InitMacAddressChecker();
                InitGame();
                CreateTcpClient();
                // Token is assigned after CreateTcpClient but before any request goes out, because
                // InsertMetaDataToRequest and the typed overloads copy it into every request.
                Token = ByteString.CopyFrom( !string.IsNullOrEmpty( _tokenHex ) ?
                                                    KeyUtils.StringToByteArray( _tokenHex ) :
                                                    KeyUtils.GetOrGenerateDeviceKey() );
                _tokenHex = KeyUtils.ToKeyString( Token );
                
                // Runs after InitGame, so the modules match the game type just taken from config.
                OnCurrentSelectedGameChanged();
                
                GameUtils.SetTokenDeviceKey();
                
                Log.Info($"Device key = [{_tokenHex}]");
            }
            else
            {
                // A duplicate leaves Instance and its TCP client untouched.
                Destroy( gameObject );
            }
           
        }
        
        private MacAddressChecker _macAddressChecker;
        /// <summary>
        /// MAC addresses are attached only to the first request that passes through
        /// InsertMetaDataToRequest; after that the flag stays true.
        /// </summary>
        private bool _macSent = false;
        [Header("Compression")]
        [SerializeField] private bool compression = true;
        /// <summary>
        /// Passed to TcpConfig as CompressionFromSize together with the compression switch.
        /// </summary>
        [SerializeField] private int compressionFromSize = 1000;

        /// <summary>
        /// Reports false while no client has been created.
        /// </summary>
        public bool Connected => _gameTcpClient?.Connected ?? false;
        public UrlType URLType => urlType;


        private void InitMacAddressChecker()
        {
            _macAddressChecker = new MacAddressChecker();
            
            _macAddressChecker.Init();

            // Если адаптеры патченые - стираем ключ, что бы зациклить нового юзера
            if( !_macAddressChecker.CheckAdapters() )
                KeyUtils.RemoveDeviceKey();
                
            //сохраняем
            _macAddressChecker.Save();

        }

        private void InitGame()
        {
            CommonUtils.CurrentSelectedGame = Cfg.GameCfg.GameType ;
        }

        [OnUpdate]
        private void UpdateThis()
        {
            // The field is cleared after handling, so each stored result triggers at most one
            // disconnect event and scene change, and none while the Disconnect scene is already
            // active.
            if( _resultConnection != null )
            {
                if( _resultConnection.Result != PResult.Success )
                {
                    if( SceneManager.GetActiveScene().name != "Disconnect" )
                    {
                        ZalmeNo.Settings.Invoke( "OnDisconnect" );
                        SceneLogger.ChangeScene( "Disconnect" );
                    }
                }

                _resultConnection = null;
            }
        }

        [OnDestroy]
        private void DestroyThis()
        {
            // Only the registered instance disconnects, so destroying a rejected duplicate leaves
            // the shared connection open.
            if( this == Instance )
            {
                _log.Debug( "Destroy GameClient" );
                Instance = null;
                _gameTcpClient?.Disconnect();
            }
        }

        [OnRefresh( 0.5f )]
        private void Connect()
        {
            // Retries the connection on each refresh tick while the client reports it is not
            // connected.
            if( !Connected )
                _gameTcpClient?.Connect();
        }

        [OnRefresh( 0.05f )]
        private void Flush()
        {
            _gameTcpClient?.Flush();
        }

        /// <summary>
        /// Drops the current connection and builds a new client from the current ServerData; the
        /// new client also gets the receive callback.
        /// </summary>
        [Bind( "UpdateServerConnection" )]
        public void Reconnect()
        {
            _gameTcpClient?.Disconnect();
            CreateTcpClient();
        }
        
        /// <summary>
        /// The list is replaced as a whole, never cleared in place, whenever the selected game
        /// changes.
        /// </summary>
        private List<AGameClientModule> _module = new List<AGameClientModule>();
        
        [Bind( refresh: true )]
        public void OnCurrentSelectedGameChanged()
        {
            _module = new List<AGameClientModule>();
            // FruitsSlot gets both the fruit-slot and the double modules; every other game type
            // gets only the pilot module.
            switch ( CommonUtils.CurrentSelectedGame )
            {
                case EGameType.FruitsSlot:
                    _module.Add( new GameClientFruitSlotModule() );
                    _module.Add( new GameClientDoubleModule() );
                    break;
                default:
                    _module.Add( new GameClientPilotModule() );
                    break;
            }
        }

        /// <summary>
        /// Sends a request with an empty info block for the current game, using the matching typed
        /// overload, so its checks and module dispatch apply.
        /// </summary>
        public IObservable<PClientResponse> RequestReconnect()
        {
            switch ( CommonUtils.CurrentSelectedGame )
            {
                case EGameType.FruitsSlot:
                    return Request( new PFruitSlotGameRequest()
                            {
                                Info = new PFruitSlotInfo()
                            }
                          );
                            
                default:
                    return Request( new PPilotGameRequest()
                                    {
                                        Info = new PPilotInfo()
                                    }
                                  );
            }
        }
        
        public IObservable<PClientResponse> Request( PClientRequest req, ByteString trx = default, bool addConnection = true )
        {
            req = InsertMetaDataToRequest( req, trx );

            if( req.Module == PModule.Unknown )
                _log.Warn( "Request Module is unknown" );
            
            // With addConnection true and no Connection already set, a Subscribe to PGamesPilot is
            // attached; the fruit and double overloads pass false to avoid this.
            if( addConnection && req.Connection == null )
                req.Connection = new PConnection()
                                 {
                                     Type = PRequestType.Subscribe,
                                     Modules = { PModule.PGamesPilot }
                                 };

            _log.Debug( $"<color=yellow>Request:</color> [{req}]" );
            
            // The mapping runs on whatever thread ObservableSend emits on, so the failed
            // connection is only recorded here and the scene change is left to UpdateThis.
            // Throwing ends the observable with a ConnectionException.
            return _gameTcpClient.ObservableSend( req )
                                  .Select( res =>
                                   {
                                       LogResponse( res );
                                       
                                       if( res.Connection != null && res.Connection.Result != PResult.Success )
                                       {
                                           Log.Error( $"Connection problem: {res.Connection.Result.ToString()}" );
                                           _resultConnection = res.Connection;
                                           throw new ConnectionException( res.Connection.Result, null ); 
                                       }
                                       return res;
                                   } );
        }

        /// <summary>
        /// Fills in trx and token on the inner message and wraps it under PGamesPilot. Modules see
        /// the response only after it passes the null and Ok status checks, which run on the main
        /// thread.
        /// </summary>
        public IObservable<PClientResponse> Request( PPilotGameRequest requestRocket, PClientRequest request = null )
        {
            if( requestRocket == null )
                throw new TcpException( ETcpExceptionType.RequestIsNull, "PilotGameRequest Request is null" );
            
            requestRocket.Trx   = InternalUtils.CheckAndGetTrx( requestRocket.Trx );
            requestRocket.Token = Token;
            request             = request ?? new PClientRequest();
            request.Module      = PModule.PGamesPilot;
            request.Pilot       = requestRocket;
            
            return Request( request, requestRocket.Trx ).ObserveOnMainThread() 
                           .Select( res =>
                            {
                                if( res.Pilot == null )
                                    throw new TcpException( ETcpExceptionType.ResponseIsNull, "PilotGameResponse is null" );
                                
                                if( res.Pilot.Status != PPilotStatus.Ok )
                                    throw new GameTcpException<PPilotStatus>( res.Pilot.Status, res.Pilot.StatusDescription );

                                _module.ForEach( m => m.OnResponseHandler( res ) );

                                return res;
                            } );
        }
        
        /// <summary>
        /// Sets its own Subscribe connection for PGamesFruitSlot, replacing any existing one, and
        /// passes addConnection false, so no pilot subscription is added. The player count is
        /// attached as well.
        /// </summary>
        public IObservable<PClientResponse> Request( PFruitSlotGameRequest requestFruit, PClientRequest request = null )
        {
            if( requestFruit == null )
                throw new TcpException( ETcpExceptionType.RequestIsNull, "FruitSlotRequest Request is null" );
            
            requestFruit.Trx   = InternalUtils.CheckAndGetTrx( requestFruit.Trx );
            requestFruit.Token = Token;
            request             = request ?? new PClientRequest();
            request.Module      = PModule.PGamesFruitSlot;
            request.FruitSlots = requestFruit;
            request.Connection = new PConnection()
                                 {
                                     Type = PRequestType.Subscribe,
                                     Modules = { PModule.PGamesFruitSlot }
                                 };
            request.PlayersCount = GetPlayerCount();
            
            return Request( request, requestFruit.Trx, false ).ObserveOnMainThread() 
                           .Select( res =>
                            {
                                if( res.FruitSlots == null )
                                    throw new TcpException( ETcpExceptionType.ResponseIsNull, "FruitSlotResponse is null" );
                                
                                if( res.FruitSlots.Status != PFruitSlotsStatus.PFruitSlotStatusOk )
                                    throw new GameTcpException<PFruitSlotsStatus>( res.FruitSlots.Status, res.FruitSlots.StatusDescription );
                                
                                _module.ForEach( m => m.OnResponseHandler( res ) );
                                
                                return res;
                            } );
        }
        
        /// <summary>
        /// A place of 0 or below leaves PlaceId unset; for example place 3 sends PlaceId 3. No
        /// Connection is set here, and addConnection is false, so none is attached.
        /// </summary>
        public IObservable<PClientResponse> Request( PDoubleGameRequest requestDouble, PClientRequest request = null, int place = 0)
        {
            if( requestDouble == null )
                throw new TcpException( ETcpExceptionType.RequestIsNull, "DoubleGameRequest Request is null" );
            
            requestDouble.Trx   = InternalUtils.CheckAndGetTrx( requestDouble.Trx );
            requestDouble.Token = Token;
            request             = request ?? new PClientRequest();
            request.Module      = PModule.PGamesDouble;
            request.Double      = requestDouble;
            request.PlayersCount = GetPlayerCount();

            
            if( place > 0 )
                request.PlaceId = ( uint ) place;
            
            
            return Request( request, requestDouble.Trx, false ).ObserveOnMainThread() 
                           .Select( res =>
                            {
                                if( res.Double == null )
                                    throw new TcpException( ETcpExceptionType.ResponseIsNull, "DoubleGameResponse is null" );
                                
                                if( res.Double.Status != PDoubleGameStatus.Ok )
                                    throw new GameTcpException<PDoubleGameStatus>( res.Double.Status, res.Double.StatusDescription );

                                _module.ForEach( m => m.OnResponseHandler( res ) );

                                return res;
                            } );
        }

        /// <summary>
        /// Existing Auth, Token and Trx values are kept; only missing or empty ones are filled. A
        /// missing Trx is taken from the trx argument through CheckAndGetTrx.
        /// </summary>
        private PClientRequest InsertMetaDataToRequest( PClientRequest request = null, ByteString trx = default )
        {
            if( request == null )
                request = new PClientRequest();
            
            request.Auth = request.Auth ?? GetDefaultAuth();
            
            if( !_macSent )
            {
                _macSent = true;
                request.Auth.MacAddresses.Add( _macAddressChecker.GetMacAddresses() );
            }
            
            if( request.Token == null || request.Token.Length == 0 )
                request.Token = Token;
            
            if( request.Trx == null || request.Trx.Length == 0 )
                request.Trx = InternalUtils.CheckAndGetTrx( trx );

            return request;
        }

        /// <summary>
        /// The receive callback is assigned after Init and before CreateClient, so it is in place
        /// once the client is created.
        /// </summary>
        private void CreateTcpClient()
        {
            if( _enableDebugLogicServer )
                _gameTcpClient = new GameTcpClientLocal();
            else
                _gameTcpClient = new GameTcpClient();
            
            _gameTcpClient.Init( new TcpConfig
                                    {
                                        Compression = compression,
                                        CompressionFromSize = compressionFromSize,
                                        Host        = ServerData.AddressTcp,
                                        Port        = ServerData.PortTcp
                                    }
                               , 3000
                               , _log ); 

            _gameTcpClient.OnReceiveEvent = OnResponseToMainThreading;

            _gameTcpClient.CreateClient();
        }

        /// <summary>
        /// Logs on the receiving thread, then moves the response to the main thread. Modules are
        /// not called when the GameObject check fails, because the error ends that stream before
        /// Subscribe.
        /// </summary>
        private void OnResponseToMainThreading( PClientResponse res )
        {
            LogResponse(res);
            Observable.Start(()=>res)
                .ObserveOnMainThread()
                .Select( response =>
                {
                    if( gameObject == null )
                        throw new NullReferenceException( "OnResponseToMainThreading gameobject is null" );
                    return response;
                } )
                .Subscribe( response =>
                {
                    _module.ForEach( m => m.OnResponseHandler( response ) );                    
                } );
        }

        /// <summary>
        /// Reads PlayersCount from the model, 0 when absent, and casts it to uint.
        /// </summary>
        private PPlayersCount GetPlayerCount()
        {
            return new PPlayersCount()
            {
                PlayerCount = ( uint )Model.GetInt( "PlayersCount", 0 ),
            };
        }

        /// <summary>
        /// ClientId maps from the configured game type: Rocket to Pilot, FruitsSlot to FruitSlots,
        /// MiniApps to MiniGames, anything else to Unknown.
        /// </summary>
        private PAuth GetDefaultAuth()
        {
            return new PAuth()
                   {
                       Version = Cfg.Version,
                       ClientId = Cfg.GameCfg.GameType switch
                                  {
                                      EGameType.Unknown => PClient.Unknown,
                                      EGameType.Rocket => PClient.Pilot,
                                      EGameType.FruitsSlot => PClient.FruitSlots,
                                      EGameType.MiniApps => PClient.MiniGames,
                                      _ => PClient.Unknown
                                  },

                       ScreenSize = GetScreenSize(),
                       Os = GetOS()
                   };
        }

        private PVector2 GetScreenSize()
        {
            return new PVector2
            {
                X = Screen.width,
                Y = Screen.height
            };
        }

        /// <summary>
        /// N200 and Undefined systems are reported as unspecified, like any unlisted system type.
        /// </summary>
        private POS GetOS()
        {
            return SystemUtils.GetSystemType() switch
            {
                ESystemType.N200 => POS.PPilotOsUnspecified,
                ESystemType.Undefined => POS.PPilotOsUnspecified,
                ESystemType.Win => POS.PPilotOsWindows,
                ESystemType.Lin => POS.PPilotOsLinux,
                ESystemType.Mac => POS.PPilotOsMac,
                _ => POS.PPilotOsUnspecified
            };
        }

        private void LogResponse( PClientResponse res )
        {
            // Null-safe throughout; "?" is logged when the response has no pilot state.
            var stateValue = res?.Pilot?.State?.Value.ToString() ?? "?";
            _log.Debug( $"<color=white>[RESPONSE][bytes={res?.CalculateSize()}][kf={stateValue}]</color>\n{res}" );
        }
    }

    /// <summary>
    /// Used by CreateTcpClient when the local logic server is off. The base class pairs replies to
    /// requests by the Trx field through the accessors below.
    /// </summary>
    public class GameTcpClient : AxTcpClientRequester<PClientRequest, PClientResponse>, ITcpClient<PClientRequest, PClientResponse>
    {
        private ByteString _token;

        /// <summary>
        /// Both the request and the response are keyed by their Trx, so a response reaches the
        /// request whose transaction id it carries.
        /// </summary>
        protected override AxTcpClientRequestCollection<PClientRequest, PClientResponse> CreateRequestCollection()
        {
            return new AxTcpClientRequestCollection<PClientRequest, PClientResponse>()
                   {
                       trxRequest = req => req.Trx,
                       trxResponse = resp => resp.Trx
                   };
        }
        
        protected override ByteString GetTrx( PClientResponse response )
        {
            return response.Trx;
        }
        
        protected override ByteString GetTrx( PClientRequest request )
        {
            return request.Trx;
        }
        
        protected override void SetTrx( PClientRequest request, ByteString trx )
        {
            request.Trx = trx;
        }
     
        /// <summary>
        /// Runs CheckAndInsertTrx on each request before it is returned to the base for sending.
        /// </summary>
        protected override PClientRequest Prepare( PClientRequest request )
        {
            CheckAndInsertTrx( request );
            return request;
        }
    }
}
