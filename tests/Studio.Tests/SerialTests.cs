/*
 * Runs SerialCommsManager controllers against a DriverBoard.dll process started with dotnet,
 * either behind a socat pseudo-terminal or reached over a loopback TCP port, and against port
 * lists with no board at all. Start launches each process and collects its standard error lines
 * into boardLog; TickUntil then runs studio frames in real time until a controller status or a log
 * line appears, for at most five seconds. The tests cover search statuses, handshake results and
 * timeouts, collisions between controllers, and caster registration across a reconnect. Dispose
 * destroys the manager before stopping any processes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BotTangoSerial;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using UnityEngine;
using Xunit;

/// <summary>
/// Drivers connected to the driver board stand-in: over a socat pseudo-terminal or on 127.0.0.1.
/// </summary>
public class SerialTests : IDisposable
{
    private readonly SerialCommsManager manager;
    private readonly List<Process> processes = new List<Process>();
    /// <summary>
    /// ErrorDataReceived runs on thread-pool threads, so board lines go into a concurrent queue
    /// that the test thread reads.
    /// </summary>
    private readonly ConcurrentQueue<string> boardLog = new ConcurrentQueue<string>();

    public SerialTests()
    {
        new EventsManager();
        new StudioUndo();
        manager = new GameObject("Serial").AddComponent<SerialCommsManager>();
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(manager.gameObject);
        // Gives the board processes a short pause after the manager is destroyed; any still
        // running are then killed with their whole process tree, which takes socat's EXEC child
        // along.
        Thread.Sleep(100);
        foreach (Process process in processes)
        {
            if (!process.HasExited)
            {
                process.Kill(true);
            }
            process.WaitForExit(2000);
            process.Dispose();
        }
    }

    private SerialControllerMetaData Meta(SerialController controller) => manager.controllerMetaData[controller];

    /// <summary>
    /// Runs frames at real time until done, for five seconds at most.
    /// </summary>
    private bool TickUntil(Func<bool> done)
    {
        // Returns the final check rather than a timeout flag, so callers assert on it; frames of
        // 0.02 s paired with 20 ms sleeps keep game time near real time.
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < 5000)
        {
            StandInHost.RunFrame(0.02f);
            Thread.Sleep(20);
        }
        return done();
    }

    private void AssertStatus(SerialController controller, SerialControllerStatus status)
    {
        Assert.True(TickUntil(() => Meta(controller).Status == status), "status " + Meta(controller).Status);
    }

    private void AssertBoardLogs(string line)
    {
        Assert.True(TickUntil(() => boardLog.Contains(line)), "board log: " + string.Join(" | ", boardLog));
    }

    private void Start(string file, params string[] arguments)
    {
        // Standard error must be redirected, which needs UseShellExecute off, for the board's log
        // lines to be captured.
        ProcessStartInfo info = new ProcessStartInfo(file) { RedirectStandardError = true, UseShellExecute = false };
        arguments.ToList().ForEach(info.ArgumentList.Add);
        Process process = Process.Start(info);
        process.ErrorDataReceived += (sender, e) =>
        {
            if (e.Data != null)
            {
                boardLog.Enqueue(e.Data);
            }
        };
        // Starts the asynchronous reads that raise ErrorDataReceived; without it no line reaches
        // boardLog.
        process.BeginErrorReadLine();
        processes.Add(process);
    }

    /// <summary>
    /// The whole command is one string because socat takes it as a single EXEC address.
    /// </summary>
    private static string BoardCommand(string arguments) =>
        "dotnet " + Path.Combine(AppContext.BaseDirectory, "DriverBoard.dll") + " " + arguments;

    /// <summary>
    /// A board on a pseudo-terminal; returns the terminal's path once the board is ready.
    /// </summary>
    private string StartSerialBoard(string arguments)
    {
        // A random suffix keeps each test's terminal link distinct.
        string link = Path.Combine(Path.GetTempPath(), "ttyBoard" + Guid.NewGuid().ToString("N").Substring(0, 8));
        // socat creates a raw pseudo-terminal with echo off, linked at that path, and runs the
        // board on its other side.
        Start("socat", "pty,raw,echo=0,link=" + link, "EXEC:" + BoardCommand(arguments));
        AssertBoardLogs("ready");
        return link;
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port; the listener stops at once so the
        // controller or the board can take it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private SerialController NetworkDriver(SerialController controller, int port)
    {
        // The connection type and port are set before the controller goes live.
        Meta(controller).communicationType = SerialCommunicationType.NetworkedSockets;
        Meta(controller).networkPort = port;
        manager.SetControllerLive(controller, true);
        return controller;
    }

    [Theory]
    [InlineData(false, "", SerialControllerStatus.EmptyQuery)]
    [InlineData(false, "no-port-has-this", SerialControllerStatus.NoPort)]
    [InlineData(false, "ttyStudioTest", SerialControllerStatus.MultipleQueryHits)]
    [InlineData(false, "StudioTestA", SerialControllerStatus.CollidedQuery)]
    [InlineData(true, "", SerialControllerStatus.BadExactPort)]
    [InlineData(true, "/tmp/no-such-port", SerialControllerStatus.NoPort)]
    [InlineData(true, "/tmp/ttyStudioTestB", SerialControllerStatus.CantOpenPort)]
    public void PortSearchGivesItsStatus(bool useExactPath, string query, SerialControllerStatus status)
    {
        // Two listed ports, with the Other controller already holding A, give each search case its
        // outcome: both names match ttyStudioTest, and a query for A collides with Other.
        manager.virtualPorts.AddRange(new[] { "/tmp/ttyStudioTestA", "/tmp/ttyStudioTestB" });
        SerialController other = manager.CreateController("Other");
        Meta(other).SearchQuery = "ttyStudioTestA";
        manager.SetControllerLive(other, true);

        SerialController driver = manager.GetDefaultController();
        Meta(driver).UseExactPath = useExactPath;
        Meta(driver).SearchQuery = query;
        // The query is set in both fields so it applies whichever search mode the case picks.
        Meta(driver).SearchExactPath = query;
        manager.SetControllerLive(driver, true);

        Assert.Equal(status, Meta(driver).Status);
        Assert.Same(driver, EventsManager.Instance.GetLastSentEvent<UIEvent_ControllerStatusChanged>().serialController);
        // Taking the master down overrides the search status, bringing it back restores that
        // status, and taking the controller down gives ControllerNotLive.
        manager.SetMasterLive(false);
        Assert.Equal(SerialControllerStatus.MasterNotLive, Meta(driver).Status);
        manager.SetMasterLive(true);
        Assert.Equal(status, Meta(driver).Status);
        manager.SetControllerLive(driver, false);
        Assert.Equal(SerialControllerStatus.ControllerNotLive, Meta(driver).Status);
    }

    [Theory]
    [InlineData("--version 0.5.0b", SerialControllerStatus.Connected)]
    [InlineData("--version 0.4.9", SerialControllerStatus.BadVersion)]
    [InlineData("--no-commands", SerialControllerStatus.NotAcceptingCommands)]
    public void HandshakeOverPseudoTerminal(string boardArguments, SerialControllerStatus status)
    {
        string link = StartSerialBoard(boardArguments);
        manager.virtualPorts.Add(link);
        SerialController driver = manager.GetDefaultController();
        // Searches by the link's file name among the listed ports.
        Meta(driver).SearchQuery = Path.GetFileName(link);
        manager.SetControllerLive(driver, true);

        AssertStatus(driver, status);
        Assert.Equal(link, Meta(driver).LastOpenedPort);
        // LastSuccessfulPort is filled only on a connection; the version is 0.5.0b in every case
        // but the one started with 0.4.9.
        Assert.Equal(status == SerialControllerStatus.Connected ? link : "", Meta(driver).LastSuccessfulPort);
        Assert.Equal(status == SerialControllerStatus.BadVersion ? "0.4.9" : "0.5.0b", Meta(driver).DriverVersion);

        SerialController rival = manager.CreateController("Rival");
        Meta(rival).UseExactPath = true;
        Meta(rival).SearchExactPath = link;
        manager.SetControllerLive(rival, true);
        // A second controller on the same exact path collides with the first, except after
        // BadVersion, where it starts its own handshake.
        Assert.Equal(status == SerialControllerStatus.BadVersion ? SerialControllerStatus.WaitingForHandshake : SerialControllerStatus.CollidedController,
            Meta(rival).Status);
    }

    [Fact]
    public void UnansweredHandshakeTimesOut()
    {
        string link = Path.Combine(Path.GetTempPath(), "ttySilent" + Guid.NewGuid().ToString("N").Substring(0, 8));
        // Joins two pseudo-terminals with nothing on the far side, so no handshake reply ever
        // comes.
        Start("socat", "pty,raw,echo=0,link=" + link, "pty,raw,echo=0");
        Assert.True(TickUntil(() => File.Exists(link)));
        SerialController driver = manager.GetDefaultController();
        Meta(driver).UseExactPath = true;
        Meta(driver).SearchExactPath = link;
        manager.SetControllerLive(driver, true);

        Assert.Equal(SerialControllerStatus.WaitingForHandshake, Meta(driver).Status);
        // A single 3.5-second frame is long enough to pass the handshake timeout.
        StandInHost.RunFrame(3.5f);
        Assert.Equal(SerialControllerStatus.HandshakeTimedOut, Meta(driver).Status);
    }

    [Fact]
    public void CasterEffectorIsRegisteredAgainWithItsCurrentStateAfterReconnecting()
    {
        int port = FreePort();
        SerialController driver = NetworkDriver(manager.GetDefaultController(), port);
        Assert.Equal(SerialControllerStatus.WaitingForNetworkConnection, Meta(driver).Status);
        // A second controller set to the same port collides with the first.
        Assert.Equal(SerialControllerStatus.CollidedController, Meta(NetworkDriver(manager.CreateController("Rival"), port)).Status);
        OnOffEventCaster lamp = new PartDepot().CreatePart<OnOffEventCaster>(null, Vector3.one, Quaternion.identity);
        IAnimatableDriver lampDriver = lamp.GetAnimatableDriver();
        TriggerEventCaster bell = PartDepot.Instance.CreatePart<TriggerEventCaster>(null, Vector3.one, Quaternion.identity);

        Start("dotnet", Path.Combine(AppContext.BaseDirectory, "DriverBoard.dll"), "--port", port.ToString());
        AssertStatus(driver, SerialControllerStatus.Connected);
        // On connecting, the lamp is registered with its state at that time, off.
        AssertBoardLogs("registered onoff " + lamp.userSetIdentifier + " off");
        lampDriver.ExpressTarget(new OnOffDriverTarget(lampDriver, true));
        AssertBoardLogs(lamp.userSetIdentifier + " on");
        // Expressing a trigger target makes the board log the bell as fired.
        bell.GetAnimatableDriver().ExpressTarget(new TriggerDriverTarget(bell.GetAnimatableDriver()));
        AssertBoardLogs(bell.userSetIdentifier + " fired");

        // Stopping leaves the controller in PortStillClosing, after which it reconnects on its own
        // and the lamp is registered again with its current on state.
        manager.StopController(driver);
        Assert.Equal(SerialControllerStatus.PortStillClosing, Meta(driver).Status);
        AssertStatus(driver, SerialControllerStatus.Connected);
        AssertBoardLogs("registered onoff " + lamp.userSetIdentifier + " on");
    }
}
