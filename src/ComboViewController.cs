/*
 * Shows the combo count from GameManager.OnComboChanged as "X" plus the number, such as "X3".
 */
using Game;
using TMPro;
using UnityEngine;

public class ComboViewController : MonoBehaviour
{
    private TextMeshProUGUI _comboText;

    private void Awake()
    {
        _comboText = transform.Find("ComboText").GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        GameManager.OnComboChanged += ComboChanged;
    }

    public void ComboChanged(int combo)
    {
        _comboText.text = "X" + combo;
    }
}
