/*
 * Unit tests that call KTPlayerPrefs, KTSlider and Controller directly, with no scene loaded. Each
 * test clears PlayerPrefs first so Controller starts from its defaults. The assembly attribute
 * turns off parallel tests because these and the JobTests share PlayerPrefs and the running game.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests {
  public RuleTests () {
    PlayerPrefs.DeleteAll();
  }

  [Fact]
  public void PlayerPrefsKeepIntsAndReadMalformedValuesAsZero () {
    KTPlayerPrefs.SetInt("Gold", 42);
    Assert.Equal(42, KTPlayerPrefs.GetInt("Gold"));
    // The same key name in every run and runtime.
    string storedKey = "2225280Gold";
    // The stored value is the number written twice around '$'. A value with no '$', or one whose
    // parts are not both the number, reads as 0.
    Assert.Equal("42$42", PlayerPrefs.GetString(storedKey));
    PlayerPrefs.SetString(storedKey, "42");
    Assert.Equal(0, KTPlayerPrefs.GetInt("Gold"));
    PlayerPrefs.SetString(storedKey, "7$abc");
    Assert.Equal(0, KTPlayerPrefs.GetInt("Gold"));
  }

  static KTSlider NewBar () {
    GameObject bar = new GameObject("Bar");
    bar.AddComponent<Slider>();
    KTSlider slider = bar.AddComponent<KTSlider>();
    // Init(1) fills the bar, so each test starts at 1.
    slider.Init(1);
    return slider;
  }

  [Fact]
  public void SliderWarnsOncePerDipAndEmptiesOnce () {
    KTSlider bar = NewBar();
    int empty = 0, low = 0;
    bar.SliderEmpty += () => empty++;
    bar.SliderLessThan20 += () => low++;
    // The bar goes 1 → 0.15 (one warning) → 0.10 (no new warning); then up to 0.30 and down to
    // 0.10, which warns a second time.
    bar.DecrementSliderValue(0.85f);
    bar.DecrementSliderValue(0.05f);
    Assert.Equal(1, low);
    bar.IncrementSliderValue(0.2f);
    bar.DecrementSliderValue(0.2f);
    Assert.Equal(2, low);
    // 0.10 − 0.5 empties the bar once, and the next decrement does not fire again; after Init the
    // bar can fire empty a second time.
    bar.DecrementSliderValue(0.5f);
    bar.DecrementSliderValue(0.1f);
    Assert.Equal(1, empty);
    Assert.Equal(0f, bar.GetComponent<Slider>().value);
    bar.Init(1);
    bar.DecrementSliderValue(1);
    Assert.Equal(2, empty);
  }

  [Fact]
  public void SliderHealsInProportionToItsValue () {
    KTSlider bar = NewBar();
    bar.DecrementSliderValue(0.5f);
    bar.IncrementCurrentHealth(0.8f);
    // Healing scales with the current value: 0.5 + 0.8 × 0.5 = 0.9.
    Assert.Equal(0.9f, bar.GetComponent<Slider>().value, 3);
  }

  [Fact]
  public void ControllerAlternatesWrapsAndKeepsProgress () {
    Assert.Equal(0, Controller.GetPlayerAttackType());
    Controller.SetPlayerAttackType();
    Assert.Equal(1, Controller.GetPlayerAttackType());
    Controller.SetPlayerAttackType();
    Assert.Equal(0, Controller.GetPlayerAttackType());

    for (int i = 1; i <= 3; i++) {
      Controller.UpdateCombinationValue();
      // The index wraps at 3: it reads 1, 2, then 0.
      Assert.Equal(i % 3, Controller.GetCombinationValue());
    }

    Assert.False(Controller.IsTaskCompleted(3));
    Controller.CompleteTask(3);
    Assert.True(Controller.IsTaskCompleted(3));
    Controller.CompleteMiniTask(3, 1);
    Assert.True(Controller.IsMiniTaskCompleted(3, 1));
    Assert.False(Controller.IsMiniTaskCompleted(3, 2));

    Controller.UpdateCurrency(100);
    Controller.UpdateCurrency(50);
    Assert.Equal(150, Controller.GetCurrency());
  }
}
