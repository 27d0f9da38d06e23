/*
 * Debug view of unit collision bounds. Each frame while the Collision setting is on, it rebuilds a
 * mesh with one colored quad per targetable unit in the stage registry. Quads are tinted by unit
 * side using the two serialized colors. Show only toggles the content object; whether the mesh is
 * rebuilt depends on the setting.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class DebugCollision : Singleton<DebugCollision>
{
    /// <summary>
    /// Timed record of an effect source's bounds and side.
    /// </summary>
    private class Entry
    {
        public Entry(IEffectSource source, Rect bounds, UnitSide side, float timeLeft)
        {
            Source = source;
            Bounds = bounds;
            Side = side;
            TimeLeft = timeLeft;
        }

        public Rect Bounds { get; set; }
        public UnitSide Side { get; set; }
        public float TimeLeft { get; set; }
        public IEffectSource Source { get; set; }
    }

    private const float Duration = 0.5f;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private MeshFilter filter;

    [SerializeField]
    private MeshRenderer meshRenderer;

    [SerializeField]
    private Color32 vikingColor;

    [SerializeField]
    private Color32 trollColor;


    [NonSerialized]
    private bool show;

    public bool Show
    {
        get { return show; }
        set
        {
            show = value;
            // Setting Show activates or hides the content object at once.
            Toggle(value);
        }
    }

    private void Toggle(bool value)
    {
        content.SetActive(value);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    private void Clear()
    {
        filter.mesh.Clear();
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [UsedImplicitly]
    private void Update()
    {
        if (!Singleton<DebugSettings>.Instance.Collision)
            return;

        var mesh = filter.mesh;
        // Cleared before the new arrays are assigned so that old triangle indexes never point past
        // a shorter vertex array, which Unity rejects.
        mesh.Clear();

        // Without a registry the mesh stays empty.
        if (PausableSingleton<Stage>.Instance.Registry == null)
            return;

        var units = PausableSingleton<Stage>.Instance.Registry.FindUnits().Where(unit => unit.Targetable);
        int len = units.Count();
        // Each unit gets four corners and six triangle indexes: three units give 12 vertices and
        // 18 indexes.
        var vertices = new Vector3[4 * len];
        var colors = new Color32[4 * len];
        var normals = new Vector3[4 * len];
        var uv = new Vector2[4 * len];
        var triangles = new int[6 * len];
        int index = 0;
        foreach (var unit in units)
        {
            Vector2 center = unit.Bounds.center;
            // Corners go bottom-left, bottom-right, top-right, top-left around the center of the
            // bounds.
            vertices[4 * index] = center + new Vector2(-unit.Bounds.width / 2f, -unit.Bounds.height / 2f);
            vertices[4 * index + 1] = center + new Vector2(unit.Bounds.width / 2f, -unit.Bounds.height / 2f);
            vertices[4 * index + 2] = center + new Vector2(unit.Bounds.width / 2f, unit.Bounds.height / 2f);
            vertices[4 * index + 3] = center + new Vector2(-unit.Bounds.width / 2f, unit.Bounds.height / 2f);

            var vertexColor = FindVertexColor(unit);
            colors[4 * index] = vertexColor;
            colors[4 * index + 1] = vertexColor;
            colors[4 * index + 2] = vertexColor;
            colors[4 * index + 3] = vertexColor;

            // All normals point along -Z.
            normals[4 * index] = new Vector3(0f, 0f, -1f);
            normals[4 * index + 1] = new Vector3(0f, 0f, -1f);
            normals[4 * index + 2] = new Vector3(0f, 0f, -1f);
            normals[4 * index + 3] = new Vector3(0f, 0f, -1f);

            uv[4 * index] = new Vector2(0f, 0f);
            uv[4 * index + 1] = new Vector2(1f, 0f);
            uv[4 * index + 2] = new Vector2(1f, 1f);
            uv[4 * index + 3] = new Vector2(0f, 1f);

            // Two triangles, (0,2,1) and (0,3,2), counted from the unit's first vertex; the unit
            // at index 2 uses vertices 8 to 11 and fills slots 12 to 17.
            triangles[6 * index] = 4 * index;
            triangles[6 * index + 1] = 4 * index + 2;
            triangles[6 * index + 2] = 4 * index + 1;
            triangles[6 * index + 3] = 4 * index;
            triangles[6 * index + 4] = 4 * index + 3;
            triangles[6 * index + 5] = 4 * index + 2;

            index++;
        }
        // Vertices are set before triangles so every index is in range when the triangles are
        // assigned.
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.colors32 = colors;
    }

    private Color32 FindVertexColor(Unit entry)
    {
        // Each known side takes one of the serialized colors with alpha forced to 255; None is
        // opaque white and any other value is transparent black.
        switch (entry.Side)
        {
            case UnitSide.None:
                return new Color32(255, 255, 255, 255);
            case UnitSide.Vikings:
                return new Color32(trollColor.r, trollColor.g, trollColor.b, 255);
            case UnitSide.Trolls:
                return new Color32(vikingColor.r, vikingColor.g, vikingColor.b, 255);
            default:
                return new Color32(0, 0, 0, 0);
        }
    }
}
