/*
 * Keeps the player's stats, volumes, attack alternation, live combination, task flags, currency
 * and experience in KTPlayerPrefs, one key per value. Stats and volumes fall back to start values
 * when unset. The currency and experience updates read the stored total and write back the sum.
 */
using System.Globalization;

/// <summary>
/// The player's stats, settings and progress, stored through KTPlayerPrefs.
/// </summary>
public static class Controller {
  const int kLiveCombinations = 3;

  // Stats keep their starting values while nothing is stored.
  public static int GetLevel () { return GetStat("Level", 1); }
  public static int GetAttack () { return GetStat("Attack", 50); }
  public static int GetSpeed () { return GetStat("Speed", 10); }
  public static int GetMagicPoints () { return GetStat("MagicPoints", 4); }

  /// <summary>
  /// Zero or below counts as unset: a stored Attack of 0 reads as 50.
  /// </summary>
  static int GetStat (string key, int startValue) {
    int val = KTPlayerPrefs.GetInt(key);
    return val > 0 ? val : startValue;
  }

  public static float GetMusicValue () { return GetVolume("MusicValue"); }
  public static void SetMusicValue (float val) { SetVolume("MusicValue", val); }
  public static float GetSFXValue () { return GetVolume("SFXValue"); }
  public static void SetSFXValue (float val) { SetVolume("SFXValue", val); }

  // Volumes are full until set.
  static float GetVolume (string key) {
    string val = KTPlayerPrefs.GetString(key);
    // Only an empty string counts as unset; stored text that isn't a number throws
    // FormatException.
    return val == string.Empty ? 1f : float.Parse(val, CultureInfo.InvariantCulture);
  }

  static void SetVolume (string key, float val) {
    // Invariant culture, so 0.5 is stored as 0.5 in every locale and reads back in GetVolume.
    KTPlayerPrefs.SetString(key, val.ToString(CultureInfo.InvariantCulture));
  }

  public static int GetStartClipIndex () { return KTPlayerPrefs.GetInt("StartClipIndex"); }
  public static int GetAttackClipIndex () { return KTPlayerPrefs.GetInt("AttackClipIndex"); }

  public static int GetPlayerAttackType () { return KTPlayerPrefs.GetInt("PlayerAttackType"); }

  // Flips between 0 and 1, so attacks alternate.
  public static void SetPlayerAttackType () {
    KTPlayerPrefs.SetInt("PlayerAttackType", 1 - GetPlayerAttackType());
  }

  public static int GetCombinationValue () { return KTPlayerPrefs.GetInt("CombinationValue"); }

  public static void UpdateCombinationValue () {
    // Cycles through the three combinations: 0, 1, 2, then back to 0.
    KTPlayerPrefs.SetInt("CombinationValue", (GetCombinationValue() + 1) % kLiveCombinations);
  }

  public static bool IsTaskCompleted (int taskNumber) { return KTPlayerPrefs.GetInt("Task" + taskNumber) == 1; }
  public static void CompleteTask (int taskNumber) { KTPlayerPrefs.SetInt("Task" + taskNumber, 1); }

  public static bool IsMiniTaskCompleted (int taskNumber, int miniTaskNumber) {
    // Keys join the task and mini numbers with an underscore, as in Task2_1. This keeps task 2
    // mini 11 (Task2_11) apart from task 21 mini 1 (Task21_1); only a stored 1 counts as done.
    return KTPlayerPrefs.GetInt("Task" + taskNumber + "_" + miniTaskNumber) == 1;
  }

  public static void CompleteMiniTask (int taskNumber, int miniTaskNumber) {
    KTPlayerPrefs.SetInt("Task" + taskNumber + "_" + miniTaskNumber, 1);
  }

  public static int GetCurrency () { return KTPlayerPrefs.GetInt("Currency"); }
  public static void UpdateCurrency (int val) { KTPlayerPrefs.SetInt("Currency", GetCurrency() + val); }
  public static int GetExperience () { return KTPlayerPrefs.GetInt("Experience"); }
  public static void UpdateExperience (int val) { KTPlayerPrefs.SetInt("Experience", GetExperience() + val); }
}
