/*
 * Emits bubble prefabs under SpawnTransform in bursts spaced a random time apart. Each bubble is
 * scattered in a circle or a rectangle and gets a tint, a random animator speed and a fixed
 * velocity. Start first scales the spread from a 587x782 reference screen. Normally Update spawns
 * using Time.deltaTime and follows CopyTransform. With PauseAnimate set, a coroutine started on
 * enable spawns instead, advancing by fixedDeltaTime and waiting through
 * CoroutineUtil.WaitForRealSeconds. IsActive switches spawning on and off in both modes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class CustomParticleSystem : MonoBehaviour {

public GameObject BubblePrefab;
public float TimeBetweenBubblesMIN;
public float TimeBetweenBubblesMAX;
public float xSpawnOffset;
public float ySpawnOffset;
public Transform SpawnTransform;
public bool PauseAnimate;
public bool CircleSpawner;
public GameObject CopyTransform;

private float _Timer;

public bool IsActive = true;
public float BubbleScale = 1;
public float MaxSpeed = 1;
public float MinSpeed = 0.5f;
public Color colorTint = Color.white;
public float SpawnRate = 1f;
public Vector2 Velocity = Vector2.zero;
public float RadiusForCircleSpawn = 5;
/// <summary>
/// The reference screen size that the offsets and radius are authored for.
/// </summary>
private float Width_Default = 587;
private float Height_Default = 782;

	// Use this for initialization
	void Start () {
        // This runs once: on a 1174-pixel-wide screen a radius of 5 becomes 10. Dividing the int
        // width by a float avoids integer truncation.
        if (CircleSpawner)
        { RadiusForCircleSpawn = RadiusForCircleSpawn * (Screen.width / Width_Default); }
        else
        {
            xSpawnOffset = xSpawnOffset * (Screen.width / Width_Default);
            ySpawnOffset = ySpawnOffset * (Screen.height / Height_Default);
        }
	}

    void OnEnable() {
        // Applied on each enable, so a change to BubbleScale shows only after the next enable.
        SpawnTransform.localScale = new Vector3(BubbleScale,BubbleScale, 1);
        if (PauseAnimate) {
            StartCoroutine(HandleBubblesWhilePaused());
        }
    }
	
	// Update is called once per frame
	void Update () {

        // Pause mode returns before the CopyTransform step, so the emitter stops tracking that
        // object.
        if (PauseAnimate) {
            return;
        }

        if(CopyTransform != null){
            transform.position = CopyTransform.transform.position;
        }

        if(IsActive) {
            // _Timer starts at 0, so the first active frame spawns a burst at once.
            _Timer = _Timer - Time.deltaTime;

            if(_Timer < 0) {

                // SpawnRate is a float compared with an int counter: 1.5 spawns 2 bubbles per
                // burst and 0 spawns none.
                for (int i = 0; i < SpawnRate; i++) {
                    // Each bubble is parented first, then moved in its own space by a random point
                    // in the radius or by up to ±offset on x and y.
                    GameObject go = Instantiate(BubblePrefab, SpawnTransform.position, SpawnTransform.rotation) as GameObject;
                    go.transform.SetParent(SpawnTransform);
                    if (CircleSpawner)
                    { go.transform.Translate(Random.insideUnitCircle * RadiusForCircleSpawn); }
                    else
                    { go.transform.Translate(Random.Range(-xSpawnOffset, xSpawnOffset), Random.Range(-ySpawnOffset, ySpawnOffset), 0); }
                    go.GetComponent<Image>().color = colorTint;
                    go.GetComponent<Animator>().speed = Random.Range(MinSpeed, MaxSpeed);
                    go.GetComponent<ParticleBaseClass>().VelocityX = Velocity.x;
                    go.GetComponent<ParticleBaseClass>().VelocityY = Velocity.y;
                }
                // The next burst waits a random time between the MIN and MAX values.
                _Timer = Random.Range(TimeBetweenBubblesMIN, TimeBetweenBubblesMAX);
            }
        
        }
	}
    /// <summary>
    /// While IsActive is false, neither spawn path advances the timer, so the countdown resumes
    /// where it stopped.
    /// </summary>
    public void StartBubbles() {
        IsActive = true;
    }
    public void StopBubbles() {
        IsActive = false;
    }
    IEnumerator HandleBubblesWhilePaused() {
        // This loops without end. Unlike Update, each burst here spawns exactly one bubble
        // regardless of SpawnRate.
        while (true) {
            if (IsActive) {
                _Timer = _Timer - Time.fixedDeltaTime;

                if(_Timer < 0) {
                    GameObject go = Instantiate(BubblePrefab, SpawnTransform.position, SpawnTransform.rotation) as GameObject;
                    go.transform.SetParent(SpawnTransform);
                    if (CircleSpawner)
                    { go.transform.Translate(Random.insideUnitCircle * RadiusForCircleSpawn); }
                    else
                    { go.transform.Translate(Random.Range(-xSpawnOffset, xSpawnOffset), Random.Range(-ySpawnOffset, ySpawnOffset), 0); }
                    go.GetComponent<Image>().color = colorTint;
                    go.GetComponent<Animator>().speed = Random.Range(MinSpeed, MaxSpeed);
                    go.GetComponent<ParticleBaseClass>().VelocityX = Velocity.x;
                    go.GetComponent<ParticleBaseClass>().VelocityY = Velocity.y;

                    _Timer = Random.Range(TimeBetweenBubblesMIN, TimeBetweenBubblesMAX);
                }
            }
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(Time.fixedDeltaTime));
        }
    }
}
