/*
 * Returns a note to its pool by deactivating the parent object, and when the note collides with an
 * object tagged NotesDestroyer, it first reports a miss to the Indicator.
 */
using UnityEngine;

public class MusicNote : MonoBehaviour {

    [SerializeField]
    private Indicator indicator;

    public void DestroyNote()
    {
        transform.parent.gameObject.SetActive(false);
    }

    private void OnCollisionEnter(Collision coll)
    {
        if(coll.collider.CompareTag("NotesDestroyer"))
        {
            indicator.MissedNotes();
            DestroyNote();
        }
    }
}
