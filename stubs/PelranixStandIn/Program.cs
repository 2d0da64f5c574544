// Stand-in for the switch-input program that drives BelteDex. It opens the two shared-memory
// channels from the other side through the project's own library (PelranixComnMemThreadBase):
// it prints and answers every request the browser writes on BrowserToPelranix, and sends each
// line typed on its standard input to the browser as a PelranixToBrowser command.
namespace PelranixStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using Pelranix.Common.CommonMemory;

    /// <summary>
    /// One channel, seen from the input program's side.
    /// </summary>
    public class Channel : PelranixComnMemThreadBase
    {
        private readonly string id;

        public Channel(string id)
        {
            this.id = id;
        }

        protected override string GetId()
        {
            return id;
        }

        protected override int GetWriteMemSize()
        {
            return 0;
        }

        protected override int GetReadMemSize()
        {
            return 1024 * 10;
        }
    }

    public static class Program
    {
        /// <summary>
        /// What the browser reads back at most (BrowserToPelranix.GetReadMemSize), NUL included.
        /// </summary>
        private const int BROWSER_READ_SIZE = 1024 * 10;

        /// <summary>
        /// The pages StudyUrl reported, newest first, each as "title\turl".
        /// </summary>
        private static readonly List<string> studied = new List<string>();

        public static int Main()
        {
            Channel requests = new Channel("BrowserToPelranix");
            Channel indicates = new Channel("PelranixToBrowser");
            if (!requests.Initialize() || !indicates.Initialize())
            {
                Console.Error.WriteLine("共有メモリを開けません");
                return 1;
            }
            Thread server = new Thread(() => Serve(requests));
            server.IsBackground = true;
            server.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "")
                {
                    continue;
                }
                string reply = indicates.SyncMemWriteAndRead(line + "\n");
                Console.WriteLine("> " + line + " : " + (reply == null ? "(応答なし)" : reply.TrimEnd('\n')));
                if (line == "Exit" && reply == "OK\n")
                {
                    return 0;
                }
            }
            // With the input closed it goes on answering until the browser ends.
            server.Join();
            return 0;
        }

        private static void Serve(Channel requests)
        {
            while (true)
            {
                string request = requests.SyncMemReadInfinite();
                if (request == null)
                {
                    continue;
                }
                Console.WriteLine("< " + request.Replace("\n", "\\n"));
                requests.SyncMemWrite(Answer(request));
                if (request.StartsWith("EndBrowser("))
                {
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// "OK\n", or the "UrlCandidates" reply when the request asks for them.
        /// </summary>
        public static string Answer(string request)
        {
            string reply = "OK\n";
            foreach (string command in request.Split('\n'))
            {
                string argument = Argument(command);
                if (command.StartsWith("StudyUrl(") && argument != null)
                {
                    studied.Remove(argument);
                    studied.Insert(0, argument);
                }
                else if (command.StartsWith("GetUrlCandidates(") && argument != null)
                {
                    StringBuilder candidates = new StringBuilder("UrlCandidates\n");
                    int count = int.Parse(argument);
                    for (int i = 0; i < studied.Count && i < count; i++)
                    {
                        if (Encoding.UTF8.GetByteCount(candidates.ToString() + studied[i] + "\n") >= BROWSER_READ_SIZE)
                        {
                            break;
                        }
                        candidates.Append(studied[i] + "\n");
                    }
                    reply = candidates.ToString();
                }
            }
            return reply;
        }

        private static string Argument(string command)
        {
            int start = command.IndexOf('(');
            if (start < 0 || !command.EndsWith(")"))
            {
                return null;
            }
            return command.Substring(start + 1, command.Length - start - 2);
        }
    }
}
