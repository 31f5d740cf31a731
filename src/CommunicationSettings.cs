/// <summary>
/// Communication settings: their parameters, by key.
/// </summary>
public class CommunicationSettings
{
    /// <summary>
    /// Parameters of the settings.
    /// </summary>
    public ParameterManager ParameterManager;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public CommunicationSettings()
    {
        this.ParameterManager = new ParameterManager();
    }

    /// <summary>
    /// Clones the settings, parameters and all.
    /// </summary>
    /// <returns>Clone.</returns>
    public CommunicationSettings Clone()
    {
        CommunicationSettings clone = new CommunicationSettings();
        clone.ParameterManager = this.ParameterManager != null ? this.ParameterManager.Clone() : new ParameterManager();
        return clone;
    }
}
