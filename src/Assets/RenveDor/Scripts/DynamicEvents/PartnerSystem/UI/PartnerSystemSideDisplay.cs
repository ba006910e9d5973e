/*
 * Fills two panels. SetValues shows the highlighted partner's icon and name, followed by either
 * its description or its unlock condition with progress. SetEquippedPartners redraws the slots for
 * the run's equipped partners in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;


[DisallowMultipleComponent]
public class PartnerSystemSideDisplay : MonoBehaviour
{
    [System.Serializable]
    public struct PartnerDisplayObject
    {
        public Image Image;
        public TMP_Text NameText;
    }

    [Header("Local Dependencies")]
    [SerializeField]
    private Image _iconImage;
    [SerializeField]
    private TMP_Text _nameText;
    [SerializeField]
    private TMP_Text _descriptionText;
    [SerializeField]
    private Image _progressImage;
    [SerializeField]
    private TMP_Text _progressText;
    [SerializeField]
    private List<PartnerDisplayObject> _partnerObjects = new List<PartnerDisplayObject>();

    public void SetValues(PartnerData data)
    {
        _iconImage.sprite = data.Icon;
        _nameText.text = data.PartnerName.Localize();

        if (data.IsUnlocked)
        {
            //show description
            _descriptionText.text = data.GetDescription();

            //hide progress
            _progressImage.transform.parent.SetActive(false);
        }
        else
        {
            //show unlock condition details
            _descriptionText.text = data.UnlockCondition.GetDescription();

            //show progress
            _progressImage.transform.parent.SetActive(true);
            
            // Progress is a fraction of the requirement; for example, 3 of 5 gives a fill of 0.6
            // and the text [3/5].
            float fillAmount = (float)data.UnlockCondition.GetProgressAsInteger() / data.UnlockCondition.GetRequirementAsInteger();
            _progressImage.fillAmount = fillAmount;
            _progressText.text = $"[{data.UnlockCondition.GetProgressAsInteger()}/{data.UnlockCondition.GetRequirementAsInteger()}]";
        }
    }

    public void SetEquippedPartners(List<PartnerData> partnerDatas)
    {
        // All slots are cleared first: the image object and its children are hidden, the Image
        // component is disabled and the name is blanked. Slots beyond the equipped count therefore
        // stay empty.
        foreach (PartnerDisplayObject display in _partnerObjects)
        {
            display.Image.gameObject.SetActive(false);
            
            foreach (Transform child in display.Image.transform.GetChildren())
            {
                child.gameObject.SetActive(false);
            }

            display.Image.enabled = false;
            display.NameText.text = "";
        }

        // Slot i shows partner i, so the slot list must have at least as many entries as there are
        // equipped partners; the screen caps that number at three.
        for (int i = 0; i < partnerDatas.Count; i++)
        {
            //show images
            PartnerDisplayObject partnerDisplayObject = _partnerObjects[i];
            partnerDisplayObject.NameText.text = partnerDatas[i].PartnerName.Localize();
            partnerDisplayObject.Image.gameObject.SetActive(true);
            
            foreach (Transform child in partnerDisplayObject.Image.transform.GetChildren())
            {
                // Within a slot the Image component stays disabled; only the child whose
                // GameObject name equals the partner asset's name is shown as its picture.
                if (partnerDatas[i].name == child.name)
                {
                    child.gameObject.SetActive(true);
                }
            }
        }
    }
}
