/*
 * Manages one shared WebSocket connection to the address in the WebSocketUrl configuration
 * setting. Connect closes any existing client before creating a new one, and does nothing when the
 * setting is missing or empty.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Threading.Tasks;
using TouchSocket.Core;
using TouchSocket.Http;
using TouchSocket.Http.WebSockets;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Common
{
    public class WebSocketHelper : ISingletonDependency
    {
        private readonly IConfiguration _configuration;
        private WebSocketClient _client;

        public WebSocketHelper(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public async Task Connect()
        {
            await Task.Run(async () =>
            {
                var wsurl =  _configuration.GetValue<string>("WebSocketUrl");

                if (string.IsNullOrEmpty(wsurl))
                    return;
                if (_client != null)
                {
                    await DisConnect();
                    _client = null;
                }

                _client = new WebSocketClient();
                _client.Setup(wsurl);

                // Connects with a 5000 millisecond timeout inside Task.Run, so the caller's thread
                // is not blocked while it waits.
                _client.Connect(5000);
            });
        }
        public async Task DisConnect()
        {
            await Task.Run(() =>
            {
                // The null-conditional calls mean DisConnect does nothing when no client exists.
                _client?.CloseWithWS("close");
                _client?.Dispose();
                _client = null;
            });
        }
    }
}
