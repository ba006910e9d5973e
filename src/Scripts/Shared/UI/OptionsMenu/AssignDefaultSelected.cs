/*
 * Selects defaultSelectedBTN in the current EventSystem whenever this object is enabled, and lets
 * callers select another object instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AssignDefaultSelected : MonoBehaviour
{
    public GameObject defaultSelectedBTN;

    public void OnEnable()
    {
        AssignSelectedUsingDefault();
    }

    public void AssignSelectedUsingDefault()
    {
        EventSystem.current.SetSelectedGameObject(defaultSelectedBTN);
    }

    public void AssignSelected(GameObject newSelected)
    {
        EventSystem.current.SetSelectedGameObject(newSelected);
    }
}
