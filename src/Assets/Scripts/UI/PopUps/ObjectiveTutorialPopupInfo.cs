/*
 * Read-only pair of a popup title and description, set only through the constructor.
 */
using UnityEngine;

[System.Serializable]
public struct ObjectiveTutorialPopupInfo
{
    public readonly string Title;
    public readonly string Description;

    public ObjectiveTutorialPopupInfo(string title, string description)
    {
        Title = title;
        Description = description;
    }
}
