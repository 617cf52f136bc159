/*
 * Checks how the scene's InputDispatcher routes the phases of a touch between a responder on a
 * collider under the touch and a responder with no collider. Each Recorder logs every phase it is
 * given and answers with a set InputPassing value. Build makes the camera, the dispatcher, the
 * target and the global recorder in one scene, then steps once before any touch is sent. The tests
 * then tap or drag through Host and compare the two logs to see which answers keep, stop or pass a
 * touch on.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

public class InputDispatcherTests : World
{
    /// <summary>
    /// Began answers the began phase, and Later answers both moved and ended, so a test can treat
    /// the start of a touch apart from the rest of it.
    /// </summary>
    class Recorder : InputResponder
    {
        public readonly List<string> Seen = new List<string>();
        public InputPassing Began = InputPassing.Pass;
        public InputPassing Later = InputPassing.Pass;

        public override InputPassing OnTouchBegan(InputTouch touch) { Seen.Add("began"); return Began; }
        public override InputPassing OnTouchMoved(InputTouch touch) { Seen.Add("moved"); return Later; }
        public override InputPassing OnTouchEnded(InputTouch touch) { Seen.Add("ended"); return Later; }
    }

    Recorder m_onCollider;
    Recorder m_global;

    void Build(InputPassing colliderBegan, InputPassing colliderLater)
    {
        Driver.Build(() =>
        {
            Scenes.MakeCamera(5f);
            Scenes.Make("InputDispatcher", null, typeof(InputDispatcher));
            GameObject target = Scenes.Make("Target", null, typeof(BoxCollider2D));
            m_onCollider = target.AddComponent<Recorder>();
            m_onCollider.Began = colliderBegan;
            m_onCollider.Later = colliderLater;
            m_global = Scenes.Make("Global").AddComponent<Recorder>();
        });
        // One step runs the scene built above before the test sends its first touch.
        Driver.Step();
    }

    [Fact]
    public void HoldKeepsTheLaterPhasesWithTheHolder()
    {
        Build(InputPassing.Hold, InputPassing.Hold);
        Host.Drag(Vector2.zero, new Vector2(3, 0), 0.1f);

        // The drag gives one began, a run of moved phases and one ended, and the holder gets all
        // of them.
        Assert.Equal(new[] { "began", "moved", "moved", "moved", "moved", "moved", "moved", "ended" }, m_onCollider.Seen);
        Assert.Empty(m_global.Seen);
    }

    [Fact]
    public void ConsumeStopsTheTouchAndPassGoesOn()
    {
        Build(InputPassing.Consume, InputPassing.Consume);
        Host.Tap(Vector2.zero);
        // The later phases of a touch nobody holds skip the colliders' responders.
        Assert.Equal(new[] { "began" }, m_onCollider.Seen);
        // Consume on began keeps the began phase from the global recorder, but ended still reaches
        // it because no one held the touch.
        Assert.Equal(new[] { "ended" }, m_global.Seen);

        // With Pass on began, the began phase goes on to the global recorder too, while Later
        // stays Consume.
        m_onCollider.Began = InputPassing.Pass;
        m_onCollider.Seen.Clear();
        m_global.Seen.Clear();
        Host.Tap(Vector2.zero);
        Assert.Equal(new[] { "began" }, m_onCollider.Seen);
        Assert.Equal(new[] { "began", "ended" }, m_global.Seen);
    }

    [Fact]
    public void OnlyCollidersUnderTheTouchAreAsked()
    {
        Build(InputPassing.Consume, InputPassing.Consume);
        // (3, 3) is off the target's collider, so only the global recorder is asked, and it gets
        // both phases.
        Host.Tap(new Vector2(3, 3));

        Assert.Empty(m_onCollider.Seen);
        Assert.Equal(new[] { "began", "ended" }, m_global.Seen);
    }
}
