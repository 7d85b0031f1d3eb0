/*
 * Keeps string values by key in a dictionary loaded once from a JSON file, and rewrites the whole
 * file after each set or delete. Typed getters and setters store ints and bools as their ToString
 * text and parse it back, returning the default when the key is absent. The encrypted variants put
 * AES-CBC text, Base64 with its random IV, in the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Util {
   /// <summary>
   /// The save store: key/value pairs kept in one file under Application.persistentDataPath and
   /// written at every set and delete. The *Encrypted* values are stored enciphered with AES.
   /// </summary>
   public class PersistenceMgr {
      private static readonly string FILE_NAME = "save.json";
      /// <summary>
      /// SHA-256 yields 32 bytes, so the Aes instances run with a 256-bit key.
      /// </summary>
      private static readonly byte[] KEY = SHA256.HashData(Encoding.UTF8.GetBytes("Util.PersistenceMgr"));

      private static PersistenceMgr Instance_;

      /// <summary>The store of the current Application.persistentDataPath.</summary>
      public static PersistenceMgr Instance {
         get {
            // A changed persistentDataPath gives a new store that reads the file under the new
            // path.
            if(Instance_ == null || Instance_.dir_ != Application.persistentDataPath) {
               Instance_ = new PersistenceMgr();
            }
            return Instance_;
         }
      }

      private readonly string dir_;
      private readonly string file_;
      private readonly Dictionary<string, string> values_;

      /// <summary>Reads the store saved under Application.persistentDataPath, if any.</summary>
      public PersistenceMgr() {
         dir_ = Application.persistentDataPath;
         file_ = Path.Combine(dir_, FILE_NAME);
         // A missing file starts an empty store; nothing is written until the first set or delete.
         values_ = File.Exists(file_) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file_)) : new Dictionary<string, string>();
      }

      public bool hasValue(string key) {
         return values_.ContainsKey(key);
      }

      public void deleteValue(string key) {
         values_.Remove(key);
         write();
      }

      public string getString(string key, string defaultValue) {
         string value;
         return values_.TryGetValue(key, out value) ? value : defaultValue;
      }

      public void setString(string key, string value) {
         values_[key] = value;
         write();
      }

      public int getInt(string key, int defaultValue) {
         // int.Parse throws FormatException when the stored text is not an integer, e.g. a value
         // saved with setString.
         return hasValue(key) ? int.Parse(values_[key]) : defaultValue;
      }

      public void setInt(string key, int value) {
         setString(key, value.ToString());
      }

      public bool getBool(string key, bool defaultValue) {
         return hasValue(key) ? bool.Parse(values_[key]) : defaultValue;
      }

      public void setBool(string key, bool value) {
         // bool.ToString writes "True" or "False", which bool.Parse reads back regardless of case.
         setString(key, value.ToString());
      }

      public string getEncryptedString(string key, string defaultValue) {
         return hasValue(key) ? decrypt(values_[key]) : defaultValue;
      }

      public void setEncryptedString(string key, string value) {
         setString(key, encrypt(value));
      }

      public int getEncryptedInt(string key, int defaultValue) {
         return hasValue(key) ? int.Parse(decrypt(values_[key])) : defaultValue;
      }

      public void setEncryptedInt(string key, int value) {
         setEncryptedString(key, value.ToString());
      }

      public void setEncryptedBool(string key, bool value) {
         setEncryptedString(key, value.ToString());
      }

      private void write() {
         // CreateDirectory does nothing when the folder exists and creates it on the first write
         // to a fresh path.
         Directory.CreateDirectory(dir_);
         File.WriteAllText(file_, JsonSerializer.Serialize(values_));
      }

      /// <summary>Base64 of a random IV followed by the AES-CBC cipher text of the UTF-8 value.</summary>
      private static string encrypt(string value) {
         using(Aes aes = Aes.Create()) {
            aes.Key = KEY;
            // A new IV per call makes the same value encipher to different text each time; 16
            // bytes is the AES block size.
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv);
            byte[] data = new byte[iv.Length + cipher.Length];
            iv.CopyTo(data, 0);
            cipher.CopyTo(data, iv.Length);
            return Convert.ToBase64String(data);
         }
      }

      private static string decrypt(string stored) {
         byte[] data = Convert.FromBase64String(stored);
         using(Aes aes = Aes.Create()) {
            aes.Key = KEY;
            // The first 16 bytes are the IV and the rest the cipher text: a 5-byte value pads to
            // one 16-byte block, so 32 bytes are stored and split 16/16.
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
         }
      }
   }
}
