/*
 * Shows a number in one text field and, in a second field behind it, a row of '8' characters as
 * long as the number or _minDigits, whichever is more, with the number's first '.' (or else first
 * ',') copied to the same index.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;

namespace FruitSlots._SRC.FSM_PlayerFruit {
  public class DigitalText : MonoBehaviour {
    [SerializeField] private TMP_Text _text;
    [SerializeField] private TMP_Text _textBack;
    [SerializeField] private int _minDigits;

    public void SetText(string text) {
      _text.text = text;
      int textLength = Mathf.Max(_minDigits, text.Length);
      StringBuilder sb = new StringBuilder(new string('8', textLength));

      // Example: with _minDigits 6, "12.5" gives a back text of "88.888".
      int index = text.IndexOf('.');
      if (index >= 0) {
        sb[index] = '.';
      } else {
        index = text.IndexOf(',');
        if (index >= 0) {
          sb[index] = ',';
        }
      }

      _textBack.text = sb.ToString();
    }

    private void TestSet(string str) {
      SetText(str);
    }
  }
}
