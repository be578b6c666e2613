// Stand-in for the outside pipe utility that the selector imports: real named pipes, one
// JSON-encoded message per connection.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace HP.Omen.Core.Common.PipeUtility
{
    /// <summary>
    /// One message on a pipe: what to do, and its parameter (a string, or an object that arrives
    /// as JSON).
    /// </summary>
    public class PerseusRevMsg
    {
        public int FuncType { get; set; }

        public object SendParameter { get; set; }
    }

    /// <summary>
    /// Listens on a named pipe on a background thread until disposed, handing each message
    /// received to the callback.
    /// </summary>
    public abstract class PipeServer : IDisposable
    {
        private readonly string _pipeName;
        private readonly Action<object> _onMessage;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();

        protected PipeServer(string pipeName, Action<object> onMessage)
        {
            _pipeName = pipeName;
            _onMessage = onMessage;
        }

        public void StartServer()
        {
            Task.Run(async () =>
            {
                while (!_cancel.IsCancellationRequested)
                {
                    try
                    {
                        string text;
                        using (var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                        {
                            await pipe.WaitForConnectionAsync(_cancel.Token).ConfigureAwait(false);
                            text = await new StreamReader(pipe).ReadToEndAsync().ConfigureAwait(false);
                        }
                        // A connection that sends nothing is a client checking that the server exists.
                        var message = JsonConvert.DeserializeObject<PerseusRevMsg>(text);
                        if (message != null)
                        {
                            _onMessage(message);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"{_pipeName}: {ex.Message}");
                    }
                }
            });
        }

        public void Dispose()
        {
            _cancel.Cancel();
        }
    }

    /// <summary>
    /// The pipe server that the selector creates.
    /// </summary>
    public class PipeServerV3 : PipeServer
    {
        public PipeServerV3(string pipeName, Action<object> onMessage) : base(pipeName, onMessage)
        {
        }
    }

    /// <summary>
    /// Sends messages to a named pipe server, one connection each.
    /// </summary>
    public abstract class PipeClient
    {
        private const int ConnectTimeoutMilliseconds = 200;
        private readonly string _pipeName;

        protected PipeClient(string pipeName)
        {
            _pipeName = pipeName;
        }

        public bool IsServerExist()
        {
            try
            {
                using (Connect())
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SendMsg(PerseusRevMsg msg)
        {
            using (var writer = new StreamWriter(Connect()))
            {
                writer.Write(JsonConvert.SerializeObject(msg));
            }
        }

        public Task SendMsgAsync(PerseusRevMsg msg)
        {
            return Task.Run(() => SendMsg(msg));
        }

        private NamedPipeClientStream Connect()
        {
            var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out);
            try
            {
                pipe.Connect(ConnectTimeoutMilliseconds);
                return pipe;
            }
            catch
            {
                pipe.Dispose();
                throw;
            }
        }
    }

    /// <summary>
    /// The pipe client that the selector creates for the helper and analytics pipes.
    /// </summary>
    public class PipeClientV3 : PipeClient
    {
        public PipeClientV3(string pipeName) : base(pipeName)
        {
        }
    }
}
