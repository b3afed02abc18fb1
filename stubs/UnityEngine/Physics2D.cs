// Stand-in for the Unity engine's 2D colliders (UnityEngine), written from the game's calls. They only serve the
// engine's trigger pass: shapes at transform.position + offset, scale and rotation ignored.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal Vector2 center { get { return (Vector2)transform.position + offset; } }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
                return Vector2.Distance(ca.center, cb.center) < ca.radius + cb.radius;
            if (a is BoxCollider2D ba && b is BoxCollider2D bb)
                return Math.Abs(ba.center.x - bb.center.x) * 2f < ba.size.x + bb.size.x && Math.Abs(ba.center.y - bb.center.y) * 2f < ba.size.y + bb.size.y;
            var box = (a as BoxCollider2D) ?? (BoxCollider2D)b;
            var circle = (a as CircleCollider2D) ?? (CircleCollider2D)b;
            Vector2 c = box.center, h = box.size / 2f, p = circle.center;
            var nearest = new Vector2(Math.Clamp(p.x, c.x - h.x, c.x + h.x), Math.Clamp(p.y, c.y - h.y, c.y + h.y));
            return Vector2.Distance(nearest, p) < circle.radius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }
}
