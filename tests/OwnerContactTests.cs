/*
 * Checks that a ContactProperties notification with id 0 sets the device's internal and external
 * owner contacts, while other ids are ignored.
 */
using System.Threading.Tasks;
using LocalApi;
using Xunit;

namespace Device.UcOne.Tests
{
    public class OwnerContactTests
    {
        private static string Properties(int id, string externalTel)
        {
            // Builds one property entry. The first key is upper-cased, so the test expects keys to
            // be matched regardless of case.
            string Property(string key, string value) => "{\"property\":{\"key\":\"" + key + "\",\"value\":\"" + value + "\"}}";
            return "{\"notification\":{\"event\":\"ContactProperties\",\"parameters\":{\"id\":" + id + ",\"properties\":[" +
                   Property(af.ao.C().ToUpperInvariant(), "Doe") + "," + Property(af.ao.c(), "Jane") + "," +
                   Property(af.ao.D(), "123") + "," + Property(af.ao.d(), externalTel) + "]}}}";
        }

        [Fact]
        public async Task IdZeroSetsTheOwnerContactsWithTheConfiguredCountryCode()
        {
            using var api = new LocalApiServer();
            var device = await Harness.ReadyDevice("+44 20 7123 4567");
            var hub = Harness.Telephony(device).CallHub;

            await api.Send(Properties(1, "999"));
            // The NewCall sent after the id-1 properties acts as a marker: once its call appears,
            // the earlier message has been handled, so the null check is meaningful.
            await api.Send("{\"notification\":{\"event\":\"NewCall\",\"parameters\":{\"address\":\"1@host\",\"state\":\"" + af.ao.H() + "\"}}}");
            await Harness.Until(() => hub.Calls.Count == 1);
            Assert.Null(device.OwnerContactInt);

            await api.Send(Properties(0, "2071234"));
            await Harness.Until(() => device.OwnerContactExt != null);
            Assert.Equal(("123", "Doe" + af.ao.e() + "Jane"), (device.OwnerContactInt.Phone, device.OwnerContactInt.Name));
            // Country code 44 from the configured "+44 20 7123 4567" is put before "2071234",
            // giving "442071234" after the af.ao.E() value.
            Assert.Equal(af.ao.E() + "442071234", device.OwnerContactExt.Phone);
            await device.Unload(false);
        }
    }
}
