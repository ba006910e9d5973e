/// <summary>
/// Who wears a costume: a character or a familiar.
/// </summary>
public enum CostumeType
{
    CHARACTER,
    FAMILIAR
}
