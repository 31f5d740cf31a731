using UnityEngine;
using System.Linq.Expressions;

/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class TestCompression : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
