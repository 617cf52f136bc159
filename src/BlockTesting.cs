using UnityEngine;

public class BlockTesting : SingletonBehaviour<BlockTesting>	//this class should only be used for testing. 
{
	[SerializeField]
	private bool 	m_testMode;
	/// <summary>
	/// The flag can be switched at runtime as well as in the inspector.
	/// </summary>
	public bool 	testMode { get { return m_testMode; } set { m_testMode = value; } }
}
