/*
 * Checks the version comparison in Updater and how general.getPageHTML fetches a page, using a
 * small HTTP server on the loopback address that answers one request per connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IEProxySwitch.updates;
using Xunit;

namespace IEProxySwitch.Tests
{
    public class updatesTests
    {
        [Fact]
        public void updateIsAvailableOnlyForNewerVersion()
        {
            Version own = typeof(general).Assembly.GetName().Version;

            // Same major and a higher minor is newer; an equal version is not, so only a strictly
            // greater version counts.
            Assert.True(Updater.isUpdatesAvailable(new Version(own.Major, own.Minor + 1)));
            Assert.False(Updater.isUpdatesAvailable(own));
            Assert.False(Updater.isUpdatesAvailable(new Version(0, 9)));
        }

        [Fact]
        public async Task getPageHTMLReturnsBodyRetriesAfterServerErrorAndNullWhenNothingListens()
        {
            String body = "<IEPS><version>9.9.9.9</version></IEPS>";
            // Port 0 lets the system pick a free port, which is read back on the next line.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;

            // Answers 200, then 500, then 200: one request per connection.
            Task server = Task.Run(() =>
            {
                foreach (String status in new[] { "200 OK", "500 Internal Server Error", "200 OK" })
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        // Reads the request headers up to the blank line before answering.
                        while (reader.ReadLine() != "") { }
                        byte[] response = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Type: text/xml\r\nContent-Length: "
                            + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                        stream.Write(response, 0, response.Length);
                    }
                }
            });

            Assert.Equal(body, general.getPageHTML(5, "http://127.0.0.1:" + port + "/", 1, 0));
            // With 2 as the third argument, this call meets the 500 on the second connection and
            // gets the body from the third.
            Assert.Equal(body, general.getPageHTML(5, "http://127.0.0.1:" + port + "/", 2, 0));
            // Waiting here makes sure all three connections were served; after Stop nothing
            // listens on the port, so the last call gets null.
            await server;
            listener.Stop();

            Assert.Null(general.getPageHTML(5, "http://127.0.0.1:" + port + "/", 2, 10));
        }
    }
}
