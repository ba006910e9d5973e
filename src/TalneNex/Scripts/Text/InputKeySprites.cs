/*
 * A ScriptableObject that maps binding keys to sprites, read through a string indexer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "InputKeySpritesSO", menuName = "Scriptable Objects/InputKeySprites")]
public class InputKeySprites : ScriptableObject
{
    [SerializeField] protected InputSprites[] inputSprites;

    protected Dictionary<string, Sprite> dictionary;

    public Sprite this[string key]
    {
        get
        {
            // Built on first lookup. Keys must be unique for ToDictionary, and unknown keys return
            // null.
            dictionary ??= inputSprites.ToDictionary(inputSprite => inputSprite.key, inputSprite => inputSprite.sprite);

            dictionary.TryGetValue(key, out Sprite sprite);

            return sprite;
        }
    }
}

[System.Serializable]
public class InputSprites
{
    public string key;
    public Sprite sprite;
}
