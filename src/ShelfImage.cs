/*
 * Sends a bookshelf scroll event to analytics at most once per enable. This happens when the
 * object has moved more than 100 units vertically from where it was one second after being
 * enabled. The check runs once a second.
 */
using UnityEngine;
using System.Collections;

public class ShelfImage : MonoBehaviour
{
	bool checkEnabled;
    void OnEnable()
    {
        StartCoroutine(ScrollCheck());
    }
    
    IEnumerator ScrollCheck()
    {
        checkEnabled = true;
        yield return new WaitForSeconds(1f);
        Vector3 startLocalPosition = transform.localPosition;
        while (gameObject.activeInHierarchy && checkEnabled)
        {
            if (Mathf.Abs(transform.localPosition.y - startLocalPosition.y) > 100f)
            {
                checkEnabled = false;
                AnalyticsControl.BookshelfScroll();
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
