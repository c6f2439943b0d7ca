namespace Beldera
{
    /// <summary>
    /// Marks a settings asset that is loaded once from Resources and shared (see SingletonScriptable).
    /// </summary>
    public interface ISingletonScriptable
    {
    }
}
