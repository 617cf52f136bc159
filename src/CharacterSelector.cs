/*
 * A swipe carousel for choosing a character. Awake places each character's large prefab evenly
 * around a pivot, and Start turns the pivot to the active character from BackEnd. A horizontal
 * swipe faster than the threshold picks the neighbouring character and plays the swipe reaction.
 * That reaction's callback updates the name and description texts and broadcasts the new choice.
 * The Idle and Rotating states ensure that only one swipe is handled until the callback runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSelector : InputResponder {

    /// <summary>
    /// While Rotating, new swipes are ignored until SelectedPlayerChanged sets the state back to
    /// Idle.
    /// </summary>
    private enum State {
        Idle,
        Rotating
    }

    private State m_state = State.Idle;

    [SerializeField]
    private List<CharacterDescription> m_characters;
    [SerializeField]
    private CharacterDescription m_currentCharacter;
    [SerializeField]
    private Camera m_camera;
    [SerializeField]
    private float m_radius;
    [SerializeField]
    private Transform m_pivot;
    [SerializeField]
    private TextMesh m_characterName;
    [SerializeField]
    private TextMesh m_characterDescription;

    [ReactionField]
    [SerializeField]
    private UnityEngine.Object m_swipeReaction;
    [SerializeField]
    private iTweenEvent m_swipeRotateTo;
    [SerializeField]
    private float m_swipeMinVelocity = 0.1f;

    public CharacterDescription currentCharacter {
        get {
            return m_currentCharacter;
        }
    }

    private void Awake() {

        m_currentCharacter = SingletonBehaviour<BackEnd>.instance.activeCharacter;

        // With 4 characters the angle is 90, so entry i sits 180 + 90i degrees around the up axis
        // at m_radius from the pivot.
        var angle = 360f / (m_characters.Count);
        var cameraRotation = m_camera.transform.localRotation;
        for(var i = 0; i < m_characters.Count; ++i){

            var offsetDir = Quaternion.AngleAxis(180f + i * angle, Vector3.up) * Vector3.forward;
            var offset = offsetDir * m_radius;

            var go = Instantiate(m_characters[i].Large, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = m_pivot;
            go.transform.localPosition = offset;
            // The rotation is set before FixedRotation is added. So the rotation that
            // FixedRotation captures in Awake is the camera's, and each figure keeps it while the
            // pivot turns.
            go.transform.localRotation = cameraRotation;
            go.AddComponent<FixedRotation>();

        }

    }

    void Start() {

        // Rotating by -index steps brings that entry from 180 + index*angle back to 180 degrees;
        // for example, index 2 of 4 turns the pivot by -180.
        var initialIndex = m_characters.IndexOf(m_currentCharacter);

        var angle = 360f / m_characters.Count;

        m_pivot.rotation = Quaternion.AngleAxis(-initialIndex * angle, Vector3.up);
        SetCharacterDescription(m_currentCharacter);
    }

    private void SetCharacterDescription(CharacterDescription desc) {

        m_currentCharacter = desc;
        m_characterName.text = desc.Name;
        m_characterDescription.text = desc.Description;
    }

    public override InputPassing OnTouchBegan(InputTouch touch) {
        return InputPassing.Hold;
    }

    public override InputPassing OnTouchStationary(InputTouch touch) {
        return InputPassing.Hold;
    }

    public override InputPassing OnTouchMoved(InputTouch touch) {

        // Only horizontal velocity counts; a positive value gives dir 1 and a negative value gives
        // dir -1.
        var velocity = touch.deltaPrevWorldVelocity.x;

        if(m_state == State.Idle && (Mathf.Abs(velocity) > m_swipeMinVelocity)){
            m_state = State.Rotating;

            var dir = velocity > 0 ? 1 : -1;
            NextCharacter(dir);
        }

        return InputPassing.Hold;
    }

    /// <summary>
    /// Passed as the reaction's completion callback. It refreshes the texts, allows swipes again
    /// and tells all listeners the new character.
    /// </summary>
    private void SelectedPlayerChanged(GameObject go){
        SetCharacterDescription(m_currentCharacter);
        m_state = State.Idle;
        BroadcastRoot.BroadcastMessageToAll("OnSelectedPlayerChanged", m_currentCharacter);
    }

    private void NextCharacter(int dir) {

        var currentIndex = m_characters.IndexOf(m_currentCharacter);
        // Adding Count before the modulo keeps the index non-negative: from 0 with dir -1 and 4
        // characters, (0 - 1 + 4) % 4 = 3.
        var nextIndex = (currentIndex + dir + m_characters.Count) % m_characters.Count;

        m_currentCharacter = m_characters[nextIndex];
        // The rotate-to event's y is the current yaw minus dir steps; for example, yaw 90 with dir
        // 1 and 4 characters gives 0.
        m_swipeRotateTo.Values["y"] = m_pivot.rotation.eulerAngles.y + 360f / m_characters.Count * -dir;

        ReactionPlayer.Play(m_swipeReaction, m_pivot.gameObject, this, SelectedPlayerChanged);
    }

    public override InputPassing OnTouchEnded(InputTouch touch) {
        return InputPassing.Consume;
    }
}
