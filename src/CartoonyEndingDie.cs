/*
 * Plays a death animation seen through the camera this object sits under. Start hides that camera
 * object, and it is hidden again on every game-over event. AnimStart copies targetCamera's
 * position to it, puts this object at the given x, y with z -0.1, and shows it.
 * CartoonyEndingDieEnd starts Op's game-over coroutine at the end of the frame.
 */
using UnityEngine;

public class CartoonyEndingDie : MonoBehaviour
{
    public Camera targetCamera;

    public static CartoonyEndingDie instance;

    Animator cartoonyEndingAnimator;

    Transform cameraTransform;

    Transform cachedTransform;

    System.EventHandler onGoToGameOver;

    void Awake()
    {
        instance = this;

        cartoonyEndingAnimator = GetComponent<Animator>();

        Camera parentCam = GetComponentInParent<Camera>();
        // targetCamera must be assigned, or Equals throws.
        if (targetCamera.Equals(parentCam))
            Debug.LogWarning("The targetCamera and the parentCamera is the same", gameObject);

        cameraTransform = parentCam.transform;

        cachedTransform = transform;

    }

    void Start()
    {
        cameraTransform.gameObject.SetActive(false);

        SceneController.onGoToGameOver += onGoToGameOver = delegate (object sender, System.EventArgs e) {
            cameraTransform.gameObject.SetActive(false);
        };
    }

    // The events are static, so a destroyed object takes its handler off them.
    void OnDestroy()
    {
        SceneController.onGoToGameOver -= onGoToGameOver;
    }

    public void AnimStart(Vector2 position)
    {
        cameraTransform.position = targetCamera.transform.position;

        Vector3 tmpPos = cachedTransform.position;
        tmpPos.x = position.x;
        tmpPos.y = position.y;
        tmpPos.z = -0.1f;

        cachedTransform.position = tmpPos;

        cameraTransform.gameObject.SetActive(true);
    }


    public void CartoonyEndingDieEnd()
    {
        StartCoroutine(Op.instance.GameOverAtTheEndOfFrame());
    }
}
