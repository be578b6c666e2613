// Stand-in for the helper and analytics processes: sends one message to a pipe, or prints the
// messages that a pipe receives. Pipe names get the session id appended, as the overlay does.
using System;
using System.Diagnostics;
using System.Threading;
using HP.Omen.Core.Common.PipeUtility;
using Newtonsoft.Json;

namespace PipeTool
{
    /// <summary>
    /// PipeTool send &lt;pipe&gt; &lt;funcType&gt; &lt;parameter&gt; | PipeTool listen &lt;pipe&gt;
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 4 && args[0] == "send")
            {
                var client = new PipeClientV3(args[1] + Process.GetCurrentProcess().SessionId);
                client.SendMsg(new PerseusRevMsg { FuncType = int.Parse(args[2]), SendParameter = args[3] });
                return 0;
            }
            if (args.Length == 2 && args[0] == "listen")
            {
                var server = new PipeServerV3(args[1] + Process.GetCurrentProcess().SessionId, message => Console.WriteLine(JsonConvert.SerializeObject(message)));
                server.StartServer();
                Thread.Sleep(Timeout.Infinite);
            }
            Console.Error.WriteLine("usage: PipeTool send <pipe> <funcType> <parameter> | PipeTool listen <pipe>");
            return 2;
        }
    }
}
