using TMPro;
using UnityEngine;

namespace CalveDex.Enemies
{
    /// <summary>
    /// The label above an enemy that a stream viewer named through Muxy (GatewayManager puts it on the enemy and empties it
    /// when the name is taken off).
    /// </summary>
    public class GatewayText : MonoBehaviour
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private TMP_Text _nameText;

        public void SetText(string text)
        {
            _nameText.text = text;
        }
    }
}
