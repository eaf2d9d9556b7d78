/*
 * Hides every renderer under theObject while a collider enters this object's trigger and shows
 * them all again when a collider leaves. The renderers are gathered once, in Start.
 */
using UnityEngine;

public class DisableObjects : MonoBehaviour {

    public GameObject theObject;
    Renderer[] renders;

	void Start()
    {
        Component[] rend = theObject.transform.GetComponentsInChildren(typeof(Renderer));
        renders = new Renderer[rend.Length];
        for (int i = 0; i < rend.Length; i++)
        {
            renders[i] = rend[i] as Renderer;
        }
        if (renders == null)
            renders = new Renderer[0];
	}	

    void OnTriggerEnter()
    {
        foreach (Renderer r in renders)
        {
            r.enabled = false;    
        }
    }

    void OnTriggerExit()
    {
        foreach (Renderer r in renders)
        {
            r.enabled = true;    
        }
    }
}
