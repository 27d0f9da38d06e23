/*
 * Serializable holder for a live and a development key string; GetKey always returns the live key,
 * and the development key is only stored and exposed.
 */
using System;
using UnityEngine;

[Serializable]
public class ApiKey
{
	[SerializeField] private string live;
	[SerializeField] private string development;

	public string Development
	{
		get { return development; }
		set { development = value; }
	}

	public string Live
	{
		get { return live; }
		set { live = value; }
	}

	public string GetKey()
	{
		return Live;
	}
}
