/*
 * Shows or hides a crown price. Show activates the indicator and writes the cost and owned count,
 * so a cost of 3 with 10 owned displays as 3 and (10).
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class LevelUpItemCrownIndicator : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _crownsCostText;
    [SerializeField]
    private TextMeshProUGUI _crownsOwnedText;

    public void Show(int crownsCost, int crownsOwned)
    {
        gameObject.SetActive(true);
        _crownsCostText.text = crownsCost.ToString();
        _crownsOwnedText.text = "(" + crownsOwned + ")";
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
