/*
 * Builds a chain of jointed segment sprites and bends it each frame to span from an anchor at
 * LockedX to the object named Pivot. Start creates the segments, each parented to the one before
 * so rotations compound down the chain. UpdateXPos sets the anchor's x and a per-block pivot
 * offset. Update then either places the pivot for a live cursor or eases it back to the anchor,
 * derives the bend angle from the span, and passes it to RotateSegments.
 */
using UnityEngine;


public class CANadaArm : MonoBehaviour 
{
	

	[SerializeField]
	public int m_numSegments = 4;
	[SerializeField]
	private float m_length = 4.0f;
	[SerializeField]
	private float m_expansionSpeed = 1.0f;
	[SerializeField]
	private float m_contractionSpeed = 1.0f;
	[SerializeField]
	private Vector3 m_offset = new Vector3(0.0f, 0.0f, 0.0f);

	[SerializeField]
	private Transform m_segmentPrefab;
	[SerializeField]
	private Transform m_endSegmentPrefab;
	[SerializeField]
	private Transform m_fullEndSegmentPrefab;
	
    bool ConveyorRetracting = false;

	private Vector3 defaultPos = new Vector3();

	public float PivotOffsetY = 2.7f;

	public float LockedX = 0;

	public float Block1x3_Offset = 1.0f;
	public float Block1x4_Offset = 1.0f;
	public float Block2x2_Offset = 1.0f;
	public float Block2x3_Offset = 1.0f;
	public float BlockAngleArch_Offset = 1.0f;
	public float BlockDome_Offset = 1.0f;
	public float BlockElbow_Offset = 1.0f;
	public float BlockElbowReverse_Offset = 1.0f;
	public float BlockHex_Offset = 1.0f;
	public float BlockL_Offset = 1.0f;
	public float BlockLongT_Offset = 1.0f;
	public float BlockSmallT_Offset = 1.0f;
	public float BlockT_Offset = 1.0f;

	public GameObject TargetObject;
	private Transform[] m_segments;
	private PlacementCursor m_cursor;

	private float m_arcAngle;
	private float m_baseAngle;
	private float m_angleMultiplier;

    void Awake() 
	{
		m_cursor = GameObject.FindObjectOfType<PlacementCursor>();
	}

	void Start()
	{
		TargetObject = GameObject.Find("Pivot");
		defaultPos = transform.position;
		// Holds one slot more than m_numSegments: slot 0 is an extra segment hung directly off
		// this transform, and slots 1 to m_numSegments form the chain.
		m_segments = new Transform[m_numSegments+1];
		Transform parentLink = transform;
		{
			m_segments[0] = Instantiate(m_segmentPrefab);
			m_segments[0].parent = transform;
			m_segments[0].localRotation = Quaternion.Euler(0, 0, 180);
			m_segments[0].localPosition = new Vector3(m_length, 0, 0);
            SpriteRenderer SR = m_segments[0].GetComponentInChildren<SpriteRenderer>();
            SR.sortingOrder += 2;
		}
		for (int segId = 0; segId < m_numSegments; ++segId)
		{
			Transform prefab = m_segmentPrefab;
			if (segId == (m_numSegments - 1))
			{
				prefab = m_endSegmentPrefab;
			}
			Transform instance = Instantiate(prefab);

            SpriteRenderer SR = instance.GetComponentInChildren<SpriteRenderer>();
            // Earlier links draw on top: with four segments the added sorting orders are 3, 2, 1
            // and 0.
            SR.sortingOrder += (3 - segId);

            instance.parent = parentLink;
			// Odd links are turned 180 degrees so the chain folds back on itself at each joint.
			if (segId % 2 == 0)
			{
				instance.localPosition = new Vector3(m_length, 0, 0);
			}
			else
			{
				instance.localPosition = new Vector3(m_length, 0, 0);
				instance.localRotation = Quaternion.Euler(0, 0, 180);
			}
			parentLink = instance;
			m_segments[1+segId] = instance;
		}
		
		Camera cam = Camera.main;
		// An aspect below 0.6 is a tall portrait screen, which gets the higher starting height.
		if ( cam.aspect < 0.6f )
		{
			transform.position = new Vector3(transform.position.x, 23.3f, transform.position.z );
		}
		else
		{
			transform.position = new Vector3(transform.position.x, 13.9f, transform.position.z );
		}

	}
	
	/// <summary>
	/// This transform takes the base direction minus 90 degrees plus the scaled arc. Inner links
	/// alternate between plus and minus twice the arc, each offset by 180, so neighbouring links
	/// fold in opposite directions.
	/// </summary>
	void RotateSegments(float angleMul)
	{
		float realArcAngle = m_arcAngle * angleMul;
		{
			transform.localRotation = Quaternion.Euler(0, 0, m_baseAngle-90) * Quaternion.Euler(0, 0, realArcAngle);
		}
		for (int i = 1; i < m_numSegments-1; ++i)
		{
			if (i % 2 == 0)
			{
				m_segments[i].localRotation = Quaternion.Euler(0, 0, 2 * realArcAngle + 180);
			}
			else
			{
				m_segments[i].localRotation = Quaternion.Euler(0, 0, -2 * realArcAngle + 180);
			}
		}
	}

