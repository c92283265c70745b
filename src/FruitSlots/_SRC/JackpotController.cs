/*
 * Writes a jackpot's name and formatted value into its two texts and shows its object; SetActive
 * on its own hides or shows it.
 */
using SolreTec;
using TMPro;
using UnityEngine;

namespace FruitSlots._SRC
{
    public class JackpotController : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _valueText;

        public void SetValue(string name, ulong value)
        {
            _nameText.text = name;
            _valueText.text = GameUtils.FormatValue((long)value);
            SetActive(true);
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }
    }
}
