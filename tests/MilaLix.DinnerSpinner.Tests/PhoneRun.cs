/*
 * Runs each job test on the main loop against a local Yelp server, which the static constructor
 * starts once for the whole test assembly. Test parallelization is disabled because the server and
 * the environment variables it sets are shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the app on the phone stand-in, as the README's start command does, with the Yelp replacement on a free port.
static class PhoneRun
{
    static PhoneRun()
    {
        // Binding to port 0 makes the OS choose a free port, which is read and released so the
        // server can take it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        YelpServer.Start(port, "test-key");
        Environment.SetEnvironmentVariable("YELP_API_URL", $"http://127.0.0.1:{port}/");
        // The key matches the one the server was started with.
        Environment.SetEnvironmentVariable("YELP_API_KEY", "test-key");
    }

    /// <summary>
    /// Empty on purpose: calling it triggers the static constructor.
    /// </summary>
    public static void Ready() { }

    public static void Start(string options, Func<Phone, StringWriter, Task> actions) => MainLoop.Run(async () =>
    {
        var output = new StringWriter();
        // Splitting with RemoveEmptyEntries turns "" into no options at all.
        var phone = new Phone(output, options.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        phone.Start();
        await actions(phone, output);
        phone.Quit();
    });

    public static Task Tap(this Phone phone, string text)
    {
        // First throws if no tappable line contains the text, which fails the test.
        var line = phone.Screen().First(l => l.StartsWith("[") && l.Contains(text));
        // Takes the text between the brackets as the tap target: "[2] Spin for Dinner" has ']' at
        // index 2, so Substring(1, 1) gives "2" and the command is "tap 2".
        return phone.Act("tap " + line.Substring(1, line.IndexOf(']') - 1));
    }
}
