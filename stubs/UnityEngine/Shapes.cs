// Engine stand-in: the geometry behind Physics' queries and trigger messages (not a Unity API). A collider is seen in world
// space through its transform (position, rotation, lossyScale): a BoxCollider as a box, a SphereCollider, CapsuleCollider
// or CharacterController as a capsule (a sphere is a capsule of no length), a MeshCollider as the triangles of its
// sharedMesh. As in Unity, a ray meets a box or a capsule only from outside (one that starts inside misses it) and a
// triangle only from its front (the side its winding faces, as Mesh.RecalculateNormals finds it). Overlaps are exact:
// separating axes between boxes and triangles, the distance from a point or a segment otherwise; two meshes never
// overlap. A ball swept along a ray stops where its distance to a piece first reaches its radius. A mesh is tested in its
// own space, its triangles sorted once into nested boxes so that a query opens only the boxes in its reach.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Shapes
    {
        /// <summary>Barycentric slack, so that a ray down an edge shared by two triangles meets one of them.</summary>
        private const float Slack = 1e-5f;
        private const int Steps = 60;

        /// <summary>The collider's shape in world space, or null (a MeshCollider without a mesh).</summary>
        internal static Shape Of(Collider collider)
        {
            var t = collider.transform;
            var scale = Abs(t.lossyScale);
            switch (collider)
            {
                case BoxCollider box:
                    return new BoxPiece(t.TransformPoint(box.center), t.rotation, Vector3.Scale(Abs(box.size), scale) * 0.5f);
                case SphereCollider sphere:
                    var center = t.TransformPoint(sphere.center);
                    return new CapsulePiece(center, center, sphere.radius * Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z)));
                case CapsuleCollider capsule:
                    return Capsule(t, capsule.center, capsule.radius, capsule.height, capsule.direction, scale);
                case CharacterController controller:
                    return Capsule(t, controller.center, controller.radius, controller.height, 1, scale);
                case MeshCollider mesh:
                    return mesh.sharedMesh == null ? null : new MeshShape(t, mesh.sharedMesh);
                default:
                    return null;
            }
        }

        private static Shape Capsule(Transform t, Vector3 center, float radius, float height, int direction, Vector3 scale)
        {
            var axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            var along = Get(scale, direction);
            var across = direction == 0 ? Mathf.Max(scale.y, scale.z) : direction == 2 ? Mathf.Max(scale.x, scale.y) : Mathf.Max(scale.x, scale.z);
            var worldRadius = radius * across;
            var half = Mathf.Max(0f, height * along * 0.5f - worldRadius);
            var middle = t.TransformPoint(center);
            var offset = t.rotation * axis * half;
            return new CapsulePiece(middle - offset, middle + offset, worldRadius);
        }

        /// <summary>Whether the two shapes share a point (touching counts).</summary>
        internal static bool Overlap(Shape a, Shape b)
        {
            if (a is Piece piece)
            {
                return Overlap(b, piece);
            }

            return b is Piece other && Overlap(a, other);
        }

        /// <summary>Whether the shape shares a point with the convex piece.</summary>
        internal static bool Overlap(Shape shape, Piece query)
        {
            foreach (var piece in shape.Near(query.BoundCenter, query.BoundRadius))
            {
                if (Overlap(piece, query))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool Overlap(Piece a, Piece b)
        {
            if ((a.BoundCenter - b.BoundCenter).magnitude > a.BoundRadius + b.BoundRadius)
            {
                return false;
            }

            if (a is CapsulePiece capsule)
            {
                return Reaches(capsule, b);
            }

            if (b is CapsulePiece other)
            {
                return Reaches(other, a);
            }

            return !Separated((Polytope)a, (Polytope)b);
        }

        /// <summary>Whether the capsule's segment comes within its radius of the piece (the distance is convex along it).</summary>
        private static bool Reaches(CapsulePiece capsule, Piece piece)
        {
            Func<float, float> gap = s =>
            {
                var point = capsule.A + (capsule.B - capsule.A) * s;
                return (point - piece.ClosestPoint(point)).magnitude - capsule.Radius;
            };
            return gap(Least(gap, 0f, 1f)) <= 0f;
        }

        private static bool Separated(Polytope a, Polytope b)
        {
            var axes = new List<Vector3>(a.Normals);
            axes.AddRange(b.Normals);
            foreach (var edge in a.Edges)
            {
                foreach (var other in b.Edges)
                {
                    axes.Add(Vector3.Cross(edge, other));
                }
            }

            foreach (var axis in axes)
            {
                if (axis.sqrMagnitude < 1e-12f)
                {
                    continue;
                }

                Project(a.Corners, axis, out var minA, out var maxA);
                Project(b.Corners, axis, out var minB, out var maxB);
                if (maxA < minB || maxB < minA)
                {
                    return true;
                }
            }

            return false;
        }

        private static void Project(Vector3[] corners, Vector3 axis, out float min, out float max)
        {
            min = float.PositiveInfinity;
            max = float.NegativeInfinity;
            foreach (var corner in corners)
            {
                var d = Vector3.Dot(corner, axis);
                min = Mathf.Min(min, d);
                max = Mathf.Max(max, d);
            }
        }

        /// <summary>How far along the ray a ball of the given radius (0: a point) goes before it meets the shape; the
        /// point met and the normal there. A ball that touches the shape where it starts stops at 0, with no point and
        /// the normal against the ray, as Unity's sphere casts report it; a ray that starts inside a piece misses it.</summary>
        internal static bool Cast(Shape shape, Vector3 origin, Vector3 direction, float radius, float maxDistance,
            out float distance, out Vector3 point, out Vector3 normal)
        {
            point = Vector3.zero;
            normal = Vector3.zero;
            if (radius <= 0f)
            {
                if (!shape.Raycast(origin, direction, maxDistance, out distance, out normal))
                {
                    return false;
                }

                point = origin + direction * distance;
                return true;
            }

            distance = float.PositiveInfinity;
            Piece nearest = null;
            var reach = float.IsInfinity(maxDistance) ? float.PositiveInfinity : maxDistance * 0.5f + radius;
            foreach (var piece in shape.Near(origin + direction * Mathf.Min(maxDistance * 0.5f, 1e30f), reach))
            {
                Func<float, float> gap = t =>
                {
                    var center = origin + direction * t;
                    return (center - piece.ClosestPoint(center)).magnitude - radius;
                };
                if (Along(piece, origin, direction, radius, maxDistance, out var from, out var to)
                    && FirstZero(gap, from, to, out var t) && t < distance)
                {
                    distance = t;
                    nearest = piece;
                }
            }

            if (nearest == null)
            {
                return false;
            }

            if (distance <= 0f)
            {
                normal = -direction;
                return true;
            }

            var at = origin + direction * distance;
            point = nearest.ClosestPoint(at);
            normal = Unit(at - point);
            return true;
        }

        /// <summary>The stretch of the ray, within [0, maxDistance], where a ball of the radius is near the piece's bounds.</summary>
        private static bool Along(Piece piece, Vector3 origin, Vector3 direction, float radius, float maxDistance, out float from, out float to)
        {
            var toCenter = piece.BoundCenter - origin;
            var along = Vector3.Dot(toCenter, direction);
            var reach = piece.BoundRadius + radius;
            var aside = toCenter.sqrMagnitude - along * along;
            var half = Mathf.Sqrt(Mathf.Max(0f, reach * reach - aside));
            from = Mathf.Max(0f, along - half);
            to = Mathf.Min(maxDistance, along + half);
            return aside <= reach * reach && from <= to;
        }

        /// <summary>The first place in [from, to] where the gap, convex along the ray, is down to 0.</summary>
        private static bool FirstZero(Func<float, float> gap, float from, float to, out float distance)
        {
            distance = from;
            if (gap(from) <= 0f)
            {
                return true;
            }

            var least = Least(gap, from, to);
            if (gap(least) > 0f)
            {
                return false;
            }

            var a = from;
            var b = least;
            for (var i = 0; i < Steps; i++)
            {
                var middle = (a + b) * 0.5f;
                if (gap(middle) > 0f)
                {
                    a = middle;
                }
                else
                {
                    b = middle;
                }
            }

            distance = b;
            return true;
        }

        /// <summary>Where a convex function is least in [from, to] (a ternary search).</summary>
        private static float Least(Func<float, float> f, float from, float to)
        {
            var a = from;
            var b = to;
            for (var i = 0; i < Steps && b - a > 0f; i++)
            {
                var m1 = a + (b - a) / 3f;
                var m2 = b - (b - a) / 3f;
                if (f(m1) < f(m2))
                {
                    b = m2;
                }
                else
                {
                    a = m1;
                }
            }

            return (a + b) * 0.5f;
        }

        /// <summary>Where the ray meets the triangle's front, as a distance along the (not unit) direction.</summary>
        internal static bool RayTriangle(Vector3 origin, Vector3 direction, Vector3 a, Vector3 b, Vector3 c, out float distance)
        {
            distance = 0f;
            var e1 = b - a;
            var e2 = c - a;
            var p = Vector3.Cross(direction, e2);
            var det = Vector3.Dot(e1, p);
            if (det <= 0f)
            {
                return false;
            }

            var s = origin - a;
            var u = Vector3.Dot(s, p) / det;
            if (u < -Slack || u > 1f + Slack)
            {
                return false;
            }

            var q = Vector3.Cross(s, e1);
            var v = Vector3.Dot(direction, q) / det;
            if (v < -Slack || u + v > 1f + Slack)
            {
                return false;
            }

            distance = Vector3.Dot(e2, q) / det;
            return distance >= 0f;
        }

        /// <summary>Whether a ray from the origin (inside or not) crosses the box within maxDistance.</summary>
        internal static bool RayBox(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, float maxDistance)
        {
            var from = 0f;
            var to = maxDistance;
            for (var i = 0; i < 3; i++)
            {
                var o = Get(origin, i);
                var d = Get(direction, i);
                if (Mathf.Abs(d) < 1e-12f)
                {
                    if (o < Get(min, i) || o > Get(max, i))
                    {
                        return false;
                    }

                    continue;
                }

                var t1 = (Get(min, i) - o) / d;
                var t2 = (Get(max, i) - o) / d;
                from = Mathf.Max(from, Mathf.Min(t1, t2));
                to = Mathf.Min(to, Mathf.Max(t1, t2));
            }

            return from <= to;
        }

        internal static float Get(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }

        internal static Vector3 Unit(Vector3 v)
        {
            var length = v.magnitude;
            return length > 0f ? v / length : Vector3.zero;
        }
    }

    /// <summary>A collider in world space.</summary>
    internal abstract class Shape
    {
        /// <summary>The convex pieces that may come within the radius of the centre.</summary>
        internal abstract IEnumerable<Piece> Near(Vector3 center, float radius);

        /// <summary>Where a ray first meets the shape within maxDistance, and the surface normal there.</summary>
        internal abstract bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal);
    }

    /// <summary>A convex piece, held in a ball (BoundCenter, BoundRadius).</summary>
    internal abstract class Piece : Shape
    {
        internal Vector3 BoundCenter;
        internal float BoundRadius;

        /// <summary>The point of the piece nearest to the given point: the point itself inside.</summary>
        internal abstract Vector3 ClosestPoint(Vector3 point);

        internal override IEnumerable<Piece> Near(Vector3 center, float radius)
        {
            yield return this;
        }
    }

    /// <summary>A piece with flat faces: corners, face normals and edge directions for the separating-axis test.</summary>
    internal abstract class Polytope : Piece
    {
        internal Vector3[] Corners;
        internal Vector3[] Normals;
        internal Vector3[] Edges;
    }

    internal sealed class BoxPiece : Polytope
    {
        private readonly Vector3 _center;
        private readonly Quaternion _rotation;
        private readonly Vector3 _half;

        internal BoxPiece(Vector3 center, Quaternion rotation, Vector3 half)
        {
            _center = center;
            _rotation = rotation;
            _half = half;
            BoundCenter = center;
            BoundRadius = half.magnitude;
            Normals = new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            Edges = Normals;
            Corners = new Vector3[8];
            for (var i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                Corners[i] = center + rotation * corner;
            }
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(_rotation) * (point - _center);
            var clamped = new Vector3(Mathf.Clamp(local.x, -_half.x, _half.x), Mathf.Clamp(local.y, -_half.y, _half.y),
                Mathf.Clamp(local.z, -_half.z, _half.z));
            return _center + _rotation * clamped;
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            var inverse = Quaternion.Inverse(_rotation);
            var o = inverse * (origin - _center);
            var d = inverse * direction;
            var enter = float.NegativeInfinity;
            var exit = float.PositiveInfinity;
            var face = Vector3.zero;
            for (var i = 0; i < 3; i++)
            {
                var oi = Shapes.Get(o, i);
                var di = Shapes.Get(d, i);
                var hi = Shapes.Get(_half, i);
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (oi < -hi || oi > hi)
                    {
                        enter = float.PositiveInfinity;
                    }

                    continue;
                }

                var t1 = (-hi - oi) / di;
                var t2 = (hi - oi) / di;
                if (Mathf.Min(t1, t2) > enter)
                {
                    enter = Mathf.Min(t1, t2);
                    face = i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward;
                    face *= di > 0f ? -1f : 1f;
                }

                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }

            distance = enter;
            normal = _rotation * face;
            return enter >= 0f && enter <= exit && enter <= maxDistance;
        }
    }

    internal sealed class TrianglePiece : Polytope
    {
        private readonly Vector3 _a;
        private readonly Vector3 _b;
        private readonly Vector3 _c;

        internal TrianglePiece(Vector3 a, Vector3 b, Vector3 c)
        {
            _a = a;
            _b = b;
            _c = c;
            BoundCenter = (a + b + c) / 3f;
            BoundRadius = Mathf.Max((a - BoundCenter).magnitude, Mathf.Max((b - BoundCenter).magnitude, (c - BoundCenter).magnitude));
            Corners = new[] { a, b, c };
            Normals = new[] { Vector3.Cross(b - a, c - a) };
            Edges = new[] { b - a, c - b, a - c };
        }

        /// <summary>The nearest point by the triangle's regions (vertices, edges, face).</summary>
        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 a = _a, b = _b, c = _c;
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f)
            {
                return a;
            }

            var bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3)
            {
                return b;
            }

            var vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f)
            {
                return a + ab * (d1 / (d1 - d3));
            }

            var cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6)
            {
                return c;
            }

            var vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f)
            {
                return a + ac * (d2 / (d2 - d6));
            }

            var va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f)
            {
                return b + (c - b) * ((d4 - d3) / (d4 - d3 + (d5 - d6)));
            }

            var sum = va + vb + vc;
            return a + ab * (vb / sum) + ac * (vc / sum);
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            normal = Shapes.Unit(Normals[0]);
            return Shapes.RayTriangle(origin, direction, _a, _b, _c, out distance) && distance <= maxDistance;
        }
    }

    /// <summary>The points within Radius of the segment A-B.</summary>
    internal sealed class CapsulePiece : Piece
    {
        internal readonly Vector3 A;
        internal readonly Vector3 B;
        internal readonly float Radius;

        internal CapsulePiece(Vector3 a, Vector3 b, float radius)
        {
            A = a;
            B = b;
            Radius = radius;
            BoundCenter = (a + b) * 0.5f;
            BoundRadius = (b - a).magnitude * 0.5f + radius;
        }

        private Vector3 OnSegment(Vector3 point)
        {
            var ab = B - A;
            var length = ab.sqrMagnitude;
            return length > 0f ? A + ab * Mathf.Clamp01(Vector3.Dot(point - A, ab) / length) : A;
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            var core = OnSegment(point);
            var away = point - core;
            return away.magnitude <= Radius ? point : core + Shapes.Unit(away) * Radius;
        }

        /// <summary>A ray meets the capsule where its distance to the segment first comes down to the radius: the segment
        /// met by a ball of that radius sent along the ray, one that starts there being inside.</summary>
        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            var core = new CapsulePiece(A, B, 0f);
            return Shapes.Cast(core, origin, direction, Radius, maxDistance, out distance, out _, out normal) && distance > 0f;
        }
    }

    /// <summary>A MeshCollider's triangles, kept in the mesh's own space with the transform that places them.</summary>
    internal sealed class MeshShape : Shape
    {
        private readonly Vector3 _position;
        private readonly Quaternion _rotation;
        private readonly Vector3 _scale;
        private readonly TriangleTree _tree;

        internal MeshShape(Transform transform, Mesh mesh)
        {
            _position = transform.position;
            _rotation = transform.rotation;
            _scale = transform.lossyScale;
            _tree = mesh.Tree;
        }

        private Vector3 ToWorld(Vector3 local)
        {
            return _position + _rotation * Vector3.Scale(_scale, local);
        }

        private Vector3 ToLocal(Vector3 direction)
        {
            var turned = Quaternion.Inverse(_rotation) * direction;
            return new Vector3(Divide(turned.x, _scale.x), Divide(turned.y, _scale.y), Divide(turned.z, _scale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        /// <summary>The distance along the mapped direction is the world distance, the map being affine; the front and the
        /// normal are those of the mesh's own space, carried over as normals are.</summary>
        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (!_tree.Raycast(ToLocal(origin - _position), ToLocal(direction), maxDistance, out distance, out var triangle))
            {
                return false;
            }

            _tree.Corners(triangle, out var a, out var b, out var c);
            var n = Vector3.Cross(b - a, c - a);
            normal = Shapes.Unit(_rotation * new Vector3(Divide(n.x, _scale.x), Divide(n.y, _scale.y), Divide(n.z, _scale.z)));
            return true;
        }

        /// <summary>The triangles, in world space, whose boxes in the mesh's space meet that of the ball's box.</summary>
        internal override IEnumerable<Piece> Near(Vector3 center, float radius)
        {
            var min = Vector3.one * float.NegativeInfinity;
            var max = Vector3.one * float.PositiveInfinity;
            if (!float.IsInfinity(radius))
            {
                min = max;
                max = -min;
                for (var i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -radius : radius, (i & 2) == 0 ? -radius : radius, (i & 4) == 0 ? -radius : radius);
                    var local = ToLocal(center + corner - _position);
                    min = new Vector3(Mathf.Min(min.x, local.x), Mathf.Min(min.y, local.y), Mathf.Min(min.z, local.z));
                    max = new Vector3(Mathf.Max(max.x, local.x), Mathf.Max(max.y, local.y), Mathf.Max(max.z, local.z));
                }
            }

            foreach (var triangle in _tree.Within(min, max))
            {
                _tree.Corners(triangle, out var a, out var b, out var c);
                yield return new TrianglePiece(ToWorld(a), ToWorld(b), ToWorld(c));
            }
        }
    }

    /// <summary>A mesh's triangles, in its own space, sorted into nested boxes (each box parts its triangles at the middle
    /// of its longest side), so that a query opens only the boxes in its reach.</summary>
    internal sealed class TriangleTree
    {
        private const int LeafSize = 8;

        internal readonly Vector3[] Vertices;
        private readonly int[] _corners;
        private readonly int[] _order;
        private readonly Vector3[] _low;
        private readonly Vector3[] _high;
        private readonly List<Node> _building = new List<Node>();
        private readonly Node[] _nodes;

        /// <summary>A box; a leaf holds Count triangles of the order from Start, an inner box has its first half next to
        /// it and its second half at Second.</summary>
        private struct Node
        {
            public Vector3 Min;
            public Vector3 Max;
            public int Start;
            public int Count;
            public int Second;
        }

        internal TriangleTree(Vector3[] vertices, int[][] subMeshes)
        {
            Vertices = vertices;
            var corners = new List<int>();
            foreach (var triangles in subMeshes)
            {
                for (var i = 0; i + 2 < triangles.Length; i += 3)
                {
                    int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                    if (a >= 0 && b >= 0 && c >= 0 && a < vertices.Length && b < vertices.Length && c < vertices.Length)
                    {
                        corners.Add(a);
                        corners.Add(b);
                        corners.Add(c);
                    }
                }
            }

            _corners = corners.ToArray();
            var count = _corners.Length / 3;
            _order = new int[count];
            _low = new Vector3[count];
            _high = new Vector3[count];
            for (var i = 0; i < count; i++)
            {
                _order[i] = i;
                Corners(i, out var a, out var b, out var c);
                _low[i] = Min(a, Min(b, c));
                _high[i] = Max(a, Max(b, c));
            }

            if (count > 0)
            {
                Build(0, count);
            }

            _nodes = _building.ToArray();
        }

        internal void Corners(int triangle, out Vector3 a, out Vector3 b, out Vector3 c)
        {
            a = Vertices[_corners[triangle * 3]];
            b = Vertices[_corners[triangle * 3 + 1]];
            c = Vertices[_corners[triangle * 3 + 2]];
        }

        private static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        }

        private static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        }

        private int Build(int start, int count)
        {
            var min = _low[_order[start]];
            var max = _high[_order[start]];
            for (var i = start + 1; i < start + count; i++)
            {
                min = Min(min, _low[_order[i]]);
                max = Max(max, _high[_order[i]]);
            }

            var index = _building.Count;
            _building.Add(new Node { Min = min, Max = max, Start = start, Count = count });
            if (count <= LeafSize)
            {
                return index;
            }

            var spread = max - min;
            var axis = spread.x >= spread.y && spread.x >= spread.z ? 0 : spread.y >= spread.z ? 1 : 2;
            var middle = Shapes.Get(min + max, axis);
            var first = start;
            for (var i = start; i < start + count; i++)
            {
                var triangle = _order[i];
                if (Shapes.Get(_low[triangle] + _high[triangle], axis) < middle)
                {
                    _order[i] = _order[first];
                    _order[first++] = triangle;
                }
            }

            var half = first == start || first == start + count ? count / 2 : first - start;
            Build(start, half);
            var second = Build(start + half, count - half);
            _building[index] = new Node { Min = min, Max = max, Start = start, Count = 0, Second = second };
            return index;
        }

        /// <summary>The nearest triangle whose front the ray meets within maxDistance.</summary>
        internal bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out int triangle)
        {
            distance = maxDistance;
            triangle = -1;
            var open = new Stack<int>();
            if (_nodes.Length > 0)
            {
                open.Push(0);
            }

            while (open.Count > 0)
            {
                var index = open.Pop();
                var node = _nodes[index];
                if (!Shapes.RayBox(origin, direction, node.Min, node.Max, distance))
                {
                    continue;
                }

                if (node.Count == 0)
                {
                    open.Push(node.Second);
                    open.Push(index + 1);
                    continue;
                }

                for (var i = node.Start; i < node.Start + node.Count; i++)
                {
                    Corners(_order[i], out var a, out var b, out var c);
                    if (Shapes.RayTriangle(origin, direction, a, b, c, out var t) && t <= distance)
                    {
                        distance = t;
                        triangle = _order[i];
                    }
                }
            }

            return triangle >= 0;
        }

        /// <summary>The triangles whose boxes meet the box min-max.</summary>
        internal IEnumerable<int> Within(Vector3 min, Vector3 max)
        {
            var open = new Stack<int>();
            if (_nodes.Length > 0)
            {
                open.Push(0);
            }

            while (open.Count > 0)
            {
                var index = open.Pop();
                var node = _nodes[index];
                if (!Meets(node.Min, node.Max, min, max))
                {
                    continue;
                }

                if (node.Count == 0)
                {
                    open.Push(node.Second);
                    open.Push(index + 1);
                    continue;
                }

                for (var i = node.Start; i < node.Start + node.Count; i++)
                {
                    if (Meets(_low[_order[i]], _high[_order[i]], min, max))
                    {
                        yield return _order[i];
                    }
                }
            }
        }

        private static bool Meets(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x <= maxB.x && minB.x <= maxA.x && minA.y <= maxB.y && minB.y <= maxA.y && minA.z <= maxB.z && minB.z <= maxA.z;
        }
    }
}
