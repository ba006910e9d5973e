public enum CostumeType
{
    CHARACTER
}
