/*
 * Builds a fixed set of note objects as children at Start and hands out the first one that is
 * inactive in the hierarchy, so deactivating a note returns it to the pool.
 */
using UnityEngine;

public class MusicNotesPool : MonoBehaviour {

    [SerializeField]
    private GameObject musicNote;
    [SerializeField]
    private int numberOfNotesToInstantiate;

    private GameObject[] musicNotesList;

	// Use this for initialization
	void Start () {
        CreateObjects();
    }

    private void CreateObjects()
    {
        musicNotesList = new GameObject[numberOfNotesToInstantiate];

        for (int x = 0; x < numberOfNotesToInstantiate; x++)
        {
            musicNotesList[x] = Instantiate(musicNote);

            musicNotesList[x].transform.SetParent(transform);
        }
    }

    public GameObject GetMusicNote()
    {
        // Linear search from index 0; it returns null when every note is active, and the caller
        // must skip the spawn in that case.
        for(int x=0; x<musicNotesList.Length; x++)
        {
            if (musicNotesList[x].activeInHierarchy == false)
            {
                return musicNotesList[x];
            }
        }

        return null;
    }
}
