using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level select's page indicators: one for each stage the player owns; the screen's page animator marks the current one.
/// </summary>
public class PageButtonsController : MonoBehaviour
{
    [SerializeField] private List<GameObject> _pageButtons;

    public void EnablePageAnimations(int pageCount)
    {
        for (int i = 0; i < _pageButtons.Count; i++)
        {
            _pageButtons[i].SetActive(i < pageCount);
        }
    }
}
