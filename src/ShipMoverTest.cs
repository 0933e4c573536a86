using UnityEngine;

/// <summary>
/// Places this object on a cubic Bézier curve through four transforms every frame. Speed is used as
/// the curve parameter rather than a rate, so the object stays still unless a control point or the
/// inspector value changes.
/// </summary>
public class ShipMoverTest : MonoBehaviour{	

    public Transform tP0;
    public Transform tP1;
    public Transform tP2;
    public Transform tP3;

    [SerializeField]
    [Range(0f,1f)]
    float speed = .5f;
    
    void Update() {
        Vector3 p0 = tP0.position;
        Vector3 p1 = tP1.position;
        Vector3 p2 = tP2.position;
        Vector3 p3 = tP3.position;

        var v = GetBezQuadPoint(p0, p1, p2, p3, speed);
        this.transform.position = v;
    }

    Vector3 GetBezQuadPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        Vector3 mAB1 = Vector3.Lerp(p0, p1, t);
        Vector3 mBC1 = Vector3.Lerp(p1, p2, t);
        Vector3 mCD1 = Vector3.Lerp(p2, p3, t);

        // These are De Casteljau steps, so t = 0 returns p0 and t = 1 returns p3.
        Vector3 mABBC1 = Vector3.Lerp(mAB1, mBC1, t);
        Vector3 mBCCD1 = Vector3.Lerp(mBC1, mCD1, t);

        Vector3 mBimg1 = Vector3.Lerp(mABBC1, mBCCD1, t);

        return mBimg1;
    }
}
