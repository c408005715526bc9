// Stand-in for Unity's engine: tilemaps (only what src/ uses).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tilemap : Behaviour
    {
        [NonSerialized] readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var tile) ? tile : null;

        /// <summary>
        /// Worked out afresh from the stored tiles on each read, so it shrinks as soon as tiles go,
        /// whereas Unity's cellBounds only shrinks once CompressBounds is called.
        /// </summary>
        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0) return new BoundsInt();
                var k = tiles.Keys;
                var min = new Vector3Int(k.Min(p => p.x), k.Min(p => p.y), k.Min(p => p.z));
                return new BoundsInt(min, new Vector3Int(k.Max(p => p.x) - min.x + 1, k.Max(p => p.y) - min.y + 1, k.Max(p => p.z) - min.z + 1));
            }
        }
    }

    public class TilemapRenderer : Renderer { }

    public class TilemapCollider2D : Collider2D { }
}
