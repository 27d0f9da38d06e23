/*
 * Shows where effects recently targeted. Add records a source and its bounds, and Update draws
 * every recorded rectangle as a quad whose alpha fades over Duration seconds before the entry is
 * dropped. A repeated Add from a source already in the list replaces its bounds and restarts its
 * timer instead of stacking another quad, except for the shared default sources, which always add
 * a new entry. Start waits for DebugSettings and sets visibility from its Targeting flag, and
 * Update does nothing while that flag is off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;
using UnityEngine;

public class DebugTargeting : Singleton<DebugTargeting>
{
	/// <summary>
	/// Seconds an entry stays on screen; also the divisor that scales its alpha.
	/// </summary>
	private const float Duration = 0.5f;

	[SerializeField] private GameObject content;

	[SerializeField] private MeshFilter filter;

	[SerializeField] private MeshRenderer meshRenderer;

	[SerializeField] private Color32 vikingColor;

	[SerializeField] private Color32 trollColor;

	[NonSerialized] private bool show;

	public bool Show
	{
		get { return show; }
		set
		{
			show = value;
			Toggle(value);
		}
	}

	private void Toggle(bool value)
	{
		content.SetActive(value);
	}

	[UsedImplicitly]
	public IEnumerator Start()
	{
		while (!Singleton<DebugSettings>.HasInstance()) {
			yield return null;
		}
		Show = Singleton<DebugSettings>.Instance.Targeting;
	}

	private class Entry
	{
		public Entry(IEffectSource source, Rect bounds, UnitSide side, float timeLeft)
		{
			Source = source;
			Bounds = bounds;
			TimeLeft = timeLeft;
		}

		public Rect Bounds { get; set; }
		public float TimeLeft { get; set; }
		public IEffectSource Source { get; set; }
	}

	/// <summary>
	/// Shared between the static Add, which reaches it through the singleton instance, and Update,
	/// which draws and expires it.
	/// </summary>
	private readonly List<Entry> entries = new List<Entry>();

	[Conditional("DEBUG")]
	private void Clear()
	{
		filter.mesh.Clear();
		entries.Clear();
	}

	[UsedImplicitly, Conditional("DEBUG")]
	private void Update()
	{
		if (Singleton<DebugSettings>.Instance.Targeting == false) {
			return;
		}

		var mesh = filter.mesh;
		mesh.Clear();
			
		var count = entries.Count;
		var vertices = new Vector3[4 * count];
		var colors = new Color32[4 * count];
		var normals = new Vector3[4 * count];
		var uv = new Vector2[4*count];
		var triangles = new int[6 * count];
		int nr = 0;
		
		// Walking backwards lets RemoveAt drop an expired entry without shifting entries still to
		// be visited; an entry is still drawn in the frame it expires.
		for (var i = entries.Count-1; i >= 0; i--) {
			var entry = entries[i];
			var pos = entry.Bounds.center;

			// Center plus or minus half the size gives the same corners as the rectangle's min and
			// max.
			vertices[4 * nr] = pos + new Vector2(-entry.Bounds.width/2, -entry.Bounds.height/2 );
			vertices[4 * nr + 1] = pos + new Vector2(entry.Bounds.width / 2, -entry.Bounds.height / 2);
			vertices[4 * nr + 2] = pos + new Vector2(entry.Bounds.width / 2, entry.Bounds.height / 2);
			vertices[4 * nr + 3] = pos + new Vector2(-entry.Bounds.width / 2, entry.Bounds.height / 2);

			var color = FindVertexColor(entry);
			colors[4 * nr] = color;
			colors[4 * nr + 1] = color;
			colors[4 * nr + 2] = color;
			colors[4 * nr + 3] = color;

			normals[4 * nr] = new Vector3(0, 0, -1);
			normals[4 * nr + 1] = new Vector3(0, 0, -1);
			normals[4 * nr + 2] = new Vector3(0, 0, -1);
			normals[4 * nr + 3] = new Vector3(0, 0, -1);

			uv[4 * nr] = new Vector2(0, 0);
			uv[4 * nr + 1] = new Vector2(1, 0);
			uv[4 * nr + 2] = new Vector2(1, 1);
			uv[4 * nr + 3] = new Vector2(0, 1);

			triangles[6 * nr] = 4 * nr;
			triangles[6 * nr + 1] = 4 * nr + 2;
			triangles[6 * nr + 2] = 4 * nr + 1;
			triangles[6 * nr + 3] = 4 * nr;
			triangles[6 * nr + 4] = 4 * nr + 3;
			triangles[6 * nr + 5] = 4 * nr + 2;
			nr++;

			// TimeLeft falls by each frame's duration, e.g. at 60 frames per second a fresh entry
			// lasts about 30 frames.
			entry.TimeLeft -= Time.deltaTime;
			if (entry.TimeLeft <= 0f) {
				entries.RemoveAt(i);
			}
		}
			
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.colors32 = colors;
	}

	private Color32 FindVertexColor(Entry entry)
	{
		// Alpha peaks at 127 for a fresh entry and falls linearly, e.g. 0.25 seconds left gives
		// 127*0.25/0.5 = 63.5, truncated to 63.
		var alpha = (byte)(127 * entry.TimeLeft / Duration);

		switch (entry.Source.Side) {
			case UnitSide.None:
				return new Color32(255, 255, 255, alpha);
			// A Vikings source is drawn in trollColor and a Trolls source in vikingColor, keeping
			// only the color's RGB with the fading alpha.
			case UnitSide.Vikings:
				return new Color32(trollColor.r, trollColor.g, trollColor.b, alpha);
			case UnitSide.Trolls:
				return new Color32(vikingColor.r, vikingColor.g, vikingColor.b, alpha);
			default:
				// Any other side gets fully transparent black.
				return new Color32(0, 0, 0, 0);
		}
	}

	[Conditional("DEBUG")]
	public static void Add(IEffectSource source, Rect bounds)
	{
		// Returns quietly when there is no instance or the component is disabled; being
		// Conditional("DEBUG"), calls to Add are left out entirely when DEBUG isn't defined.
		if (Singleton<DebugTargeting>.HasInstance() == false ||
		    Singleton<DebugTargeting>.Instance.enabled == false) {
			return;
		}

		// If many things effect the same area, don't overdraw it.
		if (source != NoEffectSource.Default && source != SpellEffectSource.Default) {
			foreach (var entry in Singleton<DebugTargeting>.Instance.entries) {
				if (entry.Source == source) {
					// Lengthen the length
					entry.Bounds = bounds;
					entry.TimeLeft = Duration;
					return;
				}
			}
		}
		Singleton<DebugTargeting>.Instance.entries.Add(new Entry(source, bounds, source.Side, Duration));
	}
}
