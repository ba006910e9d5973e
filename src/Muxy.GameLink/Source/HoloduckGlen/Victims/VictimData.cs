/*
 * Editor-created asset holding one victim's display name, icon, prefab, id and compendium text.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Victim", menuName = "Victim")]
public class VictimData : ScriptableObject
{

   public string victimName;

   public Sprite victimIcon;

   public Victim victimPrefab;

   public VictimId victimId;

   /// <summary>
   /// FormerlySerializedAs keeps values that were saved under the old field name.
   /// </summary>
   [TextArea(2, 4),SerializeField, FormerlySerializedAs("_compendiumDescription")]
   public string _compendiumDescriptionText;

}
