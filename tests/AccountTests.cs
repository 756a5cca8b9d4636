using System.Linq;
using UnityEngine;
using Xunit;

// Register, log in and log out, with the server stand-in.
public class AccountTests : SceneTest
{
    public AccountTests()
    {
        StartServer();
    }

    [Fact]
    public void Register_alerts_on_each_bad_field_then_creates_the_account_once()
    {
        ManagerOptions options = Find<ManagerOptions>();
        Do("click Options", "click Registro");
        // Each row is user, password, repeat, e-mail and expected alert, and breaks one rule while
        // the rest stay valid: "corto" and "corta" have five letters, one under the six required.
        string[][] malos =
        {
            new[] { "", "secreto", "secreto", "a@b.com", "Complete todos los campos!" },
            new[] { "jugador1", "corta", "corta", "a@b.com", "La claves debe tener al menos 6 letras" },
            new[] { "jugador1", "secreto", "secreta", "a@b.com", "Las claves deben coincidir" },
            new[] { "jugador1", "secreto", "secreto", "correo", "Correo incorrecto!" },
            new[] { "corto", "secreto", "secreto", "a@b.com", "El usuario debe tener al menos 6 letras" },
        };
        foreach (string[] malo in malos)
        {
            Assert.Contains("AlertRegisterLabel: " + malo[4] + "\n", Register(malo[0], malo[1], malo[2], malo[3]));
            Do("click AceptarAlertaRegistro");
            // A refused registration leaves Paneles[1], the registration panel, open once the
            // alert is accepted.
            Assert.True(options.Paneles[1].activeSelf);
        }
        Assert.Contains("AlertRegisterLabel: Cuenta creada!\n", Register("Jugador1", "secreto", "secreto", "a@b.com"));
        Do("click AceptarAlertaRegistro");
        Assert.True(options.Paneles[0].activeSelf && !options.Paneles[1].activeSelf);

        Do("click CrearCuenta");
        // "jugador1" is refused after "Jugador1" was created, so the test expects the duplicate
        // check to ignore letter case.
        Assert.Contains("AlertRegisterLabel: El usuario ya existe!\n", Register("jugador1", "otraclave", "otraclave", "c@d.com"));
    }

    [Fact]
    public void Log_in_fills_the_player_and_enables_the_battle_buttons_and_a_wrong_password_alerts()
    {
        Enter("jugador1", register: true);
        ManagerOptions options = Find<ManagerOptions>();
        Assert.Contains("NombreUsuario: jugador1\nMoney: Money-0\nWins: Wins-0\nLoses: Loses-0\nLikes: Likes-0\nLoginLabel: Logout\n", Show());
        Assert.Equal(Color.red, options.LabelBtnLogin.color);
        // Logged in, every button but the second is enabled; logged out, below, only the first two
        // are.
        Assert.Equal(new[] { true, false, true, true, true, true }, options.Botones.Select(b => b.GetComponent<UIButton>().enabled));
        Assert.Equal(Color.white, options.Botones[5].GetComponent<UIButton>().defaultColor);
        Assert.Equal("jugador1", Player.nombre);
        // The server checks the password: asked with none, it gives no account and no player.
        Assert.Equal("", new WWW("http://game-server.example/FreestyleRap/getAccounts.php").text);
        Assert.Equal("", new WWW("http://game-server.example/FreestyleRap/getCharacter.php?usuario=jugador1").text);

        // An account that was never registered gets the same alert as a wrong password for a real
        // one.
        Enter("otro_jugador");
        Assert.Contains("AlertLoginLabel: El usuario y la clave no coinciden\n", Show());
        Do("click AceptarAlertaLogin");
        Assert.True(Find<ManagerOptions>().Paneles[0].activeSelf);
        // The wait gives the log-in a tenth of a second of game time before the alert is read.
        Do("type Clave otraclave", "type Usuario jugador1", "click Conectar", "wait 0.1");
        Assert.Contains("AlertLoginLabel: El usuario y la clave no coinciden\n", Show());
    }

    [Fact]
    public void Log_out_shows_disconnected_and_zeros_and_disables_the_logged_in_buttons()
    {
        Enter("jugador1", register: true);
        Do("click Login");
        ManagerOptions options = Find<ManagerOptions>();
        Assert.Contains("NombreUsuario: Desconectado\nMoney: Money-0\nWins: Wins-0\nLoses: Loses-0\nLikes: Likes-0\nLoginLabel: Login\n", Show());
        Assert.Equal(new[] { true, true, false, false, false, false }, options.Botones.Select(b => b.GetComponent<UIButton>().enabled));
        Assert.Equal(string.Empty, Player.nombre);
    }
}
