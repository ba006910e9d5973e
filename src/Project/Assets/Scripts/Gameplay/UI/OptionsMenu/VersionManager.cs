/*
 * Shows the application's version string in this object's TextMeshPro label.
 */
using TMPro;
using UnityEngine;

public class VersionManager : MonoBehaviour
{
    private TextMeshProUGUI textmesh;

    private void Awake()
    {
        textmesh = GetComponent<TextMeshProUGUI>();
        textmesh.text = Application.version;
    }
}
