/*
 * Wraps one language button: SetButtonBehavior adds a click listener that runs the given action,
 * InitializeButton sets the label and adds a LocalizedText to it, and pointer entry raises onHover
 * with this object's Button.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LanguageSelectionButton : MonoBehaviour, IPointerEnterHandler
{
    public UnityEngine.UI.Button btn;
    public TMP_Text txt;

    public UnityEvent<UnityEngine.UI.Button> onHover;
    

    public void SetButtonBehavior(Action OnPressed)
    {
        btn.onClick.AddListener(() =>
        {
            OnPressed?.Invoke();
        });
    }

    public void InitializeButton(string txt)
    {
        this.txt.SetText(txt);
        this.txt.gameObject.AddComponent<LocalizedText>();
    }

    public void OnPointerEnter (PointerEventData eventData) 
    {
        onHover?.Invoke(gameObject.GetComponent<UnityEngine.UI.Button>());
    }
}
