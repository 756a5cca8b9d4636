/*
 * Drives an NGUI login and registration menu. Login posts the entered name and password, looks for
 * a matching "name password" record in the '~'-separated reply, then requests that player's stats,
 * shows them in the labels and passes them to ManagerOptions on the same GameObject. Registration
 * validates the fields locally, posts them and shows the server's reply through Alertar. The
 * cuentaCreada flag carries a successful creation from Alertar to AceptarAlertaRegister, so
 * dismissing that alert returns to the login panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Login : MonoBehaviour
{
	string[] cuentas;
	public UILabel nombreUsuario;
	public UILabel monedasUsuario;
	public UILabel Likes;
	public UILabel Wins;
	public UILabel Loses;
	public UIInput usuarioLabel;
	public UIInput passwordLabel;
	public UIInput usuarioLabelReg;
	public UIInput passwordLabelReg;
	public UIInput confirmPasswordLabelReg;
	public UIInput emailReg;
	public GameObject LoginHud;
	public GameObject RegisterHud;
	public UILabel AlertLogin;
	public UILabel AlertRegister;
	/// <summary>
	/// Set by Alertar only when the alert text is exactly "Cuenta creada!"; read and cleared by
	/// AceptarAlertaRegister.
	/// </summary>
	bool cuentaCreada;

		
	void Start ()
	{
		
	}

	void Update()
	{
		// Alertar hides both panels, so Escape does nothing while an alert is open.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(RegisterHud.activeSelf)
			{
				RegisterHud.SetActive(false);
				LoginHud.SetActive(true);
			}
			else if(LoginHud.activeSelf)
				Application.Quit();

		}
	}

	public void Conectar()
	{
		StartCoroutine(ConectarCorroutine());

	}

	/// <summary>
	/// Hides both panels and shows labelHud's parent as a modal box. The matching Aceptar method
	/// must be called to bring a panel back.
	/// </summary>
	public void Alertar(string text,UILabel labelHud)
	{
		
		LoginHud.SetActive(false);
		RegisterHud.SetActive(false);

		labelHud.text = text;

		labelHud.transform.parent.gameObject.SetActive(true);

		if(text == "Cuenta creada!")
		{
			cuentaCreada = true;
		}

	}

	/// <summary>
	/// Reopens the register panel, unless the alert confirmed a new account; in that case it
	/// switches to the login panel instead.
	/// </summary>
	public void AceptarAlertaRegister()
	{
		RegisterHud.SetActive(true);
		AlertRegister.transform.parent.gameObject.SetActive(false);

		if(cuentaCreada)
		{
			cuentaCreada = false;
			RegisterHud.SetActive(false);
			LoginHud.SetActive(true);
		}


	}

	public void AceptarAlertaLogin()
	{
		LoginHud.SetActive(true);
		AlertLogin.transform.parent.gameObject.SetActive(false);
	}

	public void BtnRegistrar()
	{
		RegisterHud.SetActive(true);
		LoginHud.SetActive(false);
		

	}

	/// <summary>
	/// Checks run in this order and only the first failure is reported. For example, if every field
	/// is filled and the password is the 5 characters "abc12", the length message appears even when
	/// the confirmation differs.
	/// </summary>
	public void Registrar()
	{
		if(emailReg.value!= string.Empty && usuarioLabelReg.value != string.Empty && passwordLabelReg.value != string.Empty && confirmPasswordLabelReg.value != string.Empty)
		{
			if(passwordLabelReg.value.Length >= 6)
			{
				if(passwordLabelReg.value == confirmPasswordLabelReg.value)
				{
					if(emailReg.value.Contains("@"))
					{
						if(usuarioLabelReg.value.Length >=6)
						{
							StartCoroutine(RegistrarCorrutina());
						}else
						{
							Alertar("El usuario debe tener al menos 6 letras",AlertRegister);
						}

					}else
					{
						Alertar("Correo incorrecto!",AlertRegister);
					}

				}else
				{
					Alertar("Las claves deben coincidir",AlertRegister);
				}

			}else
			{
				Alertar("La claves debe tener al menos 6 letras",AlertRegister);
			}

		}else
		{
			Alertar("Complete todos los campos!",AlertRegister);	
		}
	}


	public IEnumerator ConectarCorroutine()
	{
		string usuario = usuarioLabel.value;
		string password = passwordLabel.value;
		
		WWWForm form = new WWWForm();
		form.AddField("usuario", usuario.ToLower());
		form.AddField("password", password.ToLower());
		WWW www = new WWW("http://game-server.example/FreestyleRap/getAccounts.php", form);
		yield return www;
		
		// The loop stops before the last piece, so any text after the final '~' is ignored. Each
		// record is split on spaces and its first two tokens are compared with the lowercased
		// inputs.
		string[] result = www.text.Split('~');
		bool puedeConectar = false;
		for(int i = 0;i<result.Length - 1;i++)
		{
			string[] res = result[i].Split(' ');

			if(res[0] == usuario.ToLower() && res[1] == password.ToLower())
				puedeConectar = true;

		}
		if(puedeConectar)
		{
			// The raw inputs are passed on; LoadCharacterInfo lowercases them itself.
			StartCoroutine(LoadCharacterInfo(usuario, password));
		}else
		{
			Alertar("El usuario y la clave no coinciden",AlertLogin);
		}
		
	}

	public IEnumerator RegistrarCorrutina()
	{
		string usuario = usuarioLabelReg.value;
		string password = passwordLabelReg.value;
		string email = emailReg.value;
		WWWForm form = new WWWForm();
		form.AddField("usuario", usuario.ToLower());
		form.AddField("password", password.ToLower());
		form.AddField("email", email);
		WWW www = new WWW("http://game-server.example/FreestyleRap/Register.php", form);
		yield return www;

		// The reply text is shown as it is, so success is recognised only if the server sends
		// exactly "Cuenta creada!".
		Alertar(www.text,AlertRegister);
	}

	public IEnumerator LoadCharacterInfo(string usuario, string password)
	{
		WWWForm form = new WWWForm();
		form.AddField("usuario", usuario.ToLower());
		form.AddField("password", password.ToLower());
		WWW www = new WWW("http://game-server.example/FreestyleRap/getCharacter.php", form);
		yield return www;

		if(www.text != string.Empty)
		{
			// Expects five space-separated fields: name, money, wins, loses and likes. The last
			// four are parsed as integers for ManagerOptions. An empty reply leaves the labels
			// unchanged.
			string[] userData = www.text.Split(' ');
			nombreUsuario.text = userData[0];
			monedasUsuario.text = "Money-"+userData[1];
			Wins.text = "Wins-"+userData[2];
			Loses.text = "Loses-"+userData[3];
			Likes.text = "Likes-"+userData[4];
			GetComponent<ManagerOptions>().Loguear(userData[0],int.Parse(userData[1]),int.Parse(userData[2]),int.Parse(userData[3]),int.Parse(userData[4]));
		}
	}

	/// <summary>
	/// Puts the labels back to their logged-out placeholders and tells ManagerOptions to log out.
	/// </summary>
	public void Desconectar()
	{
		nombreUsuario.text = "Desconectado";
		monedasUsuario.text = "Money-"+0;
		Wins.text = "Wins-"+0;
		Loses.text = "Loses-"+0;
		Likes.text = "Likes-"+0;
		GetComponent<ManagerOptions>().Desloguear();
	}
}
