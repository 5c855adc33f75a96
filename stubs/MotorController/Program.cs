// Stand-in for the motor controller that ScannerLink (OblaRa.XYScanner) drives: a TCP server on 127.0.0.1
// speaking ScannerLink's plain-text protocol, one reply ending with CR per command. It answers the
// commands ScannerLink sends, remembers the positions and values it is sent and reports them back
// (Z as the sum of the relative Zmove steps); a command it does not know gets "UNMATCHED".
// Usage: MotorController.exe [port (4001)] [seconds (120)]. It prints "listening <port>" when ready
// and stops when a client that sent commands disconnects, or after the given seconds.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MotorController
{
    internal static class Program
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4001;
            int seconds = args.Length > 1 ? int.Parse(args[1]) : 120;
            var deadline = new Timer(_ => Environment.Exit(0), null, seconds * 1000, Timeout.Infinite);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening " + port);
            Console.Out.Flush();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    if (Serve(client.GetStream()))
                        break;
                }
            }
            listener.Stop();
            GC.KeepAlive(deadline);
            return 0;
        }

        /// <summary>
        /// Answers each read until the client disconnects; true when it sent any command. Commands
        /// come with or without a trailing CR, one at a time.
        /// </summary>
        private static bool Serve(NetworkStream stream)
        {
            bool served = false;
            var buffer = new byte[1024];
            int length;
            while ((length = Read(stream, buffer)) > 0)
            {
                var reply = new StringBuilder();
                foreach (string command in Encoding.ASCII.GetString(buffer, 0, length).Split('\r'))
                {
                    if (command.Trim().Length > 0)
                        reply.Append(Answer(command.Trim())).Append('\r');
                }
                byte[] bytes = Encoding.ASCII.GetBytes(reply.ToString());
                stream.Write(bytes, 0, bytes.Length);
                served = true;
            }
            return served;
        }

        private static int Read(NetworkStream stream, byte[] buffer)
        {
            try
            {
                return stream.Read(buffer, 0, buffer.Length);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static string Value(string name)
        {
            return values.TryGetValue(name, out string value) ? value : "0";
        }

        /// <summary>
        /// X is reported with the opposite sign (XPOS ?, GetErr), as ScannerLink expects.
        /// </summary>
        internal static string Answer(string command)
        {
            string[] parts = command.Split(new[] { ' ' }, 2);
            string name = parts[0].ToUpperInvariant();
            string argument = parts.Length > 1 ? parts[1].Trim() : null;
            switch (name)
            {
                case "CAMTYPE":
                    return "OK: MotorController";
                case "VERSION":
                    return "OK: 1.0";
                case "CONNCHK":
                case "ZSTOP":
                    return "OK";
                case "START":
                    return "Entered the scanning state";
                case "STOP":
                    return "Stop scanning state";
                case "SHUTDOWN":
                    return "MasterShutdown";
                case "ZMOV":
                    return "YES 0";
                case "LINEMOV":
                    return "YES";
                case "WAITFORINPUT":
                    return "OK 0";
                case "GETERR":
                    return "OK " + (-int.Parse(Value("XPOS")));
                case "GETYPOS":
                    return "OK " + Value("YPOS");
                case "ZMOVPOS":
                    return "OK " + Value("ZMOVPOS");
                case "ZMOVE" when argument != null:
                    // Z moves are relative: the position is the sum of the moves.
                    values["ZMOVPOS"] = (long.Parse(Value("ZMOVPOS")) + long.Parse(argument)).ToString();
                    return "OK";
                case "XPOS" when argument == "?":
                    return "OK " + (-int.Parse(Value("XPOS")));
                case "YPOS" when argument == "?":
                    return "OK " + Value("YPOS");
                case "CCR_NO": case "RIGHT": case "LEFT": case "UP": case "DOWN": case "OUT4":
                case "ACCEL1": case "FNDECEL": case "ALLOC": case "LINEPITCH": case "SCANPOS":
                case "LINESTART": case "JITTERPITCH": case "SCANSPEED": case "JITTERSPEED":
                case "XPOS": case "YPOS": case "ZDEST": case "ZMOVE": case "CONTROL":
                case "STARTMODE": case "ROT": case "JITTERMODE": case "JITTER":
                    if (argument == null)
                        return "UNMATCHED";
                    values[name] = argument;
                    return "OK";
                default:
                    return "UNMATCHED";
            }
        }
    }
}