	public void UpdateXPos(float lockedXPos, BlockBody blockObject, bool leftSide)
	{
		float offset = 0;
		float placeMarker = 0.4f; 

		if(leftSide){
			placeMarker = -0.4f;
		}
		// The anchor sits 0.4 right of the given x, or 0.4 left of it when leftSide is set.
		LockedX = lockedXPos + placeMarker;
		// A block name that matches no case leaves the offset at 0.
		switch (blockObject.BlockName)
		{
		case "1x3":
			offset = Block1x3_Offset;
			break;
		case "1x4":
			offset = Block1x4_Offset;
			break;
		case "2x2":
			offset = Block2x2_Offset;
			break;
		case "2x3":
			offset = Block2x3_Offset;
			break;
		case "Angle":
			offset = BlockAngleArch_Offset;
			break;
		case "Dome":
			offset = BlockDome_Offset;
			break;
		case "Elbow R":
			offset = BlockElbow_Offset;
			break;
		case "Elbow L":
			offset = BlockElbowReverse_Offset;
			break;
		case "Hex":
			offset = BlockHex_Offset;
			break;
		case "L":
			offset = BlockL_Offset;
			break;
		case "Long T":
			offset = BlockLongT_Offset;
			break;
		case "Small T":
			offset = BlockSmallT_Offset;
			break;
		case "T":
			offset = BlockT_Offset;
			break;
		}
		PivotOffsetY = offset;
		// Moves the cursor up 20 units in its own local space.
		m_cursor.transform.Translate(0, 20, 0);

	}

	public void RetractConveyor()
    {
        ConveyorRetracting = true;
    }

    public void UseConveyor()
    {
        ConveyorRetracting = false;
    }


    void Update()
    {

        // While PlacementMode.HasFizzie is set, the cursor is parked at y 20 and the arm is not
        // updated this frame.
        if ( PlacementMode.HasFizzie )
        {
            m_cursor.gameObject.transform.position = new Vector3(m_cursor.gameObject.transform.position.x, 20, m_cursor.transform.position.z);
            return;
        }
        

        
        if ( !m_cursor.gameObject.activeInHierarchy  
			|| !m_cursor.enabled )
		{
			// Lerp covers a fixed fraction of the remaining gap each frame, so the pivot slows as
			// it nears the anchor. The test below uses Unity's approximate vector equality.
			float step = Time.deltaTime * m_contractionSpeed;
			TargetObject.transform.position = Vector3.Lerp(TargetObject.transform.position, new Vector3(LockedX, defaultPos.y, defaultPos.z), step);

			if(TargetObject.transform.position == new Vector3(LockedX, defaultPos.y, defaultPos.z))
			{
				m_cursor.gameObject.transform.position = new Vector3(m_cursor.gameObject.transform.position.x, 20, m_cursor.transform.position.z);
			}
		}
		else
		{

			TargetObject.transform.localPosition = Vector3.zero;

			// With the cursor live, the pivot sits PivotOffsetY above its parent's origin, and the
			// bend multiplier grows toward 1 at m_expansionSpeed per second.
			TargetObject.transform.localPosition = new Vector3(0f, PivotOffsetY, 0f);


			for (int j = 1; j < m_segments.Length; j++)
            {
                m_segments[j].gameObject.SetActive(true);
            }

			m_angleMultiplier = Mathf.Clamp01(m_angleMultiplier + Time.deltaTime*m_expansionSpeed);
		}
		
		this.transform.position = TargetObject.transform.position;
        Vector3 anchorPosition = new Vector3(LockedX, defaultPos.y, this.transform.position.z);
		Vector3 translation = anchorPosition - TargetObject.transform.position;

        translation.z = 0.0f;

		float length = (translation - m_offset).magnitude;
		// Establish upper bound on length.
        length = Mathf.Min(length, m_numSegments * m_length);
        // Each link is a chord of a circle of radius m_length. For a length of 4, four links and a
        // span of 8, each link is 2 and the arc is 2·asin(2/8), about 29 degrees. At the cap of 16
        // each link is 4 and the arc is 60 degrees, so Asin's argument never exceeds 0.5.
        float link = length / m_numSegments;
		m_arcAngle = 2 * Mathf.Asin(link / (2 * m_length));
		m_arcAngle *= Mathf.Rad2Deg;

		m_baseAngle = Mathf.Atan2(translation.y, translation.x) * Mathf.Rad2Deg;

		RotateSegments(m_angleMultiplier);


		for (int i = 0; i < m_numSegments; ++i)
        {
            Vector3 segmentPos = m_segments[i].position;
            Vector3 targetPos = TargetObject.transform.position;
            Debug.DrawLine(segmentPos, targetPos, ((i % 2) == 1) ? Color.green : Color.red);
        }
		
	}

    
	

    
}
