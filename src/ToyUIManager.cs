using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the list of all cards and the shared selection indexes that cards use to tell which toy is
/// highlighted.
/// </summary>
public class ToyUIManager : MonoBehaviour

{
    //Ezt az adattagot az UIScrollRect miatt kellett bevezetnem
    //Ugyanis az UIScrollRectes scriptem a valóságban nem a horizontalScrollContent objektumból ad vissza childrent,
    //hanem egy ügyesen instantiált objektumból, ezért az eddigi módszert nem tudtam alkalmazni a gameobjectek elérésére
    //Erre a célra ez az int fog segíteni
    public static ToyUIManager instance;

    public int highlightPos;
    public int toyIndex;


    public ToyUI[] myUIs;

    void Awake()
    {
        // The last instance to wake replaces this reference; one manager per scene is expected.
        instance = this;
    }
}
