/*
 * XORs each character of the data with the key character at the same index modulo the key length.
 * Encrypting and decrypting are therefore the same operation, and the output keeps the input's
 * length.
 */
using System.Text;

public class XorCrypt
{
	public XorCrypt()
	{
	}

	public static string Encrypt(string data, string key)
	{
		return XorCrypt.Pass(data, key);
	}

	public static string Decrypt(string data, string key)
	{
		return XorCrypt.Pass(data, key);
	}

	private static string Pass(string data, string key)
	{
		StringBuilder stringBuilder = new StringBuilder(data.Length);
		for (int i = 0; i < data.Length; i++)
		{
			uint num = (uint)data[i];
			uint num2 = (uint)key[i % key.Length];
			uint value = num ^ num2;
			stringBuilder.Append((char)value);
		}
		return stringBuilder.ToString();
	}
}
