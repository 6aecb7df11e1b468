// Stands in for a driver board (the microcontroller a driver talks to): it answers the studio's
// line commands, keeps the effectors registered on it and logs what it is driven to on stderr.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Arguments: [--port N] [--version V] [--no-commands]. With a port it connects to the studio on
/// 127.0.0.1 as a network client, otherwise it talks on stdin/stdout.
/// </summary>
public static class DriverBoard
{
    public static int Main(string[] args)
    {
        string version = "0.5.0b";
        int port = 0;
        bool acceptsCommands = true;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--version": version = args[++i]; break;
                case "--port": port = int.Parse(args[++i]); break;
                case "--no-commands": acceptsCommands = false; break;
                default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
            }
        }

        if (port == 0)
        {
            Console.Out.NewLine = "\n";
            Serve(Console.In, Console.Out, version, acceptsCommands);
            return 0;
        }
        // A networked board connects again whenever the studio drops it.
        while (true)
        {
            using (TcpClient client = Connect(port))
            {
                StreamWriter output = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                try
                {
                    Serve(new StreamReader(client.GetStream()), output, version, acceptsCommands);
                }
                catch (IOException)
                {
                    Log("closed");
                }
            }
        }
    }

    /// <summary>
    /// Answers the studio's lines until the link closes; a board starts with no effectors.
    /// </summary>
    private static void Serve(TextReader input, TextWriter output, string version, bool acceptsCommands)
    {
        Log("ready");
        Dictionary<string, bool?> effectors = new Dictionary<string, bool?>();
        for (string line = input.ReadLine(); line != null; line = input.ReadLine())
        {
            string[] words = line.TrimEnd('\r').Split(' ', 3);
            if (words[0] == "handshake")
            {
                output.WriteLine("handshake " + version + (acceptsCommands ? " commands" : " nocommands"));
                Log("handshake");
            }
            else if (!acceptsCommands)
            {
                Log("ignored " + line);
            }
            else if (words[0] == "clear")
            {
                effectors.Clear();
                Log("cleared");
            }
            else if (line.StartsWith("register onoff ") && words.Length == 3 && words[2].Length > 2)
            {
                string id = words[2].Substring(2);
                effectors[id] = words[2][0] == '1';
                Log("registered onoff " + id + (effectors[id] == true ? " on" : " off"));
            }
            else if (line.StartsWith("register trigger ") && words.Length == 3)
            {
                effectors[words[2]] = null;
                Log("registered trigger " + words[2]);
            }
            else if (words[0] == "set" && words.Length == 3)
            {
                string id = words[2];
                if (effectors.TryGetValue(id, out bool? on) && on.HasValue)
                {
                    effectors[id] = words[1] == "1";
                    Log(id + (effectors[id] == true ? " on" : " off"));
                }
                else
                {
                    Log("no on/off effector " + id);
                }
            }
            else if (words[0] == "fire" && words.Length >= 2)
            {
                string id = line.Substring(5);
                Log(effectors.TryGetValue(id, out bool? on) && !on.HasValue ? id + " fired" : "no trigger effector " + id);
            }
            else if (words[0] == "remove" && words.Length >= 2)
            {
                effectors.Remove(line.Substring(7));
                Log("removed " + line.Substring(7));
            }
            else
            {
                output.WriteLine("error unknown command: " + line);
                Log("error " + line);
            }
        }
        Log("closed");
    }

    /// <summary>
    /// Tries to reach the studio until it listens, like a board that retries after booting.
    /// </summary>
    private static TcpClient Connect(int port)
    {
        while (true)
        {
            try
            {
                return new TcpClient("127.0.0.1", port);
            }
            catch (SocketException)
            {
                Thread.Sleep(200);
            }
        }
    }

    private static void Log(string message)
    {
        Console.Error.WriteLine(message);
    }
}
