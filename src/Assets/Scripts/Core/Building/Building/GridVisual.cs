/*
 * Maps positions to cells of a box-shaped grid and draws every cell as a wire cube in the scene
 * view. Grid.GetIdx subtracts StartPoint and floors each axis by its cell size, and
 * GetWorldPositionFrom turns an index back into that cell's center by adding half a cell. For
 * example, with StartPoint at zero and CellSizeX 2, x = 3.5 gives index 1 and center 3.
 */
using UnityEngine;

namespace Core.Building
{
    public class GridVisual : MonoBehaviour
    {
        [SerializeField] private int _id;
        [SerializeField] private Grid _gridModel;
        [SerializeField] private Color _color = Color.red;

        public bool IsCorrectGrid(int id) {
            return id == _id;
        }

        public Grid GetGrid() {
            return _gridModel;
        }
        
        private void OnDrawGizmos()
        {
            // Loops over X by Y by Z cells, so a zero or negative count on any axis draws nothing.
            // Each corner point goes through the snapping overload, so every cube is drawn at its
            // cell's center.
            for (int z = 0; z <  _gridModel.Z; z++) {
                for (int y = 0; y <  _gridModel.Y; y++) {
                    for (int x = 0; x <  _gridModel.X; x++) {
                        Gizmos.color = _color;
                        Vector3 ss = _gridModel.GetWorldPositionFrom(transform.position + _gridModel.StartPoint + new Vector3( x * _gridModel.CellSizeX,  y * _gridModel.CellSizeY,  z * _gridModel.CellSizeZ));
                        Gizmos.DrawWireCube(ss, new Vector3(_gridModel.CellSizeX,  _gridModel.CellSizeY,  _gridModel.CellSizeZ));
                    }
                }
            }
        }
    }
    
    [System.Serializable]
    public class Grid
    {
        public int X;
        public int Y;
        public int Z;
        public float CellSizeX;
        public float CellSizeY;
        public float CellSizeZ;
        public Vector3 StartPoint;

        private Vector3 _offsetToCenter => new Vector3(CellSizeX * 0.5f, CellSizeY * 0.5f, CellSizeZ * 0.5f);
        
        public Vector3Int GetIdx(Vector3 worldPosition) {
            Vector3 t = worldPosition - StartPoint;
            return new Vector3Int(Mathf.FloorToInt(t.x / CellSizeX), Mathf.FloorToInt(t.y / CellSizeY), Mathf.FloorToInt(t.z / CellSizeZ));
        }

        public Vector3 GetWorldPositionFrom(Vector3Int gridIdx) {
            return StartPoint + new Vector3(gridIdx.x * CellSizeX, gridIdx.y * CellSizeY, gridIdx.z * CellSizeZ) + _offsetToCenter;
        }
                    
        public Vector3 GetWorldPositionFrom(Vector3 input) {
            Vector3Int gridIdx =  GetIdx(input);
            return GetWorldPositionFrom(gridIdx);
        }
    }
}
