// The start: a short console host that does the host's part for the plug-in. It reads the
// provider's profiles, loads the device (ExternalTel: the first argument), runs its keep-alive every
// few seconds and passes typed commands to its telephony feature.
using System;
using System.Linq;
using System.Threading.Tasks;
using Device.UcOne;
using UC.Common;
using UC.Common.Device;
using UC.Common.Device.Features;

// The provider's user profile and device profiles are read before the device loads, each awaited
// in turn, with a LoginCredentials that carries no values.
var provider = new UcOneProvider();
var user = await provider.GetUserProfile(new LoginCredentials());
Console.WriteLine($"user profile: {user.UserId}, department {user.Department}");
foreach (var profile in await provider.GetDeviceProfiles(new LoginCredentials()))
{
    Console.WriteLine($"device profile: {profile.Id}, {profile.DeviceType}");
}

var device = new UcOneDevice();
// With no command-line argument, FirstOrDefault gives null, so ExternalTel is null for the load.
await device.Load(new DeviceLoadInfo { ExternalTel = args.FirstOrDefault() });
// The cast sits outside any try, so a feature of another type ends the program here with an
// InvalidCastException.
var telephony = (TelephonyFeature<UcOneDevice>)device.GetFeature(FeatureType.Telephony);
// Holds the last readiness line printed; it starts as null so the first report always prints.
string status = null;

// Prints only when the readiness text changes: two calls in a row that both see "device ready"
// print one line.
void ReportReady()
{
    var now = device.IsReady ? "device ready" : $"device not ready ({device.State})";
    if (now != status)
    {
        Console.WriteLine(status = now);
    }
}

// Readiness is reported both before and after the keep-alive, so a change it causes shows at once;
// its errors are printed rather than thrown, so the background loop keeps running.
async Task KeepAlive()
{
    ReportReady();
    try
    {
        await device.KeepAlive();
    }
    catch (Exception e)
    {
        Console.WriteLine("keep-alive error: " + e.Message);
    }
    ReportReady();
}

// Shows the far party: the called contact for an outbound call, the caller otherwise, and a blank
// number when that contact is null.
void Print(Call call)
{
    var other = call.Direction == CallDirection.Outbound ? call.Called : call.Caller;
    Console.WriteLine($"call {call.HostId}: {call.State}, {call.Direction}, {other?.Phone}");
}

// The first keep-alive is awaited before commands are read; after that one runs 5000 ms after each
// previous one ends, until the process exits.
await KeepAlive();
_ = Task.Run(async () =>
{
    while (true)
    {
        await Task.Delay(5000);
        await KeepAlive();
    }
});

Console.WriteLine("commands: dial N, feature N, answer, hangup, hold, unhold, digits D, transfer N, calls, me, quit");
string line;
// End of input ends the loop without unloading the device.
while ((line = Console.ReadLine()) != null)
{
    // Splits into at most two trimmed parts, so "digits 12 34" gives the command "digits" and the
    // argument "12 34"; an empty line gives no words and matches no case.
    var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    var argument = words.ElementAtOrDefault(1);
    // Call commands act on the most recently tracked call, which is null when the hub tracks none.
    var call = telephony.CallHub.Calls.LastOrDefault();
    try
    {
        switch (words.FirstOrDefault())
        {
            case "dial":
                Print(await telephony.MakeCallAsync(new PreparedNumber(argument)));
                break;
            case "feature":
                Print(await telephony.FeatureCall(new PreparedNumber(argument), null));
                break;
            case "answer":
                await telephony.Answer(call);
                break;
            case "hangup":
                await telephony.Hangup(call);
                break;
            case "hold":
                await telephony.Hold(call);
                break;
            case "unhold":
                await telephony.Unhold(call);
                break;
            case "digits":
                await telephony.SendDigits(call, argument);
                break;
            case "transfer":
                await telephony.TransferBlind(call, new PreparedNumber(argument), null);
                break;
            case "calls":
                telephony.CallHub.Calls.ToList().ForEach(Print);
                break;
            case "me":
                Console.WriteLine($"internal: {device.OwnerContactInt?.Phone} {device.OwnerContactInt?.Name}");
                Console.WriteLine($"external: {device.OwnerContactExt?.Phone} {device.OwnerContactExt?.Name}");
                break;
            // Unloads without reset, disposes the provider and returns, which ends the program
            // together with its keep-alive loop.
            case "quit":
                await device.Unload(false);
                provider.Dispose();
                return;
        }
    }
    catch (Exception e)
    {
        // A failing command only prints its message, and the loop reads the next line.
        Console.WriteLine("error: " + e.Message);
    }
}
