/*
 * Sets the Animator's isAttack bool every frame: true while the Z key is held, false otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimController : MonoBehaviour
{
    Animator animator;
    int Attack;

    void Start()
    {
        animator = GetComponent<Animator>();
        // Hashing once avoids a string lookup on each SetBool call.
        Attack = Animator.StringToHash("isAttack");
    }
    
    void Update()
    {
        if (Input.GetKey(KeyCode.Z))
        {
            animator.SetBool(Attack, true);
        }
        else
        {
            animator.SetBool(Attack, false);
        }
    }
}
