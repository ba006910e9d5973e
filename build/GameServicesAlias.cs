// Build shim, not game code: four managers (AudioManager, FamiliarManager, GameplayUIManager, VoiceOverManager), all in
// namespace CalveDex.Managers, reach the service locator as `Game.Services.Get<T>()` while the others write it out as
// `CalveDex.Services.Game.Services.Get<T>()` (and import `CalveDex.Services.Game` as a namespace). C# does not resolve the
// short form from CalveDex.Managers (a using directive imports no nested namespaces), so this names the namespace `Game`.
global using Game = CalveDex.Services.Game;
