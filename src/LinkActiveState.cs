using UnityEngine;

public class LinkActiveState: MonoBehaviour 
{
    public GameObject[] linkedObjects;

    /// <summary>
    /// Start matches the linked objects to this object's state; like the handlers below, it
    /// skips null entries.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < linkedObjects.Length; i++) {
            if (linkedObjects[i] != null) linkedObjects[i].SetActive(gameObject.activeInHierarchy);
        }
    }
	
    /// <summary>
    /// Linked objects follow this object's enable and disable.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < linkedObjects.Length; i++) 
        {
            if (linkedObjects[i] != null) linkedObjects[i].SetActive(true);
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < linkedObjects.Length; i++) 
        {
            if (linkedObjects[i] != null) linkedObjects[i].SetActive(false);
        }
    }
}
