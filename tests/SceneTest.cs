using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the app as the start does and drives it with the start's commands.
public abstract class SceneTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    HttpListener server;
    protected Scene scene;

    static SceneTest()
    {
        // The microphone hears one second of a tone, then silence.
        AudioClip tone = AudioClip.Create("tono", 8000, 1, 8000, false);
        tone.SetData(Enumerable.Range(0, 8000).Select(i => 0.5f * (float)Math.Sin(i * 0.3)).ToArray(), 0);
        string file = Path.Combine(Path.GetTempPath(), "microfono-" + Environment.ProcessId + ".wav");
        SavWav.Save(file, tone);
        Environment.SetEnvironmentVariable("RAP_MICROPHONE", file);
    }

    protected SceneTest()
    {
        Console.SetOut(log);
        scene = new Scene();
    }

    protected string Do(params string[] lines)
    {
        return string.Concat(lines.Select(scene.Run));
    }

    protected string Show()
    {
        return scene.Run("show");
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    // A fresh server stand-in on a free loopback port, which every WWW then asks.
    protected void StartServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = GameServer.Start(port);
        Environment.SetEnvironmentVariable("RAP_SERVER_URL", "http://127.0.0.1:" + port);
    }

    // Fills the register panel and sends it; returns what is shown then.
    protected string Register(string user, string password, string confirm, string email)
    {
        return Do("type UsuarioRegistro " + user, "type ClaveRegistro " + password, "type ConfirmarClave " + confirm,
            "type Email " + email, "click Registrar", "wait 0.1", "show");
    }

    // Starts the app again and logs in, registering the account first when asked.
    protected void Enter(string user, bool register = false)
    {
        scene = new Scene();
        Do("click Options");
        if (register)
        {
            Do("click Registro");
            Register(user, "secreto", "secreto", user + "@correo.com");
            Do("click AceptarAlertaRegistro");
        }
        else
        {
            Do("click Login");
        }
        Do("type Usuario " + user, "type Clave secreto", "click Conectar", "wait 0.1");
    }

    public void Dispose()
    {
        Console.SetOut(console);
        server?.Stop();
        Assert.DoesNotContain("Exception:", log.ToString());
    }
}
