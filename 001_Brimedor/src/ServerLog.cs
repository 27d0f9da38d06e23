/*
 * MonoBehaviour with a nested Entry type; neither holds data or behaviour.
 */
using UnityEngine;

public class ServerLog : MonoBehaviour
{

	public class Entry 
	{
		public Entry()
		{
		}

	}
}
