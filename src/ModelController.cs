/*
 * Plays the animation for the current stage by setting boolean parameters from Variables.StageID
 * every frame.
 */
using UnityEngine;


public class ModelController : MonoBehaviour
{

    /// <summary>
    /// Null when the object has no Animator, and Update then does nothing.
    /// </summary>
    private Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        if(this.GetComponent<Animator>() != null)
        {
            anim = this.GetComponent<Animator>();
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (anim != null)
        {
            updateAnimation();
        }
    }
    /// <summary>
    /// Turns off all six parameters that updateAnimation sets.
    /// </summary>
    public void stopAnimation()
    {
        anim.SetBool("RotationD", false);
        anim.SetBool("RotationG", false);
        anim.SetBool("Extension", false);
        anim.SetBool("Flexion", false);
        anim.SetBool("InclinaisonD", false);
        anim.SetBool("InclinaisonG", false);
    }

    /// <summary>
    /// Each stage from 1 to 6 turns on its own parameter and turns off only the previous one, so
    /// one motion plays at a time when stages advance in order. Stage 7 ends the last one.
    /// </summary>
    private void updateAnimation()
    {
        switch (Variables.StageID)
        {
            case 0 :
            {
                // Rebind resets the Animator to its default state before every parameter is
                // cleared, and this runs on every frame spent in stage 0.
                anim.Rebind();

                stopAnimation();
                break;
            }
            case 1 :
            {
                anim.SetBool("RotationD", true);
                break;
            }

            case 2 :
            {
                anim.SetBool("RotationD", false);
                anim.SetBool("RotationG", true);
                break;
            }
            case 3 :
            {
                anim.SetBool("RotationG", false);
                anim.SetBool("Extension", true);
                break;
            }
            case 4 :
            {
                anim.SetBool("Extension", false);
                anim.SetBool("Flexion", true);
                break;
            }
            case 5 :
            {
                anim.SetBool("Flexion", false);
                anim.SetBool("InclinaisonD", true);

                break;
            }
            case 6 :
            {
                anim.SetBool("InclinaisonD", false);
                anim.SetBool("InclinaisonG", true);
                break;
            }

            case 7 :
            {
                anim.SetBool("InclinaisonG", false);
                break;
            }

        }
    }
}
