/// <summary>
/// An enum of artifact kinds with no named members; only the default zero value exists.
/// </summary>
public enum ArtifactType
{
}
