// Stand-in for the game's web server: memory only, on 127.0.0.1, answering the paths that the app asks for
// in the formats its scripts parse (`~` ends a row, a space splits fields). Usage: Server PORT
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public class GameServer
{
    class Cuenta
    {
        public string password;
        public int money, wins, loses, likes;
    }

    class Batalla
    {
        public int id, skill, estado, beat;
        public string creador, oponente = "", ultimo, fecha;
        public string[] records = { "", "", "", "" };
    }

    readonly Dictionary<string, Cuenta> cuentas = new Dictionary<string, Cuenta>();
    readonly List<Batalla> batallas = new List<Batalla>();
    readonly Dictionary<string, byte[]> archivos = new Dictionary<string, byte[]>();

    public static void Main(string[] args)
    {
        Start(int.Parse(args[0]));
        Console.WriteLine("Serving on http://127.0.0.1:" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        GameServer server = new GameServer();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
                NameValueCollection fields = new NameValueCollection(context.Request.QueryString);
                fields.Add(HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd()));
                string path = context.Request.Url.AbsolutePath;
                byte[] body = null;
                try
                {
                    body = path.Contains("/records/") ? server.archivos.GetValueOrDefault(path.Substring(path.IndexOf("records/")))
                        : server.Answer(Path.GetFileName(path), fields) is string answer ? Encoding.UTF8.GetBytes(answer) : null;
                    context.Response.StatusCode = body == null ? 404 : 200;
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    body = Encoding.UTF8.GetBytes(e.Message);
                }
                context.Response.OutputStream.Write(body ?? new byte[0]);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    string Answer(string page, NameValueCollection f)
    {
        string nombre = f["nombre"];
        Batalla batalla = batallas.FirstOrDefault(b => b.id.ToString() == f["idBatalla"]);
        switch (page)
        {
            case "getAccounts.php":
                return Filas(cuentas.Where(c => c.Key == f["usuario"] && c.Value.password == f["password"]).Select(c => c.Key + " " + c.Value.password));
            case "Register.php":
                if (cuentas.ContainsKey(f["usuario"]))
                {
                    return "El usuario ya existe!";
                }
                cuentas[f["usuario"]] = new Cuenta { password = f["password"] };
                return "Cuenta creada!";
            case "getCharacter.php":
                Cuenta cuenta = cuentas.GetValueOrDefault(f["usuario"]);
                return cuenta == null || cuenta.password != f["password"] ? "" : string.Join(" ", f["usuario"], cuenta.money, cuenta.wins, cuenta.loses, cuenta.likes);
            case "CrearBatalla.php":
                batallas.Add(new Batalla { id = batallas.Count + 1, creador = nombre, ultimo = nombre, skill = int.Parse(f["skill"]), fecha = Plazo() });
                return "Batalla creada";
            case "EnEspera.php":
                return batallas.Any(b => b.creador == nombre && b.estado == 0) ? "true" : "false";
            case "getBatallasSinEmpezar.php":
                return Filas(batallas.Where(b => b.estado == 0).Select(b => b.id + " " + b.skill + " " + b.creador));
            case "IniciarBatalla.php":
                batalla.oponente = nombre;
                batalla.beat = int.Parse(f["beat"]);
                batalla.estado = 1;
                batalla.fecha = Plazo();
                return "Batalla iniciada";
            case "subirAudioBatalla.php":
                int turno = Array.IndexOf(batalla.records, "");
                if (turno < 0)
                {
                    return "La batalla ya tiene sus cuatro respuestas";
                }
                batalla.records[turno] = "records/" + batalla.id + "-" + (turno + 1) + ".wav";
                archivos[batalla.records[turno]] = Convert.FromBase64String(f["recordBytes"]);
                batalla.ultimo = nombre;
                batalla.fecha = Plazo();
                batalla.estado = turno == 3 ? 2 : 1;
                return "Respuesta guardada";
            case "TerminarBatalla.php":
                batalla.estado = 3;
                return "Batalla terminada";
            case "getMisBatallas.php":
                return Filas(batallas.Where(b => b.creador == nombre || b.oponente == nombre).Select(Fila));
            case "getBatalla.php":
                return batalla == null ? "" : Fila(batalla) + "~";
            case "getTopBatallas.php":
                return Filas(batallas.Where(b => b.estado == 3).Select(b => b.id + " " + b.creador + " " + b.oponente));
            case "getUltimasBatallas.php":
                return Filas(batallas.Where(b => b.estado == 2).Select(b => b.id + " " + b.creador + " " + b.oponente));
        }
        return null;
    }

    // creator opponent id state date time beat r1 r2 r3 r4 last
    static string Fila(Batalla b)
    {
        return string.Join(" ", b.creador, b.oponente, b.id, b.estado, b.fecha, b.beat, string.Join(" ", b.records), b.ultimo);
    }

    static string Filas(IEnumerable<string> filas)
    {
        return string.Concat(filas.Select(f => f + "~"));
    }

    // The deadline to answer: a day from now, as "date time".
    static string Plazo()
    {
        return DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm");
    }
}
