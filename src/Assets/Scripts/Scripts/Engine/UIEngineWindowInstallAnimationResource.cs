/*
 * Animates one spawned resource icon. After Init sets its texture and motion values, each frame
 * moves it radially from its local origin with a changing speed while rotating it about z, and
 * destroys it once it comes within 20 units of the origin.
 */
using UnityEngine;

public class UIEngineWindowInstallAnimationResource : MonoBehaviour
{
    #region Fields

    private const float DESTROY_DISTANCE = 20.0f;
    /// <summary>
    /// Squared so Update can compare against sqrMagnitude without a square root.
    /// </summary>
    private const float DESTROY_DISTANCE_SQR = DESTROY_DISTANCE * DESTROY_DISTANCE;

    [SerializeField]
    private UIBaseImage m_MainImage;

    private float m_Speed;
    private float m_AngularSpeed;
    private float m_Acceleration;
    private Transform m_TransformComponent;

    #endregion

    #region Properties

    public UIBaseImage MainImage
    {
        get { return m_MainImage; }
    }

    #endregion

    #region Methods

    public void Init(int textureId, float speed, float angularSpeed, float acceleration)
    {
        MainImage.TextureId = textureId;

        m_Speed = speed;
        m_AngularSpeed = angularSpeed;
        m_Acceleration = acceleration;
    }

    private void Awake()
    {
        m_TransformComponent = GetComponent<Transform>();
    }

    private void Update()
    {
        Vector3 position = m_TransformComponent.localPosition;

        if (position.sqrMagnitude > DESTROY_DISTANCE_SQR)
        {
            // With the defaults (speed 2000, acceleration -10000) the icon first moves outward,
            // stops after 0.2 s, then falls back inward.
            m_Speed += m_Acceleration * Time.deltaTime;
            float curMagnitude = position.magnitude;

            float offset = m_Speed * Time.deltaTime;

            // An inward step of 50 at distance 30 lands on 0 instead of overshooting past the
            // origin, and the next frame destroys the icon.
            if (offset < 0.0f && Mathf.Abs(offset) >= curMagnitude) { curMagnitude = 0.0f; }
            else { curMagnitude += offset; }

            m_TransformComponent.localPosition = Quaternion.Euler(0.0f, 0.0f, m_AngularSpeed * Time.deltaTime) * (position.normalized * (curMagnitude));
        }
        else
        {
            // enough!
            GameObject.Destroy(gameObject);
        }
    }

    #endregion
}
