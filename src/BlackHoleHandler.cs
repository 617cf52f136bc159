using UnityEngine;

public class BlackHoleHandler : MonoBehaviour 
{
	public AudioClip WormHoleSound;

	/// <summary>
	/// The hole's pull: a block that comes into it plays its "BlackHole" state, whose events call
	/// Absorb and RemoveBlockFromFreezeList on the block's own handler.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		if (!GetComponent<BlockBody>())
			other.SendMessage("SetAnimationState", "BlackHole", SendMessageOptions.DontRequireReceiver);
	}

	public void Absorb()
	{
		SoundManager.Instance.PlaySoundClip(WormHoleSound, 1f);
	}

	/// <summary>
	/// Frees a block from glue. It releases the block's own glue if it carries a Gloop power, and
	/// detaches it from every touching Gloop block.
	/// </summary>
	public void RemoveBlockFromFreezeList(GameObject block)
	{
		bool foundGlue = false;

		BlockBody tempBody = block.GetComponent<BlockBody>();
		if(tempBody.GetComponentInChildren<AlienPowerController>() && 
		   tempBody.GetComponentInChildren<AlienPowerController>().FizzieName == "Gloop")
		{
			tempBody.gameObject.GetComponent<GlueBlock>().ReleaseGlue();
		}

		for(int i = 0; i < tempBody.contacts.Count; i++)
		{
			if(tempBody.contacts[i].go != null)
			{
				if(tempBody.contacts[i].go.GetComponentInChildren<AlienPowerController>())
				{
					if(tempBody.contacts[i].go.GetComponentInChildren<AlienPowerController>().FizzieName == "Gloop")
					{
						tempBody.contacts[i].go.GetComponent<GlueBlock>().RemoveBlockFromGlue(tempBody);
						foundGlue = true;
					}
				}
			}
		}

		// The hinge is removed only when a touching Gloop block held this one. A block whose own
		// glue was released keeps its hinge.
		if(foundGlue)
		{
			Destroy(tempBody.GetComponent<HingeJoint2D>());
		}
	}
}
