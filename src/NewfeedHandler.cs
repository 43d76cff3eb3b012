/*
 * MonoBehaviour that holds a news-feed prefab and child-name constants; only ClearNewsfeedObjects
 * has behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewfeedHandler : MonoBehaviour
{

    public GameObject NewFeedPrefab;

    private const string HEADERTEXT = "TextHeader";
    private const string TEXTBODY = "TextBody";
	
	void OnEnable () {

	
	}

    void ClearNewsfeedObjects()
    {
        // Destroy is deferred to the end of the frame, so childCount stays steady during the loop
        // and every child is removed.
        for (int i = 0; i < gameObject.transform.childCount; i++) 
        {
            Destroy(gameObject.transform.GetChild(i).gameObject);
        }
    }
}
public class NewsFeed
{

}
