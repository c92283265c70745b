/*
 * Builds and exposes the protobuf file descriptor for cubegames_game.proto. That schema declares
 * the client request, client response and connection messages, plus the request-type and result
 * enums. A static constructor decodes the embedded serialized descriptor and links it against the
 * descriptors of eleven imported proto files. It then binds each described enum and message to its
 * C# class and property names, all before the Descriptor property can return. The schema bytes,
 * the type list and the property-name arrays must describe the same fields in the same order.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ZalmeNo.Internal.Proto.QuadaNia {

  /// <summary>Holder for reflection information generated from cubegames_game.proto</summary>
  public static partial class CubegamesGameReflection {

    #region Descriptor
    /// <summary>File descriptor for cubegames_game.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // By the time this getter runs, the static constructor has finished, so the value is set. If
      // construction threw, the type initializer is marked failed and every access raises
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, in the static constructor. It is kept private so callers cannot swap the
    /// schema after types have been bound to it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, thread-safely, on first use of the class. The descriptor is
    /// therefore fully built before any caller can read it.
    /// </summary>
    static CubegamesGameReflection() {
      // The chunks are joined into one base64 string and decoded into the serialized descriptor
      // bytes. Changing any chunk changes the schema. A malformed chunk makes FromBase64String
      // throw FormatException, which fails type initialization.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRjdWJlZ2FtZXNfZ2FtZS5wcm90bxIZY29tLlN0ZWxsYXJCZXRzLmN1YmVn",
            "YW1lcxoWY3ViZWdhbWVzX2NvbW1vbi5wcm90bxoVY3ViZWdhbWVzX2R1bW15",
            "LnByb3RvGhVjdWJlZ2FtZXNfcGlsb3QucHJvdG8aFGN1YmVnYW1lc19oaWxv",
            "LnByb3RvGhtjdWJlZ2FtZXNfZnJ1aXRfc2xvdHMucHJvdG8aFmN1YmVnYW1l",
            "c19kb3VibGUucHJvdG8aF2N1YmVnYW1lc19iYWxsb29uLnByb3RvGhRjdWJl",
            "Z2FtZXNfZnJvZy5wcm90bxoVY3ViZWdhbWVzX3Rvd2VyLnByb3RvGhtjdWJl",
            "Z2FtZXNfcGlsb3Rfc3BsaXQucHJvdG8aFmN1YmVnYW1lc19ldmVudHMucHJv",
            "dG8ihwcKDlBDbGllbnRSZXF1ZXN0Eg0KBXRva2VuGAEgASgMEhEKCWRldmlj",
            "ZV9pZBgCIAEoBBIQCghwbGFjZV9pZBgDIAEoDRIyCgZtb2R1bGUYBCABKA4y",
            "Ii5jb20uU3RlbGxhckJldHMuY3ViZWdhbWVzLlBNb2R1bGUSCwoDdHJ4GAUg",
            "ASgMEjoKCmNvbm5lY3Rpb24YCiABKAsyJi5jb20uU3RlbGxhckJldHMuY3Vi",
            "ZWdhbWVzLlBDb25uZWN0aW9uEjsKBWR1bW15GBQgASgLMiwuY29tLlN0ZWxs",
            "YXJCZXRzLmN1YmVnYW1lcy5QRHVtbXlHYW1lUmVxdWVzdBI7CgVwaWxvdBgV",
            "IAEoCzIsLmNvbS5TdGVsbGFyQmV0cy5jdWJlZ2FtZXMuUFBpbG90R2FtZVJl",
            "cXVlc3QSOQoEaGlsbxgWIAEoCzIrLmNvbS5TdGVsbGFyQmV0cy5jdWJlZ2Ft",
            "ZXMuUEhpTG9HYW1lUmVxdWVzdBJFCgtmcnVpdF9zbG90cxgXIAEoCzIwLmNv",
            "bS5TdGVsbGFyQmV0cy5jdWJlZ2FtZXMuUEZydWl0U2xvdEdhbWVSZXF1ZXN0",
            "Ej0KBmRvdWJsZRgYIAEoCzItLmNvbS5TdGVsbGFyQmV0cy5jdWJlZ2FtZXMu",
            "UERvdWJsZUdhbWVSZXF1ZXN0Ej8KB2JhbGxvb24YGSABKAsyLi5jb20uU3Rl",
            "bGxhckJldHMuY3ViZWdhbWVzLlBCYWxsb29uR2FtZVJlcXVlc3QSOQoEZnJv",
            "ZxgaIAEoCzIrLmNvbS5TdGVsbGFyQmV0cy5jdWJlZ2FtZXMuUEZyb2dHYW1l",
            "UmVxdWVzdBI7CgV0b3dlchgbIAEoCzIsLmNvbS5TdGVsbGFyQmV0cy5jdWJl",
            "Z2FtZXMuUFRvd2VyR2FtZVJlcXVlc3QSRgoLc3BsaXRfcGlsb3QYHCABKAsy",
            "MS5jb20uU3RlbGxhckJldHMuY3ViZWdhbWVzLlBTcGxpdFBpbG90R2FtZVJl",
            "cXVlc3QSPwoNcGxheWVyc19jb3VudBgeIAEoCzIoLmNvbS5TdGVsbGFyQmV0",
            "cy5jdWJlZ2FtZXMuUFBsYXllcnNDb3VudBIuCgRhdXRoGB8gASgLMiAuY29t",
            "LlN0ZWxsYXJCZXRzLmN1YmVnYW1lcy5QQXV0aBIXCg90ZWNobmljYWxfd29y",
            "a3MYKCABKAgiqAcKD1BDbGllbnRSZXNwb25zZRINCgV0b2tlbhgBIAEoDBIR",
            "CglkZXZpY2VfaWQYAiABKAQSEAoIcGxhY2VfaWQYAyABKA0SMgoGbW9kdWxl",
            "GAQgASgOMiIuY29tLlN0ZWxsYXJCZXRzLmN1YmVnYW1lcy5QTW9kdWxlEgsK",
            "A3RyeBgFIAEoDBI6Cgpjb25uZWN0aW9uGAogASgLMiYuY29tLlN0ZWxsYXJC",
            "ZXRzLmN1YmVnYW1lcy5QQ29ubmVjdGlvbhI8CgVkdW1teRgUIAEoCzItLmNv",
            "bS5TdGVsbGFyQmV0cy5jdWJlZ2FtZXMuUER1bW15R2FtZVJlc3BvbnNlEjwK",
            "BXBpbG90GBUgASgLMi0uY29tLlN0ZWxsYXJCZXRzLmN1YmVnYW1lcy5QUGls",
            "b3RHYW1lUmVzcG9uc2USOgoEaGlsbxgWIAEoCzIsLmNvbS5TdGVsbGFyQmV0",
            "cy5jdWJlZ2FtZXMuUEhpTG9HYW1lUmVzcG9uc2USRgoLZnJ1aXRfc2xvdHMY",
            "GSABKAsyMS5jb20uU3RlbGxhckJldHMuY3ViZWdhbWVzLlBGcnVpdFNsb3RH",
            "YW1lUmVzcG9uc2USPgoGZG91YmxlGBogASgLMi4uY29tLlN0ZWxsYXJCZXRz",
            "LmN1YmVnYW1lcy5QRG91YmxlR2FtZVJlc3BvbnNlEkAKB2JhbGxvb24YGyAB",
            "KAsyLy5jb20uU3RlbGxhckJldHMuY3ViZWdhbWVzLlBCYWxsb29uR2FtZVJl",
            "c3BvbnNlEjoKBGZyb2cYHCABKAsyLC5jb20uU3RlbGxhckJldHMuY3ViZWdh",
            "bWVzLlBGcm9nR2FtZVJlc3BvbnNlEjwKBXRvd2VyGB0gASgLMi0uY29tLlN0",
            "ZWxsYXJCZXRzLmN1YmVnYW1lcy5QVG93ZXJHYW1lUmVzcG9uc2USRwoLc3Bs",
            "aXRfcGlsb3QYHiABKAsyMi5jb20uU3RlbGxhckJldHMuY3ViZWdhbWVzLlBT",
            "cGxpdFBpbG90R2FtZVJlc3BvbnNlEjUKCGJhbGFuY2VzGBcgAygLMiMuY29t",
            "LlN0ZWxsYXJCZXRzLmN1YmVnYW1lcy5QQmFsYW5jZRIyCgZkZXZpY2UYGCAB",
            "KAsyIi5jb20uU3RlbGxhckJldHMuY3ViZWdhbWVzLlBEZXZpY2USNAoFZXZl",
            "bnQYKCABKAsyJS5jb20uU3RlbGxhckJldHMuY3ViZWdhbWVzLlBHYW1lRXZl",
            "bnQirQEKC1BDb25uZWN0aW9uEjUKBHR5cGUYASABKA4yJy5jb20uU3RlbGxh",
            "ckJldHMuY3ViZWdhbWVzLlBSZXF1ZXN0VHlwZRIzCgdtb2R1bGVzGAIgAygO",
            "MiIuY29tLlN0ZWxsYXJCZXRzLmN1YmVnYW1lcy5QTW9kdWxlEjIKBnJlc3Vs",
            "dBgDIAEoDjIiLmNvbS5TdGVsbGFyQmV0cy5jdWJlZ2FtZXMuUFJlc3VsdCqJ",
            "AQoMUFJlcXVlc3RUeXBlEhcKE1BfUkVRVUVTVF9UWVBFX05PTkUQABIcChhQ",
            "X1JFUVVFU1RfVFlQRV9TVUJTQ1JJQkUQARIeChpQX1JFUVVFU1RfVFlQRV9V",
            "TlNVQlNDUklCRRACEiIKHlBfUkVRVUVTVF9UWVBFX1VOU1VCU0NSSUJFX0FM",
            "TBADKmoKB1BSZXN1bHQSEQoNUF9SRVNVTFRfTk9ORRAAEhQKEFBfUkVTVUxU",
            "X1NVQ0NFU1MQARITCg9QX1JFU1VMVF9GQUlMRUQQAhIhCh1QX1JFU1VMVF9E",
            "VVBMSUNBVEVfQ09OTkVDVElPThADQkQKGWNvbS5TdGVsbGFyQmV0cy5jdWJl",
            "Z2FtZXNQAaoCJFN0ZWxsYXJCZXRzLkludGVybmFsLlByb3RvLkN1YmVHYW1l",
            "c2IGcHJvdG8z"));
      // The dependency array supplies the imported files' descriptors so that field types named in
      // this schema can be resolved. The type info lists the two enums, null for extensions, and
      // the three messages in schema order. Each property-name array is matched to its message's
      // fields by position, so its 18, 18 or 3 entries must follow the schema's field order. The
      // four trailing nulls per message mean it has no oneofs, nested enums, extensions or nested
      // messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesCommonReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesDummyReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesPilotReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesHiloReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesFruitSlotsReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesDoubleReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesBalloonReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesFrogReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesTowerReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesPilotSplitReflection.Descriptor, global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesEventsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ZalmeNo.Internal.Proto.QuadaNia.PRequestType), typeof(global::ZalmeNo.Internal.Proto.QuadaNia.PResult), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ZalmeNo.Internal.Proto.QuadaNia.PClientRequest), global::ZalmeNo.Internal.Proto.QuadaNia.PClientRequest.Parser, new[]{ "Token", "DeviceId", "PlaceId", "Module", "Trx", "Connection", "Dummy", "Pilot", "Hilo", "FruitSlots", "Double", "Balloon", "Frog", "Tower", "SplitPilot", "PlayersCount", "Auth", "TechnicalWorks" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ZalmeNo.Internal.Proto.QuadaNia.PClientResponse), global::ZalmeNo.Internal.Proto.QuadaNia.PClientResponse.Parser, new[]{ "Token", "DeviceId", "PlaceId", "Module", "Trx", "Connection", "Dummy", "Pilot", "Hilo", "FruitSlots", "Double", "Balloon", "Frog", "Tower", "SplitPilot", "Balances", "Device", "Event" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ZalmeNo.Internal.Proto.QuadaNia.PConnection), global::ZalmeNo.Internal.Proto.QuadaNia.PConnection.Parser, new[]{ "Type", "Modules", "Result" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
