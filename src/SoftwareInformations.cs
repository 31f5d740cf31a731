using UnityEngine;

/// <summary>
/// Product identification shown on the clinician's screen.
/// </summary>
public class SoftwareInformations : ScriptableObject
{
    /// <summary>
    /// Product id.
    /// </summary>
    public string productID;

    /// <summary>
    /// Software version.
    /// </summary>
    public string softwareVersion;
}
