/*
 * Round-trips a fruit bet client request through protobuf bytes and checks that it comes back
 * equal, that its JSON text shows the bet count, and that a bonus event type can be found through
 * the bet's file descriptor.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;
using ZalmeNo.Internal.Proto.QuadaNia;
using Xunit;

namespace FruitSlots.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void FruitBetRequestSurvivesSerialisationAndEveryDescriptorBuilds()
        {
            var request = new PClientRequest
            {
                Module = PModule.PGamesFruitSlot,
                FruitSlots = new PFruitSlotGameRequest { PlaceBet = new PFruitSlotBet { PlaceId = 2, StateId = 7 } }
            };
            request.FruitSlots.PlaceBet.Places.Add(new PFruitSlotBetPlace { BetCount = 3, Symbol = 4 });

            var back = PClientRequest.Parser.ParseFrom(request.ToByteArray());

            Assert.Equal(request, back);
            // ToString builds the descriptors of every file the request's file imports, the tree's own message at its place among them
            Assert.Contains("\"betCount\": 3", back.ToString());
            // Looking the type up by name in the bet's file must return the very descriptor the
            // generated class exposes.
            Assert.Same(PFruitSlotEventFinalBonus.Descriptor, PFruitSlotBet.Descriptor.File.FindTypeByName<MessageDescriptor>("PFruitSlotEventFinalBonus"));
        }
    }
}
