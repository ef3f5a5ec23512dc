/*
 * Deactivates and then destroys its own game object DestroyTime seconds after Start.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {

    public int DestroyTime;
	void Start ()
    {
        Invoke("DestroyThis",DestroyTime);
	}

    public void DestroyThis()
    {
        this.gameObject.SetActive(false);

        Destroy(this.gameObject);
    }
}
