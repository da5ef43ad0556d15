/*
 * Wraps Unity PlayerPrefs. Integers are stored as strings under the key prefixed with a
 * deterministic hash of the key and written as the value's hash, a "$", and the value, while
 * strings pass through under their plain key. Every write saves at once, and Reset deletes every
 * stored preference.
 */
using UnityEngine;

public static class KTPlayerPrefs {
  public static void SetInt (string key, int val) {
    PlayerPrefs.SetString(GetKey(key), GetValue(val));
    PlayerPrefs.Save();
  }

  public static int GetInt (string key) {
    return GetActualValue(key);
  }

  public static void SetString (string key, string val) {
    PlayerPrefs.SetString(key, val);
    PlayerPrefs.Save();
  }

  public static string GetString (string key) {
    return PlayerPrefs.GetString(key);
  }

  public static void Reset () {
    PlayerPrefs.DeleteAll();
    PlayerPrefs.Save();
  }

  static int GetActualValue (string key) {
    string fetchedVal = PlayerPrefs.GetString(GetKey(key));
    // An entry with no "$" or an unparsable number after it reads as 0.
    if (fetchedVal != null) {
      string[] separator = {"$"};
      string[] parts = fetchedVal.Split(separator,System.StringSplitOptions.None);
      if (parts.Length > 1) {
        int value = 0;
        int.TryParse(parts[1], out value);
        return value;
      } else {
        return 0;
      }
    } else {
      return 0;
    }
  }


  static string GetKey (string key) {
    // The key's hash is prefixed to the key; it is worked out here, as string.GetHashCode differs
    // between runtimes and runs, which would make stored entries unreachable.
    int keyHash = 0;
    foreach (char c in key) {
      // Arithmetic wraps on overflow; for "ab" the hash is 97 × 31 + 98 = 3105, giving the key
      // "3105ab".
      keyHash = keyHash * 31 + c;
    }
    return keyHash + key;
  }

  static string GetValue (int val) {
    // Int32.GetHashCode returns the value itself, so 42 is stored as "42$42".
    return val.GetHashCode() + "$" + val;
  }
}
