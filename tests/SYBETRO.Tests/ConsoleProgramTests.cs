/*
 * Starts the built console program as a child process and checks that it sends one request to each
 * of two servers, prints the expected log lines and ends with exit code 0 once Enter is written to
 * its input. It reaches both servers through a loopback listener that it is told to use as its
 * HTTP proxy. The accept loop hands every connection to Answer, which records a "host path" string
 * in a shared BlockingCollection that the test takes from with timeouts. The process's event
 * handlers put output and error lines into a shared queue, which is also printed in every failure
 * message.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace SYBETRO.Tests
{
    // Runs the built console program (src/Sybetro) against a listener made here, which it reaches
    // as its HTTP proxy, with the stand-in stubs/trk first on PATH.
    public class ConsoleProgramTests
    {
        /// <summary>
        /// Reads a named value from the test assembly's AssemblyMetadataAttribute entries; Single
        /// throws if the key is absent or appears more than once.
        /// </summary>
        static string Metadata(string key) => typeof(ConsoleProgramTests).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;

        [Fact]
        public async Task AsksBothServersLogsAndEndsOnEnter()
        {
            var requests = new BlockingCollection<string>();
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint once
            // Start has run.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    // Stop in the finally block makes the pending accept throw, and that ends this
                    // loop.
                    try { client = await listener.AcceptTcpClientAsync(); } catch { return; }
                    _ = Task.Run(() => Answer(client, requests)); // each connection on its own
                }
            });

            var output = new ConcurrentQueue<string>();
            var start = new ProcessStartInfo("dotnet", $"\"{Path.GetFullPath(Metadata("ConsoleProgram"))}\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8, UseShellExecute = false,
            };
            // The other proxy variables are removed so that the lowercase http_proxy set below is
            // the only proxy setting the child has.
            foreach (var name in new[] { "HTTP_PROXY", "https_proxy", "HTTPS_PROXY", "no_proxy", "NO_PROXY", "all_proxy", "ALL_PROXY" })
                start.Environment.Remove(name);
            start.Environment["http_proxy"] = $"http://127.0.0.1:{port}";
            // The stubs folder goes first on PATH, so a program named trk is found there before
            // anywhere else.
            start.Environment["PATH"] = Path.Combine(Path.GetFullPath(Metadata("RepositoryRoot")), "stubs")
                + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");

            using var child = new Process { StartInfo = start };
            child.OutputDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
            child.ErrorDataReceived += (_, e) => { if (e.Data != null) output.Enqueue("stderr: " + e.Data); };
            try
            {
                child.Start();
                // Reading can only begin after Start; from then on the handlers fill output in the
                // background.
                child.BeginOutputReadLine();
                child.BeginErrorReadLine();

                var seen = new string[2];
                for (int i = 0; i < 2; i++)
                    Assert.True(requests.TryTake(out seen[i], 20000), "no request came; output:\n" + string.Join("\n", output));
                Assert.Contains("settings /products/upload-server", seen);
                Assert.Contains("api /sybetro/upload-sales", seen);

                // Polls every 100 ms for up to 10 s, because the log lines arrive asynchronously
                // through the handlers.
                var deadline = DateTime.UtcNow.AddSeconds(10);
                bool Logged() => output.Contains("trk: started (stand-in)")
                              && output.Any(l => l.EndsWith("  - Обновление цены"))
                              && output.Any(l => l.EndsWith("  - Отправка на сервер"));
                while (!Logged() && DateTime.UtcNow < deadline) await Task.Delay(100);
                Assert.True(Logged(), "log lines missing:\n" + string.Join("\n", output));

                // A blank line stands for Enter; the program must then exit within 10 s with code
                // 0.
                child.StandardInput.WriteLine();
                child.StandardInput.Flush();
                Assert.True(child.WaitForExit(10000), "the program did not end after Enter");
                Assert.Equal(0, child.ExitCode);
            }
            finally
            {
                // Kill(true) also ends the child's own child processes; InvalidOperationException
                // comes when there is no process to kill.
                try { if (!child.HasExited) child.Kill(true); } catch (InvalidOperationException) { }
                listener.Stop();
            }
        }

        // Reads the request line and Host header, records "host path", answers 200 and closes.
        static void Answer(TcpClient client, BlockingCollection<string> requests)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var target = (reader.ReadLine() ?? "").Split(' ').ElementAtOrDefault(1) ?? "";
                string host = null, line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
                var uri = target.StartsWith("http://") ? new Uri(target) : null; // proxy form
                // The Host header wins over the URI's host, so the example above with "Host:
                // settings" is recorded as "settings /products/upload-server".
                requests.Add($"{host ?? uri?.Host} {uri?.AbsolutePath ?? target}");
                // Content-Length 11 matches the 11 ASCII bytes of the JSON body, and Connection:
                // close tells the client not to reuse the socket.
                var reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: 11\r\nConnection: close\r\n\r\n{\"ok\":true}");
                stream.Write(reply, 0, reply.Length);
            }
        }
    }
}
