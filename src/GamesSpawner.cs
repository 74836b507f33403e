using Barebones.MasterServer;

/// <summary>
/// The spawner of one world: GameModule keeps one per world (its DefaultRegion is the world id)
/// and spawns the world's zone servers through it.
/// </summary>
public class GamesSpawner : SpawnerBehaviour
{
}
