using UnityEngine;

/// <summary>
/// The aliens (fizzies): a trigger zone with its animators that captures a live block staying in it
/// and then rides on that block. Under "Collectables" they are the aliens a level asks to rescue.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// An alien waiting at a point. A live block that stays on it for minTime seconds captures it;
    /// the rescue is worth points (and as many coins after a win).
    /// </summary>
    public static AlienPowerController MakeAlien(string name, Transform parent, Vector2 position, int points, float minTime = 1f)
    {
        GameObject alien = MakeSprite(name, parent, new Vector2(0.6f, 0.6f), 50);
        alien.transform.position = position;
        CircleCollider2D zone = alien.AddComponent<CircleCollider2D>();
        zone.radius = 0.3f;
        zone.isTrigger = true;
        alien.AddComponent<Animator>().runtimeAnimatorController = Animation("alien", "Idle", "Capturing", "Captured", "CanDrop", "CannotDrop", "Calm");
        GameObject fizzie = MakeSprite("Fizzie", alien.transform, new Vector2(0.6f, 0.6f), 51);
        Animator fizzieAnimator = fizzie.AddComponent<Animator>();
        fizzieAnimator.runtimeAnimatorController = Animation("good_alien", "Idle", "IdleBottle", "Capturing", "Satisfied", "Captured", "Tapped", "GoOff", "AngryWarn", "Blink", "BlinkBottle");
        // Its FizzieAnimator blinks it now and then; a blink goes back to the idle it came from.
        fizzieAnimator.runtimeAnimatorController.AddExit("Blink", "Idle");
        fizzieAnimator.runtimeAnimatorController.AddExit("BlinkBottle", "IdleBottle");
        fizzie.AddComponent<FizzieAnimator>();

        AlienPowerController controller = alien.AddComponent<AlienPowerController>();
        controller.FizzieSpriteAnimator = fizzieAnimator;
        Set(controller, "m_collectable", true);
        Set(controller, "m_minTime", minTime);
        Set(controller, "m_collectPoints", points);
        return controller;
    }

    /// <summary>An animator controller whose states last a second each; the first is the default and loops.</summary>
    public static RuntimeAnimatorController Animation(string name, params string[] states)
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = name };
        for (int i = 0; i < states.Length; i++)
        {
            controller.AddState(states[i], 1f, i == 0);
        }
        controller.defaultState = states[0];
        return controller;
    }
}
