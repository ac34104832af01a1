// Stands in for Unity's Sprite (2D module) and UnityEngine.U2D's SpriteAtlas and SpriteAtlasManager.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        Vector2 normPivot;
        // In pixels from the rect's corner, as Unity reports it.
        public Vector2 pivot => new Vector2(normPivot.x * rect.width, normPivot.y * rect.height);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, normPivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        const int Cell = 64, Columns = 16;
        readonly List<string> names = new List<string>();
        Texture2D sheet;

        public SpriteAtlas() { }
        // Stand-in only: an atlas holding blank 64x64 sprites with these names.
        public SpriteAtlas(string name, IEnumerable<string> spriteNames)
        {
            this.name = name;
            names = spriteNames.Distinct().ToList();
            sheet = new Texture2D(Cell * Columns, Cell * Math.Max(1, (names.Count + Columns - 1) / Columns)) { name = name };
        }

        public int spriteCount => names.Count;

        // Like Unity: a new clone on every call, or null for an unknown name.
        public Sprite GetSprite(string name)
        {
            int i = names.IndexOf(name);
            if (i < 0) return null;
            Sprite s = Sprite.Create(sheet, new Rect(i % Columns * Cell, i / Columns * Cell, Cell, Cell), new Vector2(0.5f, 0.5f));
            s.name = name + "(Clone)";
            return s;
        }
    }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
    }
}
