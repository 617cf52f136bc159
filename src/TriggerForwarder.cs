/*
 * Relays this object's 2D trigger enter, stay and exit events to a receiver object through
 * SendMessage. The collider is passed as the argument, and no error is raised if nothing handles
 * the message.
 */
using UnityEngine;


public class TriggerForwarder : MonoBehaviour
{
    [SerializeField]
    private GameObject m_receiver;

    void Awake()
    {
        if (null == m_receiver)
        {
            // With no receiver set, the parent object gets the events.
            m_receiver = transform.parent.gameObject;
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (null != m_receiver)
        {
			m_receiver.SendMessage("OnTriggerEnter2D", coll, SendMessageOptions.DontRequireReceiver);
        }
    }
    private void OnTriggerStay2D(Collider2D coll)
    {
        if (null != m_receiver)
        {
			m_receiver.SendMessage("OnTriggerStay2D", coll, SendMessageOptions.DontRequireReceiver);
        }
    }
    private void OnTriggerExit2D(Collider2D coll)
    {
        if (null != m_receiver)
        {
			m_receiver.SendMessage("OnTriggerExit2D", coll, SendMessageOptions.DontRequireReceiver);
        }
    }
}
