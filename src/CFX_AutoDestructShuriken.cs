using UnityEngine;
using System.Collections;
// Auto Destruct script v3.0

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    // When the particle system is enabled, start the timer.
    void OnEnable()
    {
        
        StartCoroutine("CheckIfAlive");
    }

    // Avoids resetting the loop if it goes on for a long time, which can mess up the emission duration
    IEnumerator CheckIfAlive()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();

        while (ps != null)
        {
            // Polls every half second rather than every frame, so removal can trail the last
            // particle by up to 0.5 s.
            yield return new WaitForSeconds(0.5f);
            // IsAlive(true) also checks child systems, so the object stays until every child has
            // finished.
            if (!ps.IsAlive(true))
            {
                if (OnlyDeactivate)
                    this.gameObject.SetActive(false);
                else
                    GameObject.Destroy(gameObject);
                break;
            }
        }
    }
}
