/*
 * Keeps one copy of an app per loopback port. RunAsync looks for an active listener on the port:
 * if one exists, it connects once to wake that copy and calls the exiting callback; otherwise it
 * starts a BackgroundWorker that accepts connections and raises activating for each one. Exit ends
 * that loop by setting the static flags and then connecting, because AcceptTcpClient blocks until
 * a client arrives.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace syralix
{
    public class ProcessExlusion
    {
        private static bool exiting = false;
        private static bool reporting = true;
        private static BackgroundWorker _backgroundWorker;
        private static int _port;

        public static Task RunAsync(int port, Action activating, Action exiting)
        {
            // Checked before the task starts, so 9999 throws synchronously while 10000 and 65535
            // pass.
            if (port < 10000 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("port", "请使用以下任意端口号:10000~65535");
            }
            return Task.Run(() =>
            {
                if (IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(d => d.Port == port))
                {
                    TcpClient tcpClient = new TcpClient("127.0.0.1", port);
                    tcpClient.Close();

                    // This is the parameter, which hides the static field of the same name.
                    exiting?.Invoke();

                    return;
                }
                // Only the first call that finds the port free starts a listener in this process.
                if (_backgroundWorker == null)
                {
                    _port = port;
                    _backgroundWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                    _backgroundWorker.DoWork += BackgroundWorker_DoWork;
                    _backgroundWorker.ProgressChanged += (s, e) => { activating?.Invoke(); };
                    _backgroundWorker.RunWorkerCompleted += (s, e) =>
                    {
                        _backgroundWorker.Dispose();
                        // Another copy took the port first, so this one exits as if it had found the listener.
                        if (e.Error is SocketException { SocketErrorCode: SocketError.AddressAlreadyInUse })
                        {
                            exiting?.Invoke();
                        }
                    };
                    _backgroundWorker.RunWorkerAsync(_port);
                }
            });
        }

        public static void Exit()
        {
            // A copy that never started a listener has none to end.
            if (_backgroundWorker == null)
            {
                return;
            }
            exiting = true;
            // Cleared before connecting so that Exit's own connection does not trigger activating.
            reporting = false;

            TcpClient tcpClient = new TcpClient("127.0.0.1", _port);
            tcpClient.Close();
        }

        private static void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TcpListener tcpListener = new TcpListener(IPAddress.Parse("127.0.0.1"), (Int32)e.Argument);
            tcpListener.Start();

            while (!exiting)
            {
                tcpListener.AcceptTcpClient().Close();
                if (reporting)
                {
                    _backgroundWorker.ReportProgress(0);
                }
            }
            tcpListener.Stop();
        }
    }
}
