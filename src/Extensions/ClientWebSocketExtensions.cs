using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Device.UcOne.Properties;
using UC.Common.Extensions;

namespace Device.UcOne.Extensions {
    public static class ClientWebSocketExtensions {
        /// <summary>
        /// Reassembles each message from one or more frames before passing it on, so the callback
        /// always receives whole messages decoded with the given encoding (UTF-8 by default).
        /// </summary>
        public static async Task ReadForeverAsync(this ClientWebSocket ws, CancellationToken ct, Func<string, Task> onDataAsync, int chunk = 8192, Encoding encoding = null) {
            encoding ??= Encoding.UTF8;
            // One buffer is reused for every receive; its bytes are copied out before the next
            // ReceiveAsync overwrites them.
            var buffer = new ArraySegment<byte>(new byte[chunk]);
            var tcs = ct.WhenCanceled();
            while (!ct.IsCancellationRequested) {
                using var ms = new MemoryStream();
                WebSocketReceiveResult result;
                do {
                    var recvTask = ws.ReceiveAsync(buffer, CancellationToken.None);
                    // Racing the receive against the cancellation task stops the loop promptly
                    // though the receive takes no token: a canceled receive would abort the
                    // socket that Disconnect still closes.
                    var first = await Task.WhenAny(recvTask, tcs);
                    if (first == tcs)
                        ct.ThrowIfCancellationRequested();
                    result = recvTask.Result;
                    // The app's close frame ends the loop: a closed socket takes no more receives.
                    if (result.MessageType == WebSocketMessageType.Close)
                        return;
                    ms.Write(buffer.Array, buffer.Offset, result.Count);
                } while (!result.EndOfMessage);
                ms.Seek(0, SeekOrigin.Begin);
                using var sr = new StreamReader(ms, encoding);
                // The callback is awaited before the next receive, so messages are handled one at
                // a time and in order.
                await onDataAsync(sr.ReadToEnd());
            }
        }
    }
}
