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

  /// <summary>
  /// Stored values look like "hash$value"; anything without a dollar sign, or non-numeric, reads as
  /// 0.
  /// </summary>
  static int GetActualValue (string key) {
    string fetchedVal = PlayerPrefs.GetString(GetKey(key));
    if (fetchedVal != null) {
      string[] separator = {"$"};
      string[] nestedArr = fetchedVal.Split(separator,System.StringSplitOptions.None);
      if (nestedArr.Length > 1) {
        string realVal = nestedArr[1];
        int tempVal = 0;
        int.TryParse(realVal, out tempVal);
        return tempVal;
      } else {
        return 0;
      }
    } else {
      return 0;
    }
  }


  static string GetKey (string key) {
    string hashedKey = string.Empty;
    // The key's hash is prefixed to the key; it is worked out here, as string.GetHashCode differs
    // between runtimes and runs, which would make stored entries unreachable.
    int keyHash = 0;
    foreach (char c in key) {
      keyHash = keyHash * 31 + c;
    }
    hashedKey = string.Empty + keyHash + key;
    return hashedKey;
  }

  static string GetValue (int val) {
    string hashedVal = string.Empty;
    hashedVal = string.Empty + string.Empty + val.GetHashCode() + "$" + val;
    return hashedVal;
  }
}
