namespace Game
{
    /// <summary>
    /// The server's bot mods: smiles taken and movement.
    /// </summary>
    public interface IBotServerController
    {
        IBotDamageMod SmileMod { get; }
        IBotMovementController MovementController { get; }
    }
}
