namespace BotTangoSerial
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Ports;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using JalveVio.Bottango.UI;
    using JalveVio.Core.Events;

    /// <summary>
    /// One driver: its link to a board over a serial port or a network socket, the handshake, and
    /// the effectors registered on the board. Lines are read on a background thread and handled
    /// in Update, on the studio's main thread.
    /// </summary>
    public class SerialController
    {
        public const string RequiredDriverVersion = "0.5.0b";
        const float HandshakeTimeout = 3f;

        internal readonly List<SerialEffector> effectors = new List<SerialEffector>();

        /// <summary>
        /// The last lines the board sent, oldest first; OnLog tells of each new one.
        /// </summary>
        public readonly List<string> log = new List<string>();
        public event Action<string> OnLog;
        internal SerialControllerMetaData metaData;

        /// <summary>
        /// The serial port this driver holds open, or "tcp:" and the network port it listens on.
        /// </summary>
        internal string openPort;
        internal Task closing = Task.CompletedTask;
        internal float retryTime;

        private SerialPort serialPort;
        private TcpListener listener;
        private TcpClient client;
        private Action<string> writeLine;
        private ConcurrentQueue<string> received;
        private float handshakeTime;
        private string reportedPort = "", reportedError = "";

        public SerialEffector AddEventCaster(OnOffEventCasterHardwareConfiguration configuration)
        {
            return AddEffector(configuration);
        }

        public SerialEffector AddEventCaster(TriggerEventCasterHardwareConfiguration configuration)
        {
            return AddEffector(configuration);
        }

        private SerialEffector AddEffector(ISerialHardwareConfiguration configuration)
        {
            SerialEffector effector = new SerialEffector(this, configuration);
            effectors.Add(effector);
            return effector;
        }

        /// <summary>
        /// Takes the effector off this driver and clears it on the board.
        /// </summary>
        public void RemoveEffector(SerialEffector effector)
        {
            if (effectors.Remove(effector))
            {
                SendCommand("remove " + effector.configuration.identifier);
            }
        }

        /// <summary>
        /// Moves an effector here from its driver, registering it here if it was started.
        /// </summary>
        internal void Adopt(SerialEffector effector)
        {
            effector.Controller.RemoveEffector(effector);
            effector.Controller = this;
            effectors.Add(effector);
            if (effector.started)
            {
                effector.Start();
            }
        }

        internal bool IsOpen => openPort != null;

        internal void SetStatus(SerialControllerStatus status)
        {
            if (metaData.Status != status || reportedPort != metaData.LastOpenedPort || reportedError != metaData.errorString)
            {
                metaData.Status = status;
                reportedPort = metaData.LastOpenedPort;
                reportedError = metaData.errorString;
                EventsManager.Instance.SendEvent(new UIEvent_ControllerStatusChanged(this));
            }
        }

        internal void OpenSerial(string portName)
        {
            metaData.LastOpenedPort = portName;
            SerialPort port = null;
            try
            {
                port = new SerialPort(portName, metaData.BaudRate) { NewLine = "\n", WriteTimeout = 1000 };
                port.Open();
            }
            // Elsewhere than on Windows the cause is the errno: 13 access denied, 16 in use.
            catch (UnauthorizedAccessException e) when (e.InnerException == null || e.InnerException.HResult == 13 || e.InnerException.HResult == 16)
            {
                SetStatus(SerialControllerStatus.PortIsBusy);
                return;
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is InvalidOperationException || e is UnauthorizedAccessException)
            {
                metaData.errorString = e is UnauthorizedAccessException ? e.InnerException.Message : e.Message;
                SetStatus(SerialControllerStatus.CantOpenPort);
                return;
            }
            serialPort = port;
            openPort = portName;
            writeLine = port.WriteLine;
            BeginHandshake(port.ReadLine);
        }

        internal void OpenNetwork()
        {
            metaData.LastOpenedPort = metaData.networkPort.ToString();
            TcpListener newListener = null;
            try
            {
                newListener = new TcpListener(IPAddress.Any, metaData.networkPort);
                newListener.Start();
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.AddressAlreadyInUse)
            {
                newListener.Stop();
                SetStatus(SerialControllerStatus.PortIsBusy);
                return;
            }
            catch (Exception e) when (e is SocketException || e is ArgumentException)
            {
                if (newListener != null)
                {
                    newListener.Stop();
                }
                metaData.errorString = e.Message;
                SetStatus(SerialControllerStatus.CantOpenPort);
                return;
            }
            listener = newListener;
            openPort = "tcp:" + metaData.networkPort;
            SetStatus(SerialControllerStatus.WaitingForNetworkConnection);
        }

        private void BeginHandshake(Func<string> readLine)
        {
            ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
            received = queue;
            Thread reader = new Thread(() =>
            {
                try
                {
                    for (string line = readLine(); line != null; line = readLine())
                    {
                        queue.Enqueue(line.TrimEnd('\r'));
                    }
                }
                catch (Exception)
                {
                    // The link broke or was closed; the null below says so.
                }
                queue.Enqueue(null);
            });
            reader.IsBackground = true;
            reader.Start();

            handshakeTime = 0f;
            SetStatus(SerialControllerStatus.WaitingForHandshake);
            Write("handshake");
        }

        /// <summary>
        /// Accepts a board's network connection, handles the lines received and times the handshake.
        /// </summary>
        internal void Update(float deltaTime)
        {
            if (listener != null && client == null && listener.Pending())
            {
                client = listener.AcceptTcpClient();
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { NewLine = "\n", AutoFlush = true };
                writeLine = writer.WriteLine;
                BeginHandshake(reader.ReadLine);
            }

            ConcurrentQueue<string> queue = received;
            while (queue != null && queue == received && queue.TryDequeue(out string line))
            {
                if (line == null)
                {
                    // The board went away (reset or unplugged): reconnect after the retry interval.
                    Close();
                    SetStatus(SerialControllerStatus.Resetting);
                }
                else
                {
                    if (log.Count == 500)
                    {
                        log.RemoveAt(0);
                    }
                    log.Add(line);
                    if (OnLog != null)
                    {
                        OnLog.Invoke(line);
                    }
                    HandleLine(line);
                }
            }

            if (metaData.Status == SerialControllerStatus.WaitingForHandshake)
            {
                handshakeTime += deltaTime;
                if (handshakeTime > HandshakeTimeout)
                {
                    Close();
                    SetStatus(SerialControllerStatus.HandshakeTimedOut);
                }
            }
        }

        private void HandleLine(string line)
        {
            string[] words = line.Split(' ', 3);
            if (words[0] == "handshake" && words.Length == 3 && metaData.Status == SerialControllerStatus.WaitingForHandshake)
            {
                metaData.DriverVersion = words[1];
                if (words[1] != RequiredDriverVersion)
                {
                    Close();
                    SetStatus(SerialControllerStatus.BadVersion);
                }
                else if (words[2] != "commands")
                {
                    // The port stays open: the board's log can still be watched.
                    SetStatus(SerialControllerStatus.NotAcceptingCommands);
                }
                else
                {
                    metaData.LastSuccessfulPort = metaData.LastOpenedPort;
                    SetStatus(SerialControllerStatus.Connected);
                    SendCommand("clear");
                    foreach (SerialEffector effector in effectors.ToArray())
                    {
                        if (effector.started)
                        {
                            SendCommand(effector.configuration.GetRegisterCommand());
                        }
                    }
                }
            }
            else if (words[0] == "error")
            {
                GiveUp(SerialControllerStatus.MiscError, line.Substring(words[0].Length).Trim());
            }
        }

        /// <summary>
        /// Sends a command to the board if it is connected and accepts commands.
        /// </summary>
        internal void SendCommand(string command)
        {
            if (metaData.Status == SerialControllerStatus.Connected && IsOpen)
            {
                Write(command);
            }
        }

        private void Write(string line)
        {
            try
            {
                writeLine(line);
            }
            catch (Exception e) when (e is IOException || e is TimeoutException || e is InvalidOperationException || e is ObjectDisposedException)
            {
                GiveUp(SerialControllerStatus.CommandUndelivered, e.Message);
            }
        }

        /// <summary>
        /// Sets the driver not live after an error it cannot go on from.
        /// </summary>
        private void GiveUp(SerialControllerStatus status, string error)
        {
            metaData.errorString = error;
            metaData.Disabled = true;
            Close();
            SetStatus(status);
        }

        /// <summary>
        /// Closes the port or socket on a background task (a port can take long to close); a live
        /// driver tries again after the retry interval.
        /// </summary>
        internal void Close()
        {
            if (!IsOpen)
            {
                return;
            }
            SerialPort port = serialPort;
            TcpClient oldClient = client;
            TcpListener oldListener = listener;
            serialPort = null;
            client = null;
            listener = null;
            received = null;
            writeLine = null;
            openPort = null;
            retryTime = SerialCommsManager.RetryInterval;
            closing = Task.Run(() =>
            {
                if (port != null)
                {
                    port.Close();
                }
                if (oldClient != null)
                {
                    oldClient.Close();
                }
                if (oldListener != null)
                {
                    oldListener.Stop();
                }
            });
        }
    }
}
