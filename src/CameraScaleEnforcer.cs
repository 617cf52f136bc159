using UnityEngine;

public class CameraScaleEnforcer : MonoBehaviour {

    [SerializeField]
    private float m_pixelDensity = 100f;
    [SerializeField]
    private float m_baseSize = 10.24f;
    [SerializeField]
    private float m_baseWidth = 768f;
    [SerializeField]
    private Vector3 m_offset = Vector3.zero;

    public float baseWidth {
        get {
            return m_baseWidth;
        }
        set {
            m_baseWidth = value;
            SetCameraSize();
        }
    }

    // Use this for initialization
    void Awake() {
        SetCameraSize();
    }

    // Update is called once per frame
    void Update() {
        // Recomputed each frame so resolution changes take effect.
        SetCameraSize();
    }

    /// <summary>
    /// Keeps the visible width fixed. For a 768x1024 result: height 10.24, size 10.24*768/768 =
    /// 10.24, offsetY 0. For 768x1366 the size is 13.66 and offsetY is 3.42.
    /// </summary>
    private void SetCameraSize() {
        var res = ScreenUtil.GetSize();

        var height = res.y / m_pixelDensity;
        var size = height * m_baseWidth / res.x;

        GetComponentInChildren<Camera>().orthographicSize = size;

        //Move the camera so the visible part of the background lies within Y [0, INF]
        var offsetY = size - m_baseSize;
        GetComponentInChildren<Camera>().transform.position = m_offset + new Vector3(0, offsetY, GetComponentInChildren<Camera>().transform.position.z);
    }
}
