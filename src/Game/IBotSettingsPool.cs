namespace Game
{
    /// <summary>
    /// Bot settings by id.
    /// </summary>
    public interface IBotSettingsPool
    {
        void Init(IServices services);
        BotSettings GetBotSettingsById(int id);
    }
}
