/*
 * Holds one protobuf message with an unsigned place and a signed 64-bit amount, carried as fields
 * 1 and 3 of a schema described by CubegamesFruitSlotsReflection. Instances come from the shared
 * parser or the constructors and are copied through Clone. Equality is by value and includes
 * unrecognized fields. The public WriteTo and MergeFrom(CodedInputStream) hand off to the
 * IBufferMessage methods, which do the actual wire encoding. Zero values count as unset: they are
 * never written, and merging never copies them over an existing value. Fields this class does not
 * model, such as field 2, are kept in _unknownFields so they survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ZalmeNo.Internal.Proto.QuadaNia {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public sealed partial class PFruitSlotEventFinalBonus : pb::IMessage<PFruitSlotEventFinalBonus>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser is shared by all callers. Its factory creates a fresh empty message for every
    /// parse, so parsed results never share state.
    /// </summary>
    private static readonly pb::MessageParser<PFruitSlotEventFinalBonus> _parser = new pb::MessageParser<PFruitSlotEventFinalBonus>(() => new PFruitSlotEventFinalBonus());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PFruitSlotEventFinalBonus> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 10 is this message's position among the top-level messages of the fruit-slots
      // schema. Reordering messages there shifts the index and would bind this class to a
      // different descriptor.
      get { return global::ZalmeNo.Internal.Proto.QuadaNia.CubegamesFruitSlotsReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PFruitSlotEventFinalBonus() {
      // OnConstruction is a partial hook. If no other part of the class implements it, the call is
      // dropped.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PFruitSlotEventFinalBonus(PFruitSlotEventFinalBonus other) : this() {
      place_ = other.place_;
      amount_ = other.amount_;
      // Unknown fields are cloned rather than shared, so editing one copy's unknown set leaves the
      // other intact. Place and amount are value types and copy directly.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PFruitSlotEventFinalBonus Clone() {
      return new PFruitSlotEventFinalBonus(this);
    }

    /// <summary>Field number for the "place" field.</summary>
    public const int PlaceFieldNumber = 1;
    private uint place_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public uint Place {
      get { return place_; }
      set {
        place_ = value;
      }
    }

    /// <summary>Field number for the "amount" field.</summary>
    public const int AmountFieldNumber = 3;
    private long amount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long Amount {
      get { return amount_; }
      set {
        amount_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // The as cast yields null for any other type, so comparing with an object of a different
      // type returns false.
      return Equals(other as PFruitSlotEventFinalBonus);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PFruitSlotEventFinalBonus other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Place != other.Place) return false;
      if (Amount != other.Amount) return false;
      // Two messages with equal place and amount still differ if they carried different
      // unrecognized fields.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in the hash of each non-zero field. For example, Place 5,
      // Amount 0 and no unknown fields give 1 ^ 5 = 4.
      int hash = 1;
      if (Place != 0) hash ^= Place.GetHashCode();
      if (Amount != 0L) hash ^= Amount.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage reaches InternalWriteTo below, so both write paths produce identical
      // bytes.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Place != 0) {
        // Tag 8 is field number 1 shifted left by three, combined with wire type 0 (varint). A
        // zero Place is skipped because proto3 omits default values.
        output.WriteRawTag(8);
        output.WriteUInt32(Place);
      }
      if (Amount != 0L) {
        // Tag 24 is field number 3 with wire type 0. A negative amount takes ten bytes, because
        // int64 is written as a plain varint without zigzag encoding.
        output.WriteRawTag(24);
        output.WriteInt64(Amount);
      }
      if (_unknownFields != null) {
        // Unknown fields are written after the known ones, which keeps data from fields this class
        // does not model.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // The result must match InternalWriteTo's output byte for byte, since callers size buffers
      // from it. Each present field costs one tag byte plus its varint: Place 5 and Amount 300
      // give (1+1)+(1+2) = 5 bytes.
      int size = 0;
      if (Place != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Place);
      }
      if (Amount != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Amount);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PFruitSlotEventFinalBonus other) {
      // A null source leaves this message unchanged instead of throwing.
      if (other == null) {
        return;
      }
      // Only non-zero values overwrite, so merging from a message whose Place is 0 keeps the
      // current Place. A merge can therefore never reset a field to zero.
      if (other.Place != 0) {
        Place = other.Place;
      }
      if (other.Amount != 0L) {
        Amount = other.Amount;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads until the input ends; the field-by-field decoding happens in InternalMergeFrom
      // below.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. If a field appears more
      // than once, the last value read wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag other than 8 or 24 is stored as an unknown field rather than rejected. This
            // includes field 2 and a known field sent with a different wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Place = input.ReadUInt32();
            break;
          }
          case 24: {
            Amount = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
