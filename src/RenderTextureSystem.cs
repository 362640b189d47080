using UnityEngine;

/// <summary>
/// An off-screen view: a parent object holding a camera that renders into a texture, and the
/// target object the camera looks at.
/// </summary>
public class RenderTextureSystem
{
    public GameObject ParentGO;
    public GameObject CameraGO;
    public GameObject TargetGO;
    public RenderTexture RenderTex;

    /// <summary>
    /// The given object becomes the parent, named _name; the camera is placed at _cameraPosition and
    /// the target, with initializeTargetPosition, at _targetPosition.
    /// </summary>
    public void Create(string _name, GameObject _parent, Vector3 _targetPosition, Vector3 _cameraPosition, Vector2i _size, bool initializeTargetPosition = true)
    {
        ParentGO = _parent;
        ParentGO.name = _name;
        RenderTex = new RenderTexture(_size.x, _size.y, 24);
        CameraGO = new GameObject("Camera");
        CameraGO.transform.parent = ParentGO.transform;
        CameraGO.transform.localPosition = _cameraPosition;
        CameraGO.AddComponent<Camera>().targetTexture = RenderTex;
        TargetGO = new GameObject("Target");
        TargetGO.transform.parent = ParentGO.transform;
        if (initializeTargetPosition)
        {
            TargetGO.transform.localPosition = _targetPosition;
        }
    }

    /// <summary>
    /// The given object itself, not a copy, becomes the target at that position; with
    /// _destroyPrevious the target it replaces is destroyed.
    /// </summary>
    public void SetTargetNoCopy(GameObject _target, Vector3 _position, bool _destroyPrevious)
    {
        if (_destroyPrevious && TargetGO != null && TargetGO != _target)
        {
            Object.Destroy(TargetGO);
        }
        TargetGO = _target;
        TargetGO.transform.parent = ParentGO.transform;
        TargetGO.transform.localPosition = _position;
    }

    /// <summary>
    /// Destroys the parent with the camera and the target, and lets go of the texture.
    /// </summary>
    public void Cleanup()
    {
        if (ParentGO != null)
        {
            Object.Destroy(ParentGO);
        }
        if (RenderTex != null)
        {
            RenderTex.Release();
        }
        ParentGO = null;
        CameraGO = null;
        TargetGO = null;
        RenderTex = null;
    }
}
