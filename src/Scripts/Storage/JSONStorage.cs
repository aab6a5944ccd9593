/*
 * Saves a dictionary as JSON encrypted with XorCrypt and a fixed key, writing it through the
 * temporary-file helper in IOUtils, and loads it back. Restore accepts both plain and encrypted
 * files: it first parses the text as it is and decrypts only when that gives no dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using Drameren.WindowsPlugin;

public class JSONStorage : IStorage
{
    private const string CRYPT_KEY = "YOUR_CRYPT_KEY";

    public JSONStorage()
    {
    }

    public void Store(string filename, Dictionary<string, object> data)
    {
        string text = Json.Serialize(data);

        text = XorCrypt.Encrypt(text, CRYPT_KEY);
        IOUtils.WriteAllTextViaTmpFile(filename, text);
    }

    public Dictionary<string, object> Restore(string filename)
    {
        if (ServicesContainer.File.Exists(filename))
        {
            string text = string.Empty;
            text = ServicesContainer.File.ReadAllText(filename);

            Dictionary<string, object> data;
            try
            {
                data = Json.Deserialize(text) as Dictionary<string, object>;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                data = null;
            }

            // Reached when parsing the plain text threw or produced something other than a
            // dictionary; if decrypting also fails the method returns null, whereas a missing file
            // returns an empty dictionary.
            if (data == null)
            {
                try
                {
                    text = XorCrypt.Decrypt(text, CRYPT_KEY);
                    data = Json.Deserialize(text) as Dictionary<string, object>;
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    data = null;
                }
            }
            return data;
        }
        return new Dictionary<string, object>();
    }
}
