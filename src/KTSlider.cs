/*
 * Wraps a UI Slider as a bar that runs down. Init sets the range 0 to val and fills it, the
 * decrement and increment methods keep the value in that range, and two events fire once each when
 * the bar empties or drops below 0.2. Init clears both once-only flags, while Refill and rising
 * above 0.2 clear only the low one.
 */
using UnityEngine;
using UnityEngine.UI;

public class KTSlider : MonoBehaviour {
  
  // Delegates
  public delegate void KTSliderDelegate(); 
  public event KTSliderDelegate SliderEmpty;
  public event KTSliderDelegate SliderLessThan20;
  
  // Private variables
  private Slider slider;
  private bool hasCalledLessThan20Delegate;
  private bool hasCalledEmptyDelegate;
  
  
  void Start () {
    AssignSlider();
  }
  
  private void AssignSlider () {
    if(slider == null) {
      slider = GetComponent<Slider>();
    }
  }
  
  public void Init (float val) {
    AssignSlider();
    
    slider.minValue = 0;
    slider.maxValue = val;
    slider.value = val;
    hasCalledEmptyDelegate = false;
    hasCalledLessThan20Delegate = false;
  }
  
  public void DecrementSliderValue (float val) {
    slider.value -= val;
    if (slider.value <= slider.minValue) {
      slider.value = slider.minValue;
      if (SliderEmpty != null && !hasCalledEmptyDelegate) {
        hasCalledEmptyDelegate = true;
        SliderEmpty();
      }
    } else if (slider.value < 0.2f && SliderLessThan20 != null && !hasCalledLessThan20Delegate){
      SliderLessThan20();
      hasCalledLessThan20Delegate = true;
    }
  }
  
  public void IncrementSliderValue (float val) {
    slider.value += val;
    
    if (slider.value > slider.maxValue) {
      slider.value = slider.maxValue;
    }
    
    if (slider.value > 0.2f && hasCalledLessThan20Delegate) {
      hasCalledLessThan20Delegate = false;
    }
  }
  
  public void IncrementCurrentHealth (float healVal) {
    // Adds a share of the current value: 50 with healVal 0.8 adds 40 to reach 90, capped at the
    // maximum.
    IncrementSliderValue(slider.value * healVal);
  }
  
  public void Refill () {
    slider.value = slider.maxValue;
    // The empty flag stays set, so SliderEmpty can fire again only after Init.
    hasCalledLessThan20Delegate = false;
  }
}
