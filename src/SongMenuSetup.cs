/*
 * Labels each direct child's first TMP_Text Song1, Song2 and so on; children without text don't
 * use up a number.
 */
using UnityEngine;
using TMPro;

public class SongMenuSetup : MonoBehaviour
{
    void Start()
    {
        int id = 1;
        foreach(Transform t in transform)
        {
            TMP_Text txt = t.GetComponentInChildren<TMP_Text>();
            if (txt != null)
            {
                txt.text = "Song" + id;
                id++;
            }
        }
    }
}
