// Stand-in for Futile, the game's sprite library: atlases are names, sprites and containers are plain nodes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Futile
{
    public static readonly FAtlasManager atlasManager = new FAtlasManager();
}

public class FAtlasManager
{
    public readonly List<string> Loaded = new List<string>();
    /// <summary>
    /// Only records the path and wraps it in an atlas; nothing is read from disk and no texture or
    /// elements are made, as Futile's loader does.
    /// </summary>
    public FAtlas LoadAtlas(string path) { Loaded.Add(path); return new FAtlas(path); }
    public FAtlas LoadImage(string path) { Loaded.Add(path); return new FAtlas(path); }
    /// <summary>
    /// Makes an element for any name, even one never loaded; Futile's atlas manager throws when no
    /// loaded atlas holds the name.
    /// </summary>
    public FAtlasElement GetElementWithName(string name) => new FAtlasElement(name);
}

public class FAtlas
{
    public string name;
    public FAtlas(string name) { this.name = name; }
}

public class FAtlasElement
{
    public string name;
    public FAtlasElement(string name) { this.name = name; }
}

public class FShader
{
    public string name;
    public FShader(string name) { this.name = name; }
}

public class FNode
{
    public float x, y, rotation, scaleX = 1f, scaleY = 1f, alpha = 1f;
    public bool isVisible = true;
    public FContainer container;
    public float scale { get => scaleX; set { scaleX = value; scaleY = value; } }
    public void SetPosition(Vector2 p) { x = p.x; y = p.y; }
    public void RemoveFromContainer() => container?.RemoveChild(this);
    public void MoveBehindOtherNode(FNode other) => MoveBeside(other, 0);
    public void MoveInFrontOfOtherNode(FNode other) => MoveBeside(other, 1);
    private void MoveBeside(FNode other, int offset)
    {
        if (other.container == null || other == this) return;
        FContainer target = other.container;
        RemoveFromContainer();
        target.children.Insert(target.children.IndexOf(other) + offset, this);
        container = target;
    }
}

public class FContainer : FNode
{
    public readonly List<FNode> children = new List<FNode>();
    public void AddChild(FNode node) { node.RemoveFromContainer(); children.Add(node); node.container = this; }
    public void RemoveChild(FNode node) { if (children.Remove(node)) node.container = null; }
}

public class FSprite : FNode
{
    public FAtlasElement element;
    public Color color = Color.white;
    public FShader shader;
    public float anchorX = 0.5f, anchorY = 0.5f;
    public FSprite(string elementName, bool quadType = true) { element = Futile.atlasManager.GetElementWithName(elementName); }
}

public class TriangleMesh : FSprite
{
    public struct Triangle
    {
        public int a, b, c;
        public Triangle(int a, int b, int c) { this.a = a; this.b = b; this.c = c; }
    }

    public Triangle[] triangles;
    public Vector2[] vertices;
    public Color[] verticeColors;

    public TriangleMesh(string elementName, Triangle[] triangles, bool customColor, bool atlasedImage = false) : base(elementName)
    {
        this.triangles = triangles;
        vertices = new Vector2[triangles.Max(t => System.Math.Max(t.a, System.Math.Max(t.b, t.c))) + 1];
        if (customColor) verticeColors = new Color[vertices.Length];
    }

    public void MoveVertice(int index, Vector2 pos) => vertices[index] = pos;

    /// <summary>A square grid of divs by divs quads, two triangles each.</summary>
    public static TriangleMesh MakeGridMesh(string elementName, int divs)
    {
        var tris = new List<Triangle>();
        for (int i = 0; i < divs; i++)
            for (int j = 0; j < divs; j++)
            {
                int v = i * (divs + 1) + j;
                tris.Add(new Triangle(v, v + 1, v + divs + 1));
                tris.Add(new Triangle(v + 1, v + divs + 1, v + divs + 2));
            }
        return new TriangleMesh(elementName, tris.ToArray(), true);
    }

    /// <summary>A strip of segments quads, four vertices each.</summary>
    public static TriangleMesh MakeLongMesh(int segments, bool pointyTip, bool customColor)
    {
        var tris = new List<Triangle>();
        for (int i = 0; i < segments; i++)
        {
            tris.Add(new Triangle(i * 4, i * 4 + 1, i * 4 + 2));
            tris.Add(new Triangle(i * 4 + 1, i * 4 + 2, i * 4 + 3));
        }
        return new TriangleMesh("Futile_White", tris.ToArray(), customColor);
    }
}
