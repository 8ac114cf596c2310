using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EngineHost;
using MaterialUI;
using Server;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The app as a user has it: the web service replacement on a free loopback port, the example's
/// scene on the engine stand-in, driven by the example's own commands.
/// </summary>
static class Session
{
    static int port;
    static MembersService service;
    static readonly HttpClient client = new HttpClient();

    public static string DataPath { get; private set; }
    public static string BaseAddress { get { return "http://127.0.0.1:" + port + "/"; } }

    /// <summary>Runs before any script is touched: the settings point the app at this run's service and folder.</summary>
    [ModuleInitializer]
    internal static void Init()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "members-tests-" + Guid.NewGuid().ToString("N")) + "/";
        Directory.CreateDirectory(DataPath);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("MEMBERS_HOST", BaseAddress);
    }

    /// <summary>A fresh service and a guest on a newly loaded main scene.</summary>
    public static void Begin(string language = "vi")
    {
        if (service != null) service.Stop();
        service = MembersService.Start(port);
        GlobalVariable.UserData = null;
        GlobalVariable.LanguageCode = language;
        ObjectHolder.Object = null;
        Host.Recorded.Clear();
        Commands.Start();
    }

    /// <summary>Takes the service down, as a lost network does, or brings it back with fresh data.</summary>
    public static void Network(bool up)
    {
        service.Stop();
        if (up) service = MembersService.Start(port);
    }

    /// <summary>Whether a progress dialog is still open.</summary>
    public static bool Waiting { get { return DialogManager.Open.OfType<DialogProgress>().Any(); } }

    public static string Run(params string[] lines)
    {
        return string.Join("\n", lines.Select(Commands.Run));
    }

    public static void SignIn(string username, string password = "123456")
    {
        Run("call Canvas/Main Transition LoginScreen",
            "type Canvas/Main/LoginScreen/Username " + username,
            "type Canvas/Main/LoginScreen/Password " + password,
            "call Canvas/Main/LoginScreen LoginButtonClick");
    }

    public static string Text(string path) { return Commands.Find(path).GetComponent<Text>().text; }

    public static bool Active(string path) { return Commands.Find(path).activeInHierarchy; }

    public static int Children(string path) { return Commands.Find(path).transform.childCount; }

    /// <summary>The named text of each card under a list's content, in order.</summary>
    public static string[] Names(string content, string child = "Name")
    {
        return Enumerable.Range(0, Children(content)).Select(i => Text(content + "/" + i + "/" + child)).ToArray();
    }

    public static UnityEngine.Texture2D Picture(string path) { return Commands.Find(path).GetComponent<RawImage>().texture; }

    /// <summary>The newest alert's text, or null.</summary>
    public static string Alert
    {
        get
        {
            var alert = DialogManager.Open.OfType<DialogAlert>().LastOrDefault();
            return alert == null ? null : alert.bodyText.Trim();
        }
    }

    /// <summary>Asks the service what it now holds.</summary>
    public static string Post(string script, string form)
    {
        var content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
        return client.PostAsync(BaseAddress + "mobile/app-service/" + script + ".php", content).Result.Content.ReadAsStringAsync().Result;
    }
}
