/*
 * Builds a closed outline on a LineRenderer at Start from the Points polygon. Each vertex is
 * pushed along its corner bisector by Offset, and the strip is closed. The optional
 * DistortionFunction is then applied to every position, and the material and Thickness are set.
 * Nothing is drawn with fewer than three points. Later field changes have no effect because the
 * work is done once.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class ProceduralOutline : MonoBehaviour
{
    [Tooltip("Material used for the outline")]
    public Material Material;

    [Tooltip("Offset of outline strip in vertex normal outside direction")]
    public float Offset;
    
    [Tooltip("Thickness of outline strip")]
    public float Thickness = 0.1f;

    [Tooltip("List of points, clockwise ordered. Last point will be connected to first.")]
    public List<Vector2> Points = new List<Vector2>();

    /// <summary>
    /// Optional mapping applied to each outline point, with z = 0, before it reaches the
    /// LineRenderer; it must be set before Start runs.
    /// </summary>
    public Func<Vector3, Vector3> DistortionFunction = null;

    private void Start()
    {
        if (Points.Count < 3)
        {
            Debug.Log("ProceduralOutline should have defined at least 3 points!");
            return;
        }

        var lr = GetComponent<LineRenderer>();

        if (lr == null)
            lr = this.gameObject.AddComponent<LineRenderer>();

        List<Vector2> points = new List<Vector2>();
        for (int i = 0; i < Points.Count; i++)
        {
            Vector2 prevPoint = Points[(i + (Points.Count - 1)) % Points.Count]; //avoids a negative index for the first point
            Vector2 point = Points[i];
            Vector2 nextPoint = Points[(i + 1) % Points.Count];

            Vector2 v_prevPoint = (point - prevPoint).normalized;
            Vector2 v_nextPoint = (nextPoint - point).normalized;

            //1 clockwise, -1 counterclockwise
            float clock = Vector3.Cross(v_prevPoint, v_nextPoint).z < 0 ? 1 : -1;

            // The incoming minus the outgoing unit direction lies along the corner bisector, and
            // clock flips it by the corner's turn direction. E.g. in (1,0) and out (0,-1) give
            // cross z = -1, clock 1, and a direction of (1,1)/√2.
            Vector2 vOffsetDir = (v_prevPoint - v_nextPoint).normalized * clock;

            // The shift is a unit direction times Offset, so each corner moves exactly Offset from
            // its original point.
            points.Add(Points[i] + (vOffsetDir * Offset));
        }

        //close the strip by repeating the first two points
        points.Add(points[0]);
        points.Add(points[1]);

        lr.numPositions = points.Count;

        if(DistortionFunction == null)
            lr.SetPositions(points.Select(x => (Vector3)x).ToArray());
        else
            lr.SetPositions(points.Select(x => DistortionFunction((Vector3)x)).ToArray());

        lr.material = Material;

        lr.startWidth = Thickness;
        lr.endWidth = Thickness;

        // Positions are local, so the outline moves, rotates and scales with this object's
        // transform.
        lr.useWorldSpace = false;
    }
}
