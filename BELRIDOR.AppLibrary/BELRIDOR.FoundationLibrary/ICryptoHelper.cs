/*
 * String encryption contract whose ciphertext travels as Base64 text, with a matching decrypt
 * call.
 */
namespace BELRIDOR.FoundationLibrary
{
  public interface ICryptoHelper
  {
    string EncryptToBase64(string x);

    string DecryptFromBase64(string base64);
  }
}
