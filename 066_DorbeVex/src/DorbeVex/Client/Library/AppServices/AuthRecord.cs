/*
 * Bundles a login, password and auth token set once in the constructor; login and password are
 * read back through the wrapped UserCredentials object.
 */
using VALSAFEN.Client.Core.Domain;

namespace DorbeVex.Client.Library.AppServices
{
 public class AuthRecord
 {
 public AuthRecord (string login, string password, string token)
 {
 credentials = new UserCredentials (login, password);
 authToken = token;
 }

 public string AuthToken {get {return authToken;}}
 public string Login {get {return credentials.Login;}}
 public string Password {get {return credentials.Password;}}

 /// <summary>
 /// No setters exist, so these fields change only in the constructor.
 /// </summary>
 private UserCredentials credentials;
 private string authToken;
 }
}
