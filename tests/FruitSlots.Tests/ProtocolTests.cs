using Google.Protobuf;
using ZalmeNo.Internal.Proto.QuadaNia;
using Xunit;

namespace FruitSlots.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void FruitBetRequestSurvivesSerialisation()
        {
            var request = new PClientRequest
            {
                Module = PModule.PGamesFruitSlot,
                FruitSlots = new PFruitSlotGameRequest { PlaceBet = new PFruitSlotBet { PlaceId = 2, StateId = 7 } }
            };
            request.FruitSlots.PlaceBet.Places.Add(new PFruitSlotBetPlace { BetCount = 3, Symbol = 4 });

            var bytes = request.ToByteArray();
            var back = PClientRequest.Parser.ParseFrom(bytes);

            Assert.Equal(bytes, back.ToByteArray());
            Assert.Contains("\"betCount\": 3", back.ToString());
        }

        [Fact]
        public void TreeMessageIsTheFruitSlotsFileMessage()
        {
            // the first commit's message class stands at its place in the generated file's descriptor
            Assert.Equal("PFruitSlotEventFinalBonus", PFruitSlotEventFinalBonus.Descriptor.Name);
            Assert.Equal("cubegames_fruit_slots.proto", PFruitSlotEventFinalBonus.Descriptor.File.Name);
            Assert.Contains("\"amount\": \"5\"", new PFruitSlotEventFinalBonus { Place = 1, Amount = 5 }.ToString());
        }
    }
}
