using CalveDex.Managers;
using CalveDex.Pawns;

/// <summary>
/// A debug panel button that spawns its familiar beside the player.
/// </summary>
public class DebugFamiliarButton : DebugButton
{
    public void Initialize(FamiliarData familiarData)
    {
        Initialize(() => FamiliarManager.Services.SpawnFamiliar(familiarData), familiarData.Name);
    }
}
