/*
 * Moves a model in a straight line between two world points, working in the tile camera's local
 * space. Initialize converts both points into that space, fixes a constant unit direction, turns
 * m_RootNode once, and places the object at the start. Each Update then writes the stored position
 * and advances it by m_Speed per second, so the shown position is one frame behind. m_End only
 * sets the direction, and the position keeps advancing past it.
 */
using UnityEngine;
using UI;

public class Bird : MonoBehaviour
{
    public GameObject m_RootNode;
    public float m_Speed = 2000f;

    Camera m_Camera;
    Vector3 m_Start;
    Vector3 m_End;
    Vector3 m_Direction;
    Vector3 m_Position;

    public void Initialize(Vector3 start, Vector3 end)
    {
        m_Camera = UIManager.inst.tileCamera.GetComponent<Camera>();
        m_Start = m_Camera.transform.InverseTransformPoint(start);
        m_End = m_Camera.transform.InverseTransformPoint(end);
      
        // If start and end are the same point, Normalize gives a zero vector and the object never
        // moves.
        m_Direction = Vector3.Normalize(m_End - m_Start);

        m_Position = m_Start;

        UpdateRotation(start, end);

        UpdatePosition();
    }

    private void Update()
    {
        UpdatePosition();
        // Example: at the default 2000 units per second and a 1/60 s frame, each step is about
        // 33.3 units.
        m_Position = m_Position + m_Direction * m_Speed * Time.deltaTime;
    }

    private void UpdatePosition()
    {
        transform.localPosition = m_Position;
    }
    

    private void UpdateRotation(Vector3 start, Vector3 end)
    {
        Vector3 direction = m_Camera.transform.forward;
        Ray ray0 = new Ray(start, direction);
        Ray ray1 = new Ray(end, direction);

        // The plane passes through the root's local point (-1,0,0) and uses the root's up axis as
        // its normal. Both endpoints are pushed along the camera's forward axis onto this plane,
        // so the heading follows the path as the camera sees it.
        Vector3 triggerPlaneNormal = m_RootNode.transform.TransformDirection(Vector3.up);
        Vector3 triggerPlanePosition = m_RootNode.transform.TransformPoint(Vector3.left);
        Plane triggerPlane = new Plane(triggerPlaneNormal, triggerPlanePosition);

        float distance = 0;

        triggerPlane.Raycast(ray0, out distance);
        start = ray0.GetPoint(distance);

        triggerPlane.Raycast(ray1, out distance);
        end = ray1.GetPoint(distance);

        // The heading points from end back to start and has its height removed before
        // LookRotation. Then 45 degrees is taken off the yaw.
        direction = start - end;
        direction.y = 0;

        Quaternion newRotation = Quaternion.LookRotation(direction);
        Vector3 angles = newRotation.eulerAngles;
        angles.y -= 45;
        m_RootNode.transform.localRotation = Quaternion.Euler(angles);
    }
}
