/*
 * Builds one icon per active nightmare setting under the parent transform, and hides this object
 * when no setting is active.
 */
using System.Linq;
using UnityEngine;

[DisallowMultipleComponent]
public class NightmareModeSettingsIconsDisplay : MonoBehaviour
{
    [Header("Asset Dependencies")]
    [SerializeField]
    private NightmareModeSettingsIcon _iconPrefab;
    
    [SerializeField]
    [Header("Local Dependencies")]
    private Transform _iconsParentTransform;
    
    public void Initialize()
    {
        // ToList evaluates IsActive once per setting, so the count check and the loop see the same
        // set.
        var activeSettingsDatas = NightmareModeData.Get().AllSettingsData.Where(nmsd => nmsd.IsActive()).ToList();

        if (activeSettingsDatas.Count > 0)
        {
            gameObject.SetActive(true);
            
            foreach (var activeSettingsData in activeSettingsDatas)
            {
                var icon = Instantiate(_iconPrefab, _iconsParentTransform);
                icon.Show(activeSettingsData);
            }
        }
        else
        {
            // Disable if there's not active icon
            gameObject.SetActive(false);
        }
    }
}
