// Engine stand-in: UnityEngine.Rect, 2D rectangle from a position and a size as in Unity.
namespace UnityEngine
{
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float x
        {
            get { return _x; }
            set { _x = value; }
        }

        public float y
        {
            get { return _y; }
            set { _y = value; }
        }

        public float width
        {
            get { return _width; }
            set { _width = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        public Vector2 position => new Vector2(_x, _y);

        public Vector2 size => new Vector2(_width, _height);

        public Vector2 center => new Vector2(_x + _width / 2f, _y + _height / 2f);

        public float xMin => _x;

        public float yMin => _y;

        public float xMax => _x + _width;

        public float yMax => _y + _height;

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }
    }
}
