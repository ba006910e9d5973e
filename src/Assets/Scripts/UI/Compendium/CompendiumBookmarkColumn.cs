/*
 * Acts as a bookmark tab. When the pointer enters it and its button is interactable, it asks the
 * parent CompendiumScreen to navigate to this tab's index and category.
 */
#pragma warning disable
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CompendiumBookmarkColumn : MonoBehaviour, IPointerEnterHandler
{
    public Button btn;
    CompendiumScreen compendiumScreen;

    [SerializeField]
    CompendiumCategories compendiumCategories;

    [SerializeField]
    int index;

    /// <summary>
    /// The screen is looked up once among the parents, so the bookmark must sit under a
    /// CompendiumScreen.
    /// </summary>
    void Start()
    {
        compendiumScreen = GetComponentInParent<CompendiumScreen>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!btn.interactable)
        {
            return;
        }

        SetCatCompendium();
    }

    public void SetCatCompendium()
    {
        compendiumScreen.NavigateCategories(index, compendiumCategories);
    }

}
#pragma warning restore
