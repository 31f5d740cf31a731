/// <summary>
/// Parameters by key; Clone copies each parameter with AParameter.Clone.
/// </summary>
public class ParameterManager
{
    /// <summary>
    /// Parameters by key.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, AParameter> Parameters;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ParameterManager()
    {
        this.Parameters = new System.Collections.Generic.Dictionary<string, AParameter>();
    }

    /// <summary>
    /// Stores a parameter under a key, in place of any parameter stored under it before.
    /// </summary>
    /// <param name="key">Key of the parameter.</param>
    /// <param name="value">Parameter.</param>
    public void AddParameter(string key, AParameter value)
    {
        this.Parameters[key] = value;
    }

    /// <summary>
    /// Clones the parameter manager.
    /// </summary>
    /// <returns>Clone.</returns>
    public ParameterManager Clone()
    {
        ParameterManager clone = new ParameterManager();
        foreach (System.Collections.Generic.KeyValuePair<string, AParameter> kvp in this.Parameters)
        {
            clone.Parameters.Add(kvp.Key, kvp.Value != null ? kvp.Value.Clone() : null);
        }
        return clone;
    }
}
