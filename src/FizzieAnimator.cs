/*
 * Makes the character blink at random intervals while its base layer rests in Idle or IdleBottle,
 * playing Blink or BlinkBottle to match.
 */
using UnityEngine;

public class FizzieAnimator : MonoBehaviour
{
    

    private Animator _Animator;

    private float _TimeToBlink;
    private float _Timer = 0.0f;

	// Use this for initialization
	void Start() 
    {
        _Animator = gameObject.GetComponent<Animator>();

        // Integer Random.Range excludes its upper bound, so the wait is a whole number of seconds
        // from 2 to 7.
        _TimeToBlink = Random.Range(2, 8);
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(_Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            // In any other state the timer pauses without being reset.
            _Timer += Time.deltaTime;

            if(_Timer > _TimeToBlink)
            {
                _Timer = 0.0f;
                _TimeToBlink = Random.Range(2, 8);

                _Animator.Play("Blink");
            }
        }
        else if(_Animator.GetCurrentAnimatorStateInfo(0).IsName("IdleBottle"))
        {
            _Timer += Time.deltaTime;

            if(_Timer > _TimeToBlink)
            {
                _Timer = 0.0f;
                _TimeToBlink = Random.Range(2, 8);

                _Animator.Play("BlinkBottle");
            }
        }
	}
}
