/*
 * Keeps a parallax background sprite at a height blended between a camera line from MapGenerator
 * and the camera's own height, recomputed each LateUpdate. The spawner starts Init as a coroutine.
 * Init marks the object used, waits a delay and shifts it right for the ground covered meanwhile.
 * It then activates the object, picks a random vertical offset and schedules TurnOff. TurnOff
 * clears used and either hands the object back to the spawner or deactivates it.
 */
using System.Collections;
using UnityEngine;

public class BackgroundLock : MonoBehaviour
{
    public float intensity = 0.5f;
    [Header("")]
    public float minimumYOffset;

    public float maximumYOffset;

    [Header("")]
    public float minimumZ = 20;

    public float maximumZ = 50;

    public Vector2 spriteSize;

    [HideInInspector]
    public bool used;

    private Vector3 startPosition;

    private Vector3 cameraLinePosition;

    private BackgroundSpawner spawner;

    private float yOffset;

    public Transform cachedTransform { get; private set; }

    void Awake()
    {
        this.cachedTransform = transform;

        startPosition = this.cachedTransform.position;
    }

    void LateUpdate()
    {
        cameraLinePosition = MapGenerator.instance.GetCameraPosition(cachedTransform.position.x);

        Vector3 pos = cachedTransform.position;

        float cameraLineY = cameraLinePosition.y;
        float spawnerYOffset = 0;
        if (spawner != null)
        {
            // Lowers the line by yOffsetByZ per unit of depth behind the line point; with
            // yOffsetByZ 1, z 30 and line z 0 it drops by 30.
            cameraLineY -= (spawner.yOffsetByZ * (cachedTransform.position.z - cameraLinePosition.z));
            spawnerYOffset = spawner.yOffset;
        }

        // Intensity 1 follows the camera line and 0 follows the camera's y; intensity 0.25, line y
        // 8 and camera y 0 give 2, plus both offsets.
        pos.y = intensity * cameraLineY + (1-intensity) * CameraScript.instance.cachedTransform.position.y + yOffset + spawnerYOffset;

        cachedTransform.position = pos;
    }

    //calculates the size of the attached sprite
    public Vector2 GetSize()
    {
        SpriteRenderer spRenderer = this.gameObject.GetComponent<SpriteRenderer>();

        if (spRenderer != null)
        {
            var sprite = spRenderer.sprite;
            // Pixel rect divided by pixels per unit gives world size, scaled by absolute local
            // scale so flipped sprites still give a positive size.
            var size = sprite.textureRect.size / sprite.pixelsPerUnit;

            size.x *= Mathf.Abs(this.transform.localScale.x);
            size.y *= Mathf.Abs(this.transform.localScale.y);

            return size;
        }
        Debug.LogWarning("Spriterenderer is missing", this.gameObject);
        return Vector2.zero;
    }

    public IEnumerator Init(bool poolable, BackgroundSpawner spawner = null, float delay = 0)
    {
        used = true;
        yield return new WaitForSeconds(delay);
        // Shift equals characterSpeed times the delay plus one fixed timestep.
        transform.position += Vector3.right * (delay + Time.fixedDeltaTime) * Op.instance.characterSpeed;
        gameObject.SetActive(true);

        if (MapGenerator.instance != null)
        {
            cameraLinePosition = MapGenerator.instance.GetCameraPosition(cachedTransform.position.x);
        }
        yOffset = Random.Range(minimumYOffset, maximumYOffset);
        this.spawner = spawner;

        float cameraXToSensor = cachedTransform.position.x - CameraScript.instance.cachedTransform.position.x;
        // Twice the lead over the camera; 30 units ahead at speed 10 turns off after 6 seconds.
        float distance = cameraXToSensor * 2;


        StartCoroutine(TurnOff(distance / Op.instance.characterSpeed, poolable, spawner));

    }

    /// <summary>
    /// When poolable is true, spawner is dereferenced, so it must not be null.
    /// </summary>
    private IEnumerator TurnOff(float time, bool poolable, BackgroundSpawner spawner = null)
    {
        yield return new WaitForSeconds(time);
        used = false;
        if (poolable)
            spawner.BackToThePool(this);
        else
            gameObject.SetActive(false);
    }


}
