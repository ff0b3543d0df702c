/*
 * Tests the program's helpers with xUnit: an AES128 round trip on mixed Chinese and Latin text, a
 * FormatException for input that is not Base64, and MD5 and SHA1 results as uppercase hex. It also
 * checks that SystemId stays the same across calls and is kept AES128-encrypted in a file, and
 * that ProcessExlusion allows only one copy per loopback TCP port. The ProcessExlusion tests get
 * their ports from FreePort and call Exit at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace syralix.Tests
{
    public class SyralixTests
    {
        [Fact]
        public void AES128_DecryptionReversesEncryption_AndRejectsTextThatIsNotBase64()
        {
            Assert.Equal("图书借阅 text", AES128.Decryption(AES128.Encryption("图书借阅 text")));
            Assert.Throws<FormatException>(() => AES128.Decryption("not base64!"));
        }

        [Fact]
        public void MD5_And_SHA1_GiveUppercaseHex()
        {
            // These are the well-known digests of "abc", so the test also pins the encoding and
            // the uppercase hex form.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", MD5.Encryption("abc"));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", SHA1.Encryption("abc"));
        }

        [Fact]
        public void SystemId_IsStableAndStoredEncryptedInItsFile()
        {
            var id = SystemId.Get();
            Assert.Equal(id, SystemId.Get());

            // The file sits under a syralix folder in the common application data folder and is
            // named by the MD5 of "syralix". Its text must decrypt to the same id, so Get has to
            // write the file.
            var fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\syralix\" + MD5.Encryption("syralix") + ".si";
            Assert.Equal(id.ToString(), AES128.Decryption(File.ReadAllText(fileName)));
        }

        [Fact]
        public async Task ProcessExlusion_SecondCopyExitsAndWakesTheFirst()
        {
            var port = FreePort();
            var activated = new TaskCompletionSource();
            var exited = false;

            await ProcessExlusion.RunAsync(port, () => activated.TrySetResult(), () => exited = true);
            // Polls every 50 ms, for up to 10 s, until a listener appears on the port, so the
            // second call below meets a running first copy.
            var deadline = DateTime.Now.AddSeconds(10);
            while (!IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(d => d.Port == port) && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }
            Assert.False(exited);

            var secondExited = false;
            await ProcessExlusion.RunAsync(port, null, () => secondExited = true);

            Assert.True(secondExited);
            // The first copy's activation callback must fire within 10 s of the second call.
            Assert.Same(activated.Task, await Task.WhenAny(activated.Task, Task.Delay(10000)));
            ProcessExlusion.Exit();
        }

        [Fact]
        public async Task ProcessExlusion_SecondCopyExitsWithoutError()
        {
            var port = FreePort();
            var firstCopy = new TcpListener(IPAddress.Loopback, port);
            firstCopy.Start();
            // A fresh load of the library stands for the second copy's own process.
            var secondCopy = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(ProcessExlusion).Assembly.Location).GetType(typeof(ProcessExlusion).FullName!)!;
            var exited = false;

            // The type comes from a separate load context, so it is called through reflection and
            // has its own static state.
            await (Task)secondCopy.GetMethod(nameof(ProcessExlusion.RunAsync))!.Invoke(null, new object?[] { port, null, (Action)(() => exited = true) })!;
            secondCopy.GetMethod(nameof(ProcessExlusion.Exit))!.Invoke(null, null);

            Assert.True(exited);
            firstCopy.Stop();
        }

        [Fact]
        public void ProcessExlusion_RefusesPortsOutsideTheRange()
        {
            // The lambda discards the task, so RunAsync must throw before it returns one.
            Assert.Throws<ArgumentOutOfRangeException>(() => { _ = ProcessExlusion.RunAsync(9999, null, null); });
        }

        private static int FreePort()
        {
            while (true)
            {
                // Port 0 lets the system choose a free port. The loop keeps only ports of 10000 or
                // more, because 9999 is refused.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                if (port >= 10000)
                {
                    return port;
                }
            }
        }
    }
}
