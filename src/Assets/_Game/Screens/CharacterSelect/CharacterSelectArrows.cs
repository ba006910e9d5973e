/*
 * Shows or hides the character-select arrows by toggling this component's GameObject, children
 * included.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CharacterSelectArrows : MonoBehaviour
{
    [SerializeField] private GameObject _leftArrowGameObject;
    [SerializeField] private GameObject _rightArrowGameObject;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
